namespace MillipedeShared { class __Ns { } }
namespace Millipede.Properties { class __Ns { } }
