#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Ixtenor.Ipc.Generated.Product {

  #region Messages
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class ReceiveEventsResponse : pb::IMessage<ReceiveEventsResponse>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<ReceiveEventsResponse> _parser = new pb::MessageParser<ReceiveEventsResponse>(() => new ReceiveEventsResponse());
    private pb::UnknownFieldSet _unknownFields;
    private object eventKind_;
    private ReceiveEventsResponse.EventKindOneofCase eventKindCase_;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ReceiveEventsResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Ixtenor.Ipc.Generated.Product.ProductReflection.Descriptor.MessageTypes[21]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ReceiveEventsResponse() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ReceiveEventsResponse(ReceiveEventsResponse other) : this() {
      deviceId_ = other.deviceId_;
      switch (other.EventKindCase) {
        case EventKindOneofCase.DflValueChanged:
          DflValueChanged = other.DflValueChanged.Clone();
          break;
        case EventKindOneofCase.DflPropertyChanged:
          DflPropertyChanged = other.DflPropertyChanged.Clone();
          break;
        case EventKindOneofCase.DflOptionsChanged:
          DflOptionsChanged = other.DflOptionsChanged.Clone();
          break;
        case EventKindOneofCase.DflLockChanged:
          DflLockChanged = other.DflLockChanged.Clone();
          break;
        case EventKindOneofCase.DflIsActiveChanged:
          DflIsActiveChanged = other.DflIsActiveChanged.Clone();
          break;
        case EventKindOneofCase.ViolationsChanged:
          ViolationsChanged = other.ViolationsChanged.Clone();
          break;
        case EventKindOneofCase.VirtualMemoryChanged:
          VirtualMemoryChanged = other.VirtualMemoryChanged.Clone();
          break;
        case EventKindOneofCase.ConfigChanged:
          ConfigChanged = other.ConfigChanged.Clone();
          break;
        case EventKindOneofCase.UiStateRequested:
          UiStateRequested = other.UiStateRequested.Clone();
          break;
        case EventKindOneofCase.DiffsChanged:
          DiffsChanged = other.DiffsChanged.Clone();
          break;
      }

      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ReceiveEventsResponse Clone() {
      return new ReceiveEventsResponse(this);
    }

    /// <summary>Field number for the "deviceId" field.</summary>
    public const int DeviceIdFieldNumber = 1;
    private string deviceId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string DeviceId {
      get { return deviceId_; }
      set {
        deviceId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "DflValueChanged" field.</summary>
    public const int DflValueChangedFieldNumber = 2;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixtenor.Ipc.Generated.Product.DflValueChanged DflValueChanged {
      get { return eventKindCase_ == EventKindOneofCase.DflValueChanged ? (global::Ixtenor.Ipc.Generated.Product.DflValueChanged) eventKind_ : null; }
      set {
        eventKind_ = value;
        eventKindCase_ = value == null ? EventKindOneofCase.None : EventKindOneofCase.DflValueChanged;
      }
    }

    /// <summary>Field number for the "DflPropertyChanged" field.</summary>
    public const int DflPropertyChangedFieldNumber = 3;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixtenor.Ipc.Generated.Product.DflPropertyChanged DflPropertyChanged {
      get { return eventKindCase_ == EventKindOneofCase.DflPropertyChanged ? (global::Ixtenor.Ipc.Generated.Product.DflPropertyChanged) eventKind_ : null; }
      set {
        eventKind_ = value;
        eventKindCase_ = value == null ? EventKindOneofCase.None : EventKindOneofCase.DflPropertyChanged;
      }
    }

    /// <summary>Field number for the "DflOptionsChanged" field.</summary>
    public const int DflOptionsChangedFieldNumber = 4;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixtenor.Ipc.Generated.Product.DflOptionsChanged DflOptionsChanged {
      get { return eventKindCase_ == EventKindOneofCase.DflOptionsChanged ? (global::Ixtenor.Ipc.Generated.Product.DflOptionsChanged) eventKind_ : null; }
      set {
        eventKind_ = value;
        eventKindCase_ = value == null ? EventKindOneofCase.None : EventKindOneofCase.DflOptionsChanged;
      }
    }

    /// <summary>Field number for the "DflLockChanged" field.</summary>
    public const int DflLockChangedFieldNumber = 5;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixtenor.Ipc.Generated.Product.DflLockChanged DflLockChanged {
      get { return eventKindCase_ == EventKindOneofCase.DflLockChanged ? (global::Ixtenor.Ipc.Generated.Product.DflLockChanged) eventKind_ : null; }
      set {
        eventKind_ = value;
        eventKindCase_ = value == null ? EventKindOneofCase.None : EventKindOneofCase.DflLockChanged;
      }
    }

    /// <summary>Field number for the "DflIsActiveChanged" field.</summary>
    public const int DflIsActiveChangedFieldNumber = 6;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixtenor.Ipc.Generated.Product.DflIsActiveChanged DflIsActiveChanged {
      get { return eventKindCase_ == EventKindOneofCase.DflIsActiveChanged ? (global::Ixtenor.Ipc.Generated.Product.DflIsActiveChanged) eventKind_ : null; }
      set {
        eventKind_ = value;
        eventKindCase_ = value == null ? EventKindOneofCase.None : EventKindOneofCase.DflIsActiveChanged;
      }
    }

    /// <summary>Field number for the "ViolationsChanged" field.</summary>
    public const int ViolationsChangedFieldNumber = 7;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixtenor.Ipc.Generated.Product.ViolationsChanged ViolationsChanged {
      get { return eventKindCase_ == EventKindOneofCase.ViolationsChanged ? (global::Ixtenor.Ipc.Generated.Product.ViolationsChanged) eventKind_ : null; }
      set {
        eventKind_ = value;
        eventKindCase_ = value == null ? EventKindOneofCase.None : EventKindOneofCase.ViolationsChanged;
      }
    }

    /// <summary>Field number for the "VirtualMemoryChanged" field.</summary>
    public const int VirtualMemoryChangedFieldNumber = 8;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixtenor.Ipc.Generated.Product.VirtualMemoryChanged VirtualMemoryChanged {
      get { return eventKindCase_ == EventKindOneofCase.VirtualMemoryChanged ? (global::Ixtenor.Ipc.Generated.Product.VirtualMemoryChanged) eventKind_ : null; }
      set {
        eventKind_ = value;
        eventKindCase_ = value == null ? EventKindOneofCase.None : EventKindOneofCase.VirtualMemoryChanged;
      }
    }

    /// <summary>Field number for the "ConfigChanged" field.</summary>
    public const int ConfigChangedFieldNumber = 9;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixtenor.Ipc.Generated.Product.ConfigChanged ConfigChanged {
      get { return eventKindCase_ == EventKindOneofCase.ConfigChanged ? (global::Ixtenor.Ipc.Generated.Product.ConfigChanged) eventKind_ : null; }
      set {
        eventKind_ = value;
        eventKindCase_ = value == null ? EventKindOneofCase.None : EventKindOneofCase.ConfigChanged;
      }
    }

    /// <summary>Field number for the "UiStateRequested" field.</summary>
    public const int UiStateRequestedFieldNumber = 10;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixtenor.Ipc.Generated.Product.UiStateRequested UiStateRequested {
      get { return eventKindCase_ == EventKindOneofCase.UiStateRequested ? (global::Ixtenor.Ipc.Generated.Product.UiStateRequested) eventKind_ : null; }
      set {
        eventKind_ = value;
        eventKindCase_ = value == null ? EventKindOneofCase.None : EventKindOneofCase.UiStateRequested;
      }
    }

    /// <summary>Field number for the "DiffsChanged" field.</summary>
    public const int DiffsChangedFieldNumber = 11;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixtenor.Ipc.Generated.Product.DiffsChanged DiffsChanged {
      get { return eventKindCase_ == EventKindOneofCase.DiffsChanged ? (global::Ixtenor.Ipc.Generated.Product.DiffsChanged) eventKind_ : null; }
      set {
        eventKind_ = value;
        eventKindCase_ = value == null ? EventKindOneofCase.None : EventKindOneofCase.DiffsChanged;
      }
    }

    /// <summary>Enum of possible cases for the "eventKind" oneof.</summary>
    public enum EventKindOneofCase {
      None = 0,
      DflValueChanged = 2,
      DflPropertyChanged = 3,
      DflOptionsChanged = 4,
      DflLockChanged = 5,
      DflIsActiveChanged = 6,
      ViolationsChanged = 7,
      VirtualMemoryChanged = 8,
      ConfigChanged = 9,
      UiStateRequested = 10,
      DiffsChanged = 11,
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public EventKindOneofCase EventKindCase {
      get { return eventKindCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearEventKind() {
      eventKindCase_ = EventKindOneofCase.None;
      eventKind_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as ReceiveEventsResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ReceiveEventsResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (DeviceId != other.DeviceId) return false;
      if (!object.Equals(DflValueChanged, other.DflValueChanged)) return false;
      if (!object.Equals(DflPropertyChanged, other.DflPropertyChanged)) return false;
      if (!object.Equals(DflOptionsChanged, other.DflOptionsChanged)) return false;
      if (!object.Equals(DflLockChanged, other.DflLockChanged)) return false;
      if (!object.Equals(DflIsActiveChanged, other.DflIsActiveChanged)) return false;
      if (!object.Equals(ViolationsChanged, other.ViolationsChanged)) return false;
      if (!object.Equals(VirtualMemoryChanged, other.VirtualMemoryChanged)) return false;
      if (!object.Equals(ConfigChanged, other.ConfigChanged)) return false;
      if (!object.Equals(UiStateRequested, other.UiStateRequested)) return false;
      if (!object.Equals(DiffsChanged, other.DiffsChanged)) return false;
      if (EventKindCase != other.EventKindCase) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (DeviceId.Length != 0) hash ^= DeviceId.GetHashCode();
      if (eventKindCase_ == EventKindOneofCase.DflValueChanged) hash ^= DflValueChanged.GetHashCode();
      if (eventKindCase_ == EventKindOneofCase.DflPropertyChanged) hash ^= DflPropertyChanged.GetHashCode();
      if (eventKindCase_ == EventKindOneofCase.DflOptionsChanged) hash ^= DflOptionsChanged.GetHashCode();
      if (eventKindCase_ == EventKindOneofCase.DflLockChanged) hash ^= DflLockChanged.GetHashCode();
      if (eventKindCase_ == EventKindOneofCase.DflIsActiveChanged) hash ^= DflIsActiveChanged.GetHashCode();
      if (eventKindCase_ == EventKindOneofCase.ViolationsChanged) hash ^= ViolationsChanged.GetHashCode();
      if (eventKindCase_ == EventKindOneofCase.VirtualMemoryChanged) hash ^= VirtualMemoryChanged.GetHashCode();
      if (eventKindCase_ == EventKindOneofCase.ConfigChanged) hash ^= ConfigChanged.GetHashCode();
      if (eventKindCase_ == EventKindOneofCase.UiStateRequested) hash ^= UiStateRequested.GetHashCode();
      if (eventKindCase_ == EventKindOneofCase.DiffsChanged) hash ^= DiffsChanged.GetHashCode();
      hash ^= (int) eventKindCase_;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (DeviceId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(DeviceId);
      }
      if (eventKindCase_ == EventKindOneofCase.DflValueChanged) {
        output.WriteRawTag(18);
        output.WriteMessage(DflValueChanged);
      }
      if (eventKindCase_ == EventKindOneofCase.DflPropertyChanged) {
        output.WriteRawTag(26);
        output.WriteMessage(DflPropertyChanged);
      }
      if (eventKindCase_ == EventKindOneofCase.DflOptionsChanged) {
        output.WriteRawTag(34);
        output.WriteMessage(DflOptionsChanged);
      }
      if (eventKindCase_ == EventKindOneofCase.DflLockChanged) {
        output.WriteRawTag(42);
        output.WriteMessage(DflLockChanged);
      }
      if (eventKindCase_ == EventKindOneofCase.DflIsActiveChanged) {
        output.WriteRawTag(50);
        output.WriteMessage(DflIsActiveChanged);
      }
      if (eventKindCase_ == EventKindOneofCase.ViolationsChanged) {
        output.WriteRawTag(58);
        output.WriteMessage(ViolationsChanged);
      }
      if (eventKindCase_ == EventKindOneofCase.VirtualMemoryChanged) {
        output.WriteRawTag(66);
        output.WriteMessage(VirtualMemoryChanged);
      }
      if (eventKindCase_ == EventKindOneofCase.ConfigChanged) {
        output.WriteRawTag(74);
        output.WriteMessage(ConfigChanged);
      }
      if (eventKindCase_ == EventKindOneofCase.UiStateRequested) {
        output.WriteRawTag(82);
        output.WriteMessage(UiStateRequested);
      }
      if (eventKindCase_ == EventKindOneofCase.DiffsChanged) {
        output.WriteRawTag(90);
        output.WriteMessage(DiffsChanged);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (DeviceId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(DeviceId);
      }
      if (eventKindCase_ == EventKindOneofCase.DflValueChanged) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(DflValueChanged);
      }
      if (eventKindCase_ == EventKindOneofCase.DflPropertyChanged) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(DflPropertyChanged);
      }
      if (eventKindCase_ == EventKindOneofCase.DflOptionsChanged) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(DflOptionsChanged);
      }
      if (eventKindCase_ == EventKindOneofCase.DflLockChanged) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(DflLockChanged);
      }
      if (eventKindCase_ == EventKindOneofCase.DflIsActiveChanged) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(DflIsActiveChanged);
      }
      if (eventKindCase_ == EventKindOneofCase.ViolationsChanged) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ViolationsChanged);
      }
      if (eventKindCase_ == EventKindOneofCase.VirtualMemoryChanged) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(VirtualMemoryChanged);
      }
      if (eventKindCase_ == EventKindOneofCase.ConfigChanged) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ConfigChanged);
      }
      if (eventKindCase_ == EventKindOneofCase.UiStateRequested) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(UiStateRequested);
      }
      if (eventKindCase_ == EventKindOneofCase.DiffsChanged) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(DiffsChanged);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ReceiveEventsResponse other) {
      if (other == null) {
        return;
      }
      if (other.DeviceId.Length != 0) {
        DeviceId = other.DeviceId;
      }
      switch (other.EventKindCase) {
        case EventKindOneofCase.DflValueChanged:
          if (DflValueChanged == null) {
            DflValueChanged = new global::Ixtenor.Ipc.Generated.Product.DflValueChanged();
          }
          DflValueChanged.MergeFrom(other.DflValueChanged);
          break;
        case EventKindOneofCase.DflPropertyChanged:
          if (DflPropertyChanged == null) {
            DflPropertyChanged = new global::Ixtenor.Ipc.Generated.Product.DflPropertyChanged();
          }
          DflPropertyChanged.MergeFrom(other.DflPropertyChanged);
          break;
        case EventKindOneofCase.DflOptionsChanged:
          if (DflOptionsChanged == null) {
            DflOptionsChanged = new global::Ixtenor.Ipc.Generated.Product.DflOptionsChanged();
          }
          DflOptionsChanged.MergeFrom(other.DflOptionsChanged);
          break;
        case EventKindOneofCase.DflLockChanged:
          if (DflLockChanged == null) {
            DflLockChanged = new global::Ixtenor.Ipc.Generated.Product.DflLockChanged();
          }
          DflLockChanged.MergeFrom(other.DflLockChanged);
          break;
        case EventKindOneofCase.DflIsActiveChanged:
          if (DflIsActiveChanged == null) {
            DflIsActiveChanged = new global::Ixtenor.Ipc.Generated.Product.DflIsActiveChanged();
          }
          DflIsActiveChanged.MergeFrom(other.DflIsActiveChanged);
          break;
        case EventKindOneofCase.ViolationsChanged:
          if (ViolationsChanged == null) {
            ViolationsChanged = new global::Ixtenor.Ipc.Generated.Product.ViolationsChanged();
          }
          ViolationsChanged.MergeFrom(other.ViolationsChanged);
          break;
        case EventKindOneofCase.VirtualMemoryChanged:
          if (VirtualMemoryChanged == null) {
            VirtualMemoryChanged = new global::Ixtenor.Ipc.Generated.Product.VirtualMemoryChanged();
          }
          VirtualMemoryChanged.MergeFrom(other.VirtualMemoryChanged);
          break;
        case EventKindOneofCase.ConfigChanged:
          if (ConfigChanged == null) {
            ConfigChanged = new global::Ixtenor.Ipc.Generated.Product.ConfigChanged();
          }
          ConfigChanged.MergeFrom(other.ConfigChanged);
          break;
        case EventKindOneofCase.UiStateRequested:
          if (UiStateRequested == null) {
            UiStateRequested = new global::Ixtenor.Ipc.Generated.Product.UiStateRequested();
          }
          UiStateRequested.MergeFrom(other.UiStateRequested);
          break;
        case EventKindOneofCase.DiffsChanged:
          if (DiffsChanged == null) {
            DiffsChanged = new global::Ixtenor.Ipc.Generated.Product.DiffsChanged();
          }
          DiffsChanged.MergeFrom(other.DiffsChanged);
          break;
      }

      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            DeviceId = input.ReadString();
            break;
          }
          case 18: {
            global::Ixtenor.Ipc.Generated.Product.DflValueChanged subBuilder = new global::Ixtenor.Ipc.Generated.Product.DflValueChanged();
            if (eventKindCase_ == EventKindOneofCase.DflValueChanged) {
              subBuilder.MergeFrom(DflValueChanged);
            }
            input.ReadMessage(subBuilder);
            DflValueChanged = subBuilder;
            break;
          }
          case 26: {
            global::Ixtenor.Ipc.Generated.Product.DflPropertyChanged subBuilder = new global::Ixtenor.Ipc.Generated.Product.DflPropertyChanged();
            if (eventKindCase_ == EventKindOneofCase.DflPropertyChanged) {
              subBuilder.MergeFrom(DflPropertyChanged);
            }
            input.ReadMessage(subBuilder);
            DflPropertyChanged = subBuilder;
            break;
          }
          case 34: {
            global::Ixtenor.Ipc.Generated.Product.DflOptionsChanged subBuilder = new global::Ixtenor.Ipc.Generated.Product.DflOptionsChanged();
            if (eventKindCase_ == EventKindOneofCase.DflOptionsChanged) {
              subBuilder.MergeFrom(DflOptionsChanged);
            }
            input.ReadMessage(subBuilder);
            DflOptionsChanged = subBuilder;
            break;
          }
          case 42: {
            global::Ixtenor.Ipc.Generated.Product.DflLockChanged subBuilder = new global::Ixtenor.Ipc.Generated.Product.DflLockChanged();
            if (eventKindCase_ == EventKindOneofCase.DflLockChanged) {
              subBuilder.MergeFrom(DflLockChanged);
            }
            input.ReadMessage(subBuilder);
            DflLockChanged = subBuilder;
            break;
          }
          case 50: {
            global::Ixtenor.Ipc.Generated.Product.DflIsActiveChanged subBuilder = new global::Ixtenor.Ipc.Generated.Product.DflIsActiveChanged();
            if (eventKindCase_ == EventKindOneofCase.DflIsActiveChanged) {
              subBuilder.MergeFrom(DflIsActiveChanged);
            }
            input.ReadMessage(subBuilder);
            DflIsActiveChanged = subBuilder;
            break;
          }
          case 58: {
            global::Ixtenor.Ipc.Generated.Product.ViolationsChanged subBuilder = new global::Ixtenor.Ipc.Generated.Product.ViolationsChanged();
            if (eventKindCase_ == EventKindOneofCase.ViolationsChanged) {
              subBuilder.MergeFrom(ViolationsChanged);
            }
            input.ReadMessage(subBuilder);
            ViolationsChanged = subBuilder;
            break;
          }
          case 66: {
            global::Ixtenor.Ipc.Generated.Product.VirtualMemoryChanged subBuilder = new global::Ixtenor.Ipc.Generated.Product.VirtualMemoryChanged();
            if (eventKindCase_ == EventKindOneofCase.VirtualMemoryChanged) {
              subBuilder.MergeFrom(VirtualMemoryChanged);
            }
            input.ReadMessage(subBuilder);
            VirtualMemoryChanged = subBuilder;
            break;
          }
          case 74: {
            global::Ixtenor.Ipc.Generated.Product.ConfigChanged subBuilder = new global::Ixtenor.Ipc.Generated.Product.ConfigChanged();
            if (eventKindCase_ == EventKindOneofCase.ConfigChanged) {
              subBuilder.MergeFrom(ConfigChanged);
            }
            input.ReadMessage(subBuilder);
            ConfigChanged = subBuilder;
            break;
          }
          case 82: {
            global::Ixtenor.Ipc.Generated.Product.UiStateRequested subBuilder = new global::Ixtenor.Ipc.Generated.Product.UiStateRequested();
            if (eventKindCase_ == EventKindOneofCase.UiStateRequested) {
              subBuilder.MergeFrom(UiStateRequested);
            }
            input.ReadMessage(subBuilder);
            UiStateRequested = subBuilder;
            break;
          }
          case 90: {
            global::Ixtenor.Ipc.Generated.Product.DiffsChanged subBuilder = new global::Ixtenor.Ipc.Generated.Product.DiffsChanged();
            if (eventKindCase_ == EventKindOneofCase.DiffsChanged) {
              subBuilder.MergeFrom(DiffsChanged);
            }
            input.ReadMessage(subBuilder);
            DiffsChanged = subBuilder;
            break;
          }
        }
      }
    }
  }
  #endregion
}

#endregion Designer generated code
