// Namespaces that files here import but nothing here fills.
namespace BrataRen.Framework.Core.Linq { }
namespace BrataRen.Framework.Core.Localisation { }
namespace UnityEngine.Assertions { }
