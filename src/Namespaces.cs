/*
 * Namespaces that files name in using directives but use nothing from; C# needs a type in a
 * namespace for it to exist.
 */
namespace Beltelio.Logging { internal static class NamespaceMarker {} }
namespace Beltelio.SoundManager { internal static class NamespaceMarker {} }
namespace At.Pkgs.Logging { internal static class NamespaceMarker {} }
namespace At.Pkgs.Common.Logging { internal static class NamespaceMarker {} }
namespace Drasaren { internal static class NamespaceMarker {} }
namespace DebugUtil { internal static class NamespaceMarker {} }
