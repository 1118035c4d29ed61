using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Designer generated code

using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Ixtenor.Ipc.Generated {

  [DebuggerDisplay("{ToString(),nq}")]
  public sealed class Violation : pb::IMessage<Violation>
      , pb::IBufferMessage {
    private pb::UnknownFieldSet _unknownFields;

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public static pb::MessageParser<Violation> Parser { get; } = new pb::MessageParser<Violation>(() => new Violation());
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return IxtenorReflection.Descriptor.MessageTypes[2]; }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public Violation() {
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public Violation(Violation other) : this() {
      canonicalName_ = other.canonicalName_;
      message_ = other.message_;
      type_ = other.type_;
      isWarning_ = other.isWarning_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public Violation Clone() {
      return new Violation(this);
    }

    /// <summary>Field number for the "canonical_name" field.</summary>
    public const int CanonicalNameFieldNumber = 1;
    private string canonicalName_ = "";
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string CanonicalName {
      get { return canonicalName_; }
      set {
        canonicalName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "message" field.</summary>
    public const int MessageFieldNumber = 2;
    private string message_ = "";
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string Message {
      get { return message_; }
      set {
        message_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "type" field.</summary>
    public const int TypeFieldNumber = 3;
    private global::Ixtenor.Ipc.Generated.ViolationType type_ = global::Ixtenor.Ipc.Generated.ViolationType.Undefined;
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public global::Ixtenor.Ipc.Generated.ViolationType Type {
      get { return type_; }
      set {
        type_ = value;
      }
    }

    /// <summary>Field number for the "is_warning" field.</summary>
    public const int IsWarningFieldNumber = 4;
    private bool isWarning_;
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public bool IsWarning {
      get { return isWarning_; }
      set {
        isWarning_ = value;
      }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as Violation);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public bool Equals(Violation other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (CanonicalName != other.CanonicalName) return false;
      if (Message != other.Message) return false;
      if (Type != other.Type) return false;
      if (IsWarning != other.IsWarning) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (CanonicalName.Length != 0) hash ^= CanonicalName.GetHashCode();
      if (Message.Length != 0) hash ^= Message.GetHashCode();
      if (Type != global::Ixtenor.Ipc.Generated.ViolationType.Undefined) hash ^= Type.GetHashCode();
      if (IsWarning != false) hash ^= IsWarning.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (CanonicalName.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(CanonicalName);
      }
      if (Message.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Message);
      }
      if (Type != global::Ixtenor.Ipc.Generated.ViolationType.Undefined) {
        output.WriteRawTag(24);
        output.WriteEnum((int) Type);
      }
      if (IsWarning != false) {
        output.WriteRawTag(32);
        output.WriteBool(IsWarning);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (CanonicalName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(CanonicalName);
      }
      if (Message.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Message);
      }
      if (Type != global::Ixtenor.Ipc.Generated.ViolationType.Undefined) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Type);
      }
      if (IsWarning != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void MergeFrom(Violation other) {
      if (other == null) {
        return;
      }
      if (other.CanonicalName.Length != 0) {
        CanonicalName = other.CanonicalName;
      }
      if (other.Message.Length != 0) {
        Message = other.Message;
      }
      if (other.Type != global::Ixtenor.Ipc.Generated.ViolationType.Undefined) {
        Type = other.Type;
      }
      if (other.IsWarning != false) {
        IsWarning = other.IsWarning;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            CanonicalName = input.ReadString();
            break;
          }
          case 18: {
            Message = input.ReadString();
            break;
          }
          case 24: {
            Type = (global::Ixtenor.Ipc.Generated.ViolationType) input.ReadEnum();
            break;
          }
          case 32: {
            IsWarning = input.ReadBool();
            break;
          }
        }
      }
    }

  }

  #endregion

}
