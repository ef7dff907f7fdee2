// Namespaces of the game that its files import but hold no type of their own here; each needs a type to exist.
namespace GartaLin.Classes.Abstract { internal static class NamespacePlaceholder { } }
namespace GartaLin.Classes.Controller { internal static class NamespacePlaceholder { } }
namespace GartaLin.Classes.FlyingEffect { internal static class NamespacePlaceholder { } }
namespace GartaLin.Classes.Inventarization { internal static class NamespacePlaceholder { } }
namespace GartaLin.Classes.Items { internal static class NamespacePlaceholder { } }
namespace GartaLin.Classes.MinigameEffects { internal static class NamespacePlaceholder { } }
namespace GartaLin.Classes.Repos { internal static class NamespacePlaceholder { } }
namespace GartaLin.Commands { internal static class NamespacePlaceholder { } }
namespace GartaLin.Delegates { internal static class NamespacePlaceholder { } }
namespace GartaLin.ECS.Components { internal static class NamespacePlaceholder { } }
namespace GartaLin.Events { internal static class NamespacePlaceholder { } }
namespace GartaLin.GameEvents { internal static class NamespacePlaceholder { } }
namespace GartaLin.GameServices { internal static class NamespacePlaceholder { } }
namespace GartaLin.Model { internal static class NamespacePlaceholder { } }
namespace GartaLin.Properties { internal static class NamespacePlaceholder { } }
namespace GartaLin.Services.PersistentActions { internal static class NamespacePlaceholder { } }
