/*
 * Defines the four violation levels used on the protobuf wire, each tied to its wire name by an
 * OriginalName attribute; Unspecified is 0, the value an unset proto3 field reads as.
 */
#pragma warning disable CS1591, CS0612, CS3021, IDE1006
namespace Ixtenor.Ipc.Generated;

#region Enums
[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Enum type name matches protocol buffer.")]
public enum ViolationType {
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("VIOLATION_TYPE_UNSPECIFIED")]
  Unspecified = 0,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("VIOLATION_TYPE_OPTIMAL")]
  Optimal = 1,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("VIOLATION_TYPE_SPECSHEET")]
  Specsheet = 2,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("VIOLATION_TYPE_CRITICAL")]
  Critical = 3,
}

#endregion
