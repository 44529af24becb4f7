using System;

namespace SawapanStatica
{
    /// <summary>Fixed degrees of freedom of a node: a set bit fixes that DOF; 63 fixes all six.</summary>
    [Flags]
    public enum BOUNDARYCONDITIONS
    {
        NODE_X = 1,
        NODE_Y = 2,
        NODE_Z = 4,
        NODE_RX = 8,
        NODE_RY = 16,
        NODE_RZ = 32
    }

    /// <summary>Fixed translations of a 3D topology node; the same bits as NODE_X, NODE_Y, NODE_Z.</summary>
    [Flags]
    public enum SUPPORTTYPES
    {
        XFIXED = 1,
        YFIXED = 2,
        ZFIXED = 4
    }

    /// <summary>Cross-section shapes, in the order of their icons.</summary>
    public enum CROSSSECTIONS
    {
        Generic = 0,
        CircHollow = 1,
        CircSolid = 2,
        SqrHollow = 3,
        SquareSolid = 4,
        RectangleHollow = 5,
        RectangleSolid = 6,
        I = 7
    }

    /// <summary>Custom (values set by the user) and twelve stock isotropic materials.</summary>
    public enum MATERIALTYPES
    {
        Custom = 0,
        Aluminium = 1,
        Steel = 2,
        StainlessSteel = 3,
        Titanium = 4,
        Copper = 5,
        Brass = 6,
        CastIron = 7,
        Concrete = 8,
        Glass = 9,
        Softwood = 10,
        Hardwood = 11,
        ABSPlastic = 12
    }
}
