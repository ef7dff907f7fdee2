// Stand-in for the uFrame/Invert namespaces the game imports but takes nothing from; each needs one (internal) type to exist.
namespace uFrame.Kernel.Interfaces { internal static class Anchor { } }
namespace uFrame.Attributes { internal static class Anchor { } }
namespace uFrame.Serialization { internal static class Anchor { } }
namespace uFrame.MVVM { internal static class Anchor { } }
namespace uFrame.MVVM.Services { internal static class Anchor { } }
namespace uFrame.MVVM.Views { internal static class Anchor { } }
namespace uFrame.MVVM.ViewModels { internal static class Anchor { } }
namespace uFrame.UnityEngine { internal static class Anchor { } }
namespace uFrame.Injection { internal static class Anchor { } }
namespace uFrame.ECS { internal static class Anchor { } }
namespace uFrame.Pooling { internal static class Anchor { } }
namespace UFrame { internal static class Anchor { } }
namespace Invert.IOC { internal static class Anchor { } }
namespace Invert.Attributes { internal static class Anchor { } }
namespace Invert.Serialization { internal static class Anchor { } }
namespace Invert.Data { internal static class Anchor { } }
