namespace SawapanStatica { class __Ns { } }
namespace SawapanStatRhino { class __Ns { } }
namespace Sawapansolversnet { class __Ns { } }
