// Stand-in for the Unity engine and its packages: namespaces the game's files name only in using
// lines. A namespace exists in an assembly only through a type, so each holds one empty marker,
// except where an alias or `using static` needs a named type (UI.Text, EventSystems.EventTrigger, KeyMe.KeyMeParser).
namespace UnityEngine.SceneManagement { internal static class NamespaceMarker { } }
namespace UnityEngine.UI { public class Text { } }
namespace UnityEngine.EventSystems { public class EventTrigger { } }
namespace UnityEngine.Networking { internal static class NamespaceMarker { } }
namespace UnityEngine.PlayerLoop { internal static class NamespaceMarker { } }
namespace UnityEngine.Diagnostics { internal static class NamespaceMarker { } }
namespace UnityEngine.Events { internal static class NamespaceMarker { } }
namespace UnityEngine.TestTools { internal static class NamespaceMarker { } }
namespace UnityEngine.Assertions { internal static class NamespaceMarker { } }
namespace UnityEngine.Rendering.PostProcessing { internal static class NamespaceMarker { } }
namespace TMPro { internal static class NamespaceMarker { } }
namespace Cinemachine { internal static class NamespaceMarker { } }
namespace Pixelplacement { internal static class NamespaceMarker { } }
namespace uPromePinball { internal static class NamespaceMarker { } }
namespace VPPAPI { internal static class NamespaceMarker { } }
namespace HSDMDAPI { internal static class NamespaceMarker { } }
namespace time.awards { internal static class NamespaceMarker { } }
namespace KeyMe { public class KeyMeParser { } }
