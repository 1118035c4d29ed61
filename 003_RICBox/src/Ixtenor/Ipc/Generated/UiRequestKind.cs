#pragma warning disable CS1591, CS0612, CS3021, IDE1006
namespace Ixtenor.Ipc.Generated;

#region Enums
/// <summary>
/// The MediatorRequestKind defines the type of MediatorRequest shared between
/// all instances of a plugin. A request of kind unspecified will hide, disable, or
/// clear the related controls.
/// </summary>
public enum UiRequestKind {
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("UI_REQUEST_KIND_UNSPECIFIED")]
  Unspecified = 0,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("UI_REQUEST_KIND_HIDE")]
  Hide = 1,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("UI_REQUEST_KIND_SHOW")]
  Show = 2,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("UI_REQUEST_KIND_DISABLE")]
  Disable = 3,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("UI_REQUEST_KIND_ENABLE")]
  Enable = 4,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("UI_REQUEST_KIND_TEXT")]
  Text = 5,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("UI_REQUEST_KIND_TOOLTIP")]
  Tooltip = 6,
}

#endregion
