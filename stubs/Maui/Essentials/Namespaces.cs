// Stand-in for namespaces the app only names in using directives (MAUI, CommunityToolkit.Maui): one placeholder type each.
namespace Microsoft.Maui.ApplicationModel.Communication { internal static class NamespacePlaceholder { } }
namespace Microsoft.Maui.Controls.PlatformConfiguration.TizenSpecific { internal static class NamespacePlaceholder { } }
namespace Microsoft.Maui.Platform { internal static class NamespacePlaceholder { } }
namespace Microsoft.Maui.Layouts { internal static class NamespacePlaceholder { } }
namespace Microsoft.Extensions.Logging { internal static class NamespacePlaceholder { } }
namespace CommunityToolkit.Maui.Storage { internal static class NamespacePlaceholder { } }
namespace CommunityToolkit.Maui.Layouts { internal static class NamespacePlaceholder { } }
namespace CommunityToolkit.Maui.Extensions { internal static class NamespacePlaceholder { } }
namespace CommunityToolkit.Maui.Core.Views { internal static class NamespacePlaceholder { } }
namespace CommunityToolkit.Maui.Core.Primitives { internal static class NamespacePlaceholder { } }
