// Namespaces that files of the other parts import without using a type from them. A namespace of a
// referenced assembly exists only through a type in it, so each holds an empty marker.
namespace JaldeVia.Core.I2c { internal static class NamespaceMarker { } }
namespace JaldeVia.Core.I3C { internal static class NamespaceMarker { } }
namespace JaldeVia.Core.Spi { internal static class NamespaceMarker { } }
namespace JaldeVia.Core.Spmi { internal static class NamespaceMarker { } }
namespace JaldeVia.Core.Rsense { internal static class NamespaceMarker { } }
namespace JaldeVia.Core.Raa2pevk { internal static class NamespaceMarker { } }
namespace JaldeVia.Core.Ssc { internal static class NamespaceMarker { } }
namespace JaldeVia.Core.Protocol.Ssc { internal static class NamespaceMarker { } }
namespace JaldeVia.Core.Abstractions.Protocol { internal static class NamespaceMarker { } }
namespace JaldeVia.Core.Common { internal static class NamespaceMarker { } }
namespace JaldeVia.Core.CSharp { internal static class NamespaceMarker { } }
namespace JaldeVia.Core.DeviceDriver { internal static class NamespaceMarker { } }
namespace JaldeVia.Core.Interfaces { internal static class NamespaceMarker { } }
namespace JaldeVia.Core.UI.Dialogs { internal static class NamespaceMarker { } }
