// Stand-in for namespaces the game only imports and never uses (DOTween, RSG, Json libraries, Behavior Designer, uSequencer, ...); a `using` needs a type in the namespace, hence the internal markers.

namespace BehaviorDesigner.Runtime { internal static class ImportedNamespaceMarker { } }
namespace Cheddar.Dot { internal static class ImportedNamespaceMarker { } }
namespace Common { internal static class ImportedNamespaceMarker { } }
namespace DG.Tweening { internal static class ImportedNamespaceMarker { } }
namespace giving_tree_the_king { internal static class ImportedNamespaceMarker { } }
namespace Newtonsoft.Json { internal static class ImportedNamespaceMarker { } }
namespace RSG { internal static class ImportedNamespaceMarker { } }
namespace Shop.Service { internal static class ImportedNamespaceMarker { } }
namespace SimpleJSON { internal static class ImportedNamespaceMarker { } }
namespace UnityEngine.AI { internal static class ImportedNamespaceMarker { } }
namespace WellFired { internal static class ImportedNamespaceMarker { } }
