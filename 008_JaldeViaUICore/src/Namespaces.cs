// A namespace that 001 imports without using a type from it; a namespace of a referenced assembly
// exists only through a type in it.
namespace JaldeVia.UI.Core.GeneralModels { internal static class NamespaceMarker { } }
