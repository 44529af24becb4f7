namespace Rhino { class __Ns { } }
namespace Rhino.Geometry { class __Ns { } }
namespace Rhino.Geometry.Intersect { class __Ns { } }
namespace Rhino.Collections { class __Ns { } }
namespace Rhino.Commands { class __Ns { } }
namespace Rhino.Display { class __Ns { } }
