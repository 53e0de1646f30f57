// Namespaces the first commit imports but nothing here fills.
namespace BrataRen.Framework.Core.Linq { }
namespace BrataRen.Framework.Core.Localisation { }
namespace UnityEngine.Assertions { }
