#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Ixtenor.Ipc.Generated.Product {

  /// <summary>Holder for reflection information generated from product.proto</summary>
  public static partial class ProductReflection {
    #region Descriptor
    /// <summary>File descriptor for product.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Reading this property is what triggers the static constructor on first use. After that, it
      // returns the same instance every time. If the constructor threw, for example on malformed
      // Base64 or a failing dependency, each access raises TypeInitializationException and never
      // returns a value.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned once, at the end of the static constructor, and never written again. All readers
    /// share this one instance, and no locking is needed because the runtime runs static
    /// construction once and blocks other threads until it completes.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs at most once, before the first access to any static member of this class. The steps
    /// must stay in order: the bytes have to be decoded before FromGeneratedCode parses them, and
    /// the dependency descriptor is obtained as an argument of that same call.
    /// </summary>
    static ProductReflection() {
      // The string pieces are concatenated into one Base64 text and decoded into the serialized
      // descriptor bytes. The split points carry no meaning; only the joined text is decoded. Any
      // change here must stay consistent with the type list below, since the order of messages in
      // these bytes decides which CLR type each entry is bound to. Invalid Base64 throws
      // FormatException, which leaves the whole class unusable.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cg1wcm9kdWN0LnByb3RvGgxyYmNvcmUucHJvdG8ikAIKFENyZWF0ZVByb2R1",
            "Y3RSZXF1ZXN0EhUKDWludGVybmFsX21vZGUYASABKAgSFQoNcHl0aG9uX21v",
            "ZHVsZRgCIAEoCRITCgtwYXJ0X251bWJlchgDIAEoCRIZChFoYXJkd2FyZV9y",
            "ZXZpc2lvbhgEIAEoCRIxCgZrd2FyZ3MYBSADKAsyIS5DcmVhdGVQcm9kdWN0",
            "UmVxdWVzdC5Ld2FyZ3NFbnRyeRIgChNieXBhc3NfcHJvZHVjdF9rZXlzGAYg",
            "ASgISACIAQEaLQoLS3dhcmdzRW50cnkSCwoDa2V5GAEgASgJEg0KBXZhbHVl",
            "GAIgASgJOgI4AUIWChRfYnlwYXNzX3Byb2R1Y3Rfa2V5cyIXChVDcmVhdGVQ",
            "cm9kdWN0UmVzcG9uc2UiHwodR2V0UHJvZHVjdENhcGFiaWxpdGllc1JlcXVl",
            "c3QikQEKHkdldFByb2R1Y3RDYXBhYmlsaXRpZXNSZXNwb25zZRIbChNpc19k",
            "ZXZpY2VfY29tcG9zaXRlGAEgASgIEhsKE2Nhbl9jcmVhdGVfYWRkZW5kdW0Y",
            "AiABKAgSGwoTY2FuX2V4cG9ydF93cml0ZWFsbBgDIAEoCBIYChBzdXBwb3J0",
            "c19wcm9iaW5nGAQgASgIIh0KG0dldFByb2R1Y3RQcm9wZXJ0aWVzUmVxdWVz",
            "dCJ7ChxHZXRQcm9kdWN0UHJvcGVydGllc1Jlc3BvbnNlEh8KCG92ZXJ2aWV3",
            "GAEgAygLMg0uT3ZlcnZpZXdJdGVtEiIKCnJlZmVyZW5jZXMYAiADKAsyDi5S",
            "ZWZlcmVuY2VJdGVtEhYKDnBvd2VyX2VzdGltYXRlGAMgASgJIiQKIkdldEN1",
            "cnJlbnRDb25maWd1cmF0aW9uVmlld1JlcXVlc3QiVQojR2V0Q3VycmVudENv",
            "bmZpZ3VyYXRpb25WaWV3UmVzcG9uc2USLgoSY29uZmlndXJhdGlvbl92aWV3",
            "GAEgASgLMhIuQ29uZmlndXJhdGlvblZpZXciKwoMT3ZlcnZpZXdJdGVtEgwK",
            "BG5hbWUYASABKAkSDQoFaXRlbXMYAiADKAkiKgoNUmVmZXJlbmNlSXRlbRIM",
            "CgRuYW1lGAEgASgJEgsKA3VybBgCIAEoCSJACg9EZmxWYWx1ZUNoYW5nZWQS",
            "FgoOY2Fub25pY2FsX25hbWUYASABKAkSFQoNcHJvcGVydHlfbmFtZRgCIAEo",
            "CSJDChJEZmxQcm9wZXJ0eUNoYW5nZWQSFgoOY2Fub25pY2FsX25hbWUYASAB",
            "KAkSFQoNcHJvcGVydHlfbmFtZRgCIAEoCSIrChFEZmxPcHRpb25zQ2hhbmdl",
            "ZBIWCg5jYW5vbmljYWxfbmFtZRgBIAEoCSIoCg5EZmxMb2NrQ2hhbmdlZBIW",
            "Cg5jYW5vbmljYWxfbmFtZRgBIAEoCSIsChJEZmxJc0FjdGl2ZUNoYW5nZWQS",
            "FgoOY2Fub25pY2FsX25hbWUYASABKAkiSwoRVmlvbGF0aW9uc0NoYW5nZWQS",
            "GQoFYWRkZWQYASADKAsyCi5WaW9sYXRpb24SGwoHcmVtb3ZlZBgCIAMoCzIK",
            "LlZpb2xhdGlvbiJJChRWaXJ0dWFsTWVtb3J5Q2hhbmdlZBITCgttZW1vcnlf",
            "bmFtZRgBIAEoCRIOCgZvZmZzZXQYAiABKAUSDAoEZGF0YRgDIAEoDCIPCg1D",
            "b25maWdDaGFuZ2VkIlwKEFVpU3RhdGVSZXF1ZXN0ZWQSHAoEa2luZBgBIAEo",
            "DjIOLlVpUmVxdWVzdEtpbmQSDAoEbmFtZRgCIAEoCRISCgV2YWx1ZRgDIAEo",
            "CUgAiAEBQggKBl92YWx1ZSJGCgxEaWZmc0NoYW5nZWQSFAoFZGlmZnMYASAD",
            "KAsyBS5EaWZmEiAKC2JpdHNldGRpZmZzGAIgAygLMgsuQml0U2V0RGlmZiIW",
            "ChRSZWNlaXZlRXZlbnRzUmVxdWVzdCKgBAoVUmVjZWl2ZUV2ZW50c1Jlc3Bv",
            "bnNlEhEKCWRldmljZV9pZBgBIAEoCRItChFkZmxfdmFsdWVfY2hhbmdlZBgC",
            "IAEoCzIQLkRmbFZhbHVlQ2hhbmdlZEgAEjMKFGRmbF9wcm9wZXJ0eV9jaGFu",
            "Z2VkGAMgASgLMhMuRGZsUHJvcGVydHlDaGFuZ2VkSAASMQoTZGZsX29wdGlv",
            "bnNfY2hhbmdlZBgEIAEoCzISLkRmbE9wdGlvbnNDaGFuZ2VkSAASKwoQZGZs",
            "X2xvY2tfY2hhbmdlZBgFIAEoCzIPLkRmbExvY2tDaGFuZ2VkSAASNAoVZGZs",
            "X2lzX2FjdGl2ZV9jaGFuZ2VkGAYgASgLMhMuRGZsSXNBY3RpdmVDaGFuZ2Vk",
            "SAASMAoSdmlvbGF0aW9uc19jaGFuZ2VkGAcgASgLMhIuVmlvbGF0aW9uc0No",
            "YW5nZWRIABI3ChZ2aXJ0dWFsX21lbW9yeV9jaGFuZ2VkGAggASgLMhUuVmly",
            "dHVhbE1lbW9yeUNoYW5nZWRIABIoCg5jb25maWdfY2hhbmdlZBgJIAEoCzIO",
            "LkNvbmZpZ0NoYW5nZWRIABIvChJ1aV9zdGF0ZV9yZXF1ZXN0ZWQYCiABKAsy",
            "ES5VaVN0YXRlUmVxdWVzdGVkSAASJgoNZGlmZnNfY2hhbmdlZBgLIAEoCzIN",
            "LkRpZmZzQ2hhbmdlZEgAQgwKCmV2ZW50X2tpbmQiIgoGQ29uZmlnEgoKAmlk",
            "GAEgASgJEgwKBG5hbWUYAiABKAkiFQoTQ3JlYXRlQ29uZmlnUmVxdWVzdCIv",
            "ChRDcmVhdGVDb25maWdSZXNwb25zZRIXCgZjb25maWcYASABKAsyBy5Db25m",
            "aWciIQoTRGVsZXRlQ29uZmlnUmVxdWVzdBIKCgJpZBgBIAEoCSIWChREZWxl",
            "dGVDb25maWdSZXNwb25zZSIuChNVcGRhdGVDb25maWdSZXF1ZXN0EhcKBmNv",
            "bmZpZxgBIAEoCzIHLkNvbmZpZyIWChRVcGRhdGVDb25maWdSZXNwb25zZSIT",
            "ChFHZXRDb25maWdzUmVxdWVzdCIuChJHZXRDb25maWdzUmVzcG9uc2USGAoH",
            "Y29uZmlncxgBIAMoCzIHLkNvbmZpZyIqChBHZXRDb25maWdSZXF1ZXN0Eg8K",
            "AmlkGAEgASgJSACIAQFCBQoDX2lkIjwKEUdldENvbmZpZ1Jlc3BvbnNlEhwK",
            "BmNvbmZpZxgBIAEoCzIHLkNvbmZpZ0gAiAEBQgkKB19jb25maWciIQoRR2V0",
            "VWlTdGF0ZVJlcXVlc3QSDAoEbmFtZRgBIAEoCSItChJHZXRVaVN0YXRlUmVz",
            "cG9uc2USFwoFc3RhdGUYASABKAsyCC5VaVN0YXRlIicKF0ludm9rZVVpRnVu",
            "Y3Rpb25SZXF1ZXN0EgwKBG5hbWUYASABKAkiGgoYSW52b2tlVWlGdW5jdGlv",
            "blJlc3BvbnNlIiEKEEludm9rZUNsaVJlcXVlc3QSDQoFaW5wdXQYASABKAki",
            "IwoRSW52b2tlQ2xpUmVzcG9uc2USDgoGb3V0cHV0GAEgASgJIicKE1NhdmVT",
            "ZXR0aW5nc1JlcXVlc3QSEAoIZmlsZW5hbWUYASABKAkiFgoUU2F2ZVNldHRp",
            "bmdzUmVzcG9uc2UiJwoTTG9hZFNldHRpbmdzUmVxdWVzdBIQCghmaWxlbmFt",
            "ZRgBIAEoCSIWChRMb2FkU2V0dGluZ3NSZXNwb25zZSIpChVFeHBvcnRXcml0",
            "ZUFsbFJlcXVlc3QSEAoIZmlsZW5hbWUYASABKAkiGAoWRXhwb3J0V3JpdGVB",
            "bGxSZXNwb25zZSIpChVDcmVhdGVBZGRlbmR1bVJlcXVlc3QSEAoIZmlsZW5h",
            "bWUYASABKAkiGAoWQ3JlYXRlQWRkZW5kdW1SZXNwb25zZSKaAgoOQ29ubmVj",
            "dFJlcXVlc3QSFAoMYXV0b19jb25uZWN0GAEgASgIEhkKEWN1c3RvbV9jb25u",
            "ZWN0aW9uGAIgASgIEkQKE2Nvbm5lY3Rpb25fc2V0dGluZ3MYAyADKAsyJy5D",
            "b25uZWN0UmVxdWVzdC5Db25uZWN0aW9uU2V0dGluZ3NFbnRyeRItCg9hdHRh",
            "Y2hlZF9kZXZpY2UYBCABKAsyDy5BdHRhY2hlZERldmljZUgAiAEBGk4KF0Nv",
            "bm5lY3Rpb25TZXR0aW5nc0VudHJ5EgsKA2tleRgBIAEoCRIiCgV2YWx1ZRgC",
            "IAEoCzITLkNvbm5lY3Rpb25TZXR0aW5nczoCOAFCEgoQX2F0dGFjaGVkX2Rl",
            "dmljZSIRCg9Db25uZWN0UmVzcG9uc2UiEwoRRGlzY29ubmVjdFJlcXVlc3Qi",
            "FAoSRGlzY29ubmVjdFJlc3BvbnNlIhEKD1dyaXRlQWxsUmVxdWVzdCISChBX",
            "cml0ZUFsbFJlc3BvbnNlIhAKDlJlYWRBbGxSZXF1ZXN0IhEKD1JlYWRBbGxS",
            "ZXNwb25zZSIOCgxQcm9iZVJlcXVlc3QiOgoNUHJvYmVSZXNwb25zZRIpChBh",
            "dHRhY2hlZF9kZXZpY2VzGAEgAygLMg8uQXR0YWNoZWREZXZpY2Uy7goKDlBy",
            "b2R1Y3RTZXJ2aWNlEj4KDUNyZWF0ZVByb2R1Y3QSFS5DcmVhdGVQcm9kdWN0",
            "UmVxdWVzdBoWLkNyZWF0ZVByb2R1Y3RSZXNwb25zZRJZChZHZXRQcm9kdWN0",
            "Q2FwYWJpbGl0aWVzEh4uR2V0UHJvZHVjdENhcGFiaWxpdGllc1JlcXVlc3Qa",
            "Hy5HZXRQcm9kdWN0Q2FwYWJpbGl0aWVzUmVzcG9uc2USUwoUR2V0UHJvZHVj",
            "dFByb3BlcnRpZXMSHC5HZXRQcm9kdWN0UHJvcGVydGllc1JlcXVlc3QaHS5H",
            "ZXRQcm9kdWN0UHJvcGVydGllc1Jlc3BvbnNlEmgKG0dldEN1cnJlbnRDb25m",
            "aWd1cmF0aW9uVmlldxIjLkdldEN1cnJlbnRDb25maWd1cmF0aW9uVmlld1Jl",
            "cXVlc3QaJC5HZXRDdXJyZW50Q29uZmlndXJhdGlvblZpZXdSZXNwb25zZRJA",
            "Cg1SZWNlaXZlRXZlbnRzEhUuUmVjZWl2ZUV2ZW50c1JlcXVlc3QaFi5SZWNl",
            "aXZlRXZlbnRzUmVzcG9uc2UwARI7CgxDcmVhdGVDb25maWcSFC5DcmVhdGVD",
            "b25maWdSZXF1ZXN0GhUuQ3JlYXRlQ29uZmlnUmVzcG9uc2USOwoMRGVsZXRl",
            "Q29uZmlnEhQuRGVsZXRlQ29uZmlnUmVxdWVzdBoVLkRlbGV0ZUNvbmZpZ1Jl",
            "c3BvbnNlEjsKDFVwZGF0ZUNvbmZpZxIULlVwZGF0ZUNvbmZpZ1JlcXVlc3Qa",
            "FS5VcGRhdGVDb25maWdSZXNwb25zZRI1CgpHZXRDb25maWdzEhIuR2V0Q29u",
            "Zmlnc1JlcXVlc3QaEy5HZXRDb25maWdzUmVzcG9uc2USMgoJR2V0Q29uZmln",
            "EhEuR2V0Q29uZmlnUmVxdWVzdBoSLkdldENvbmZpZ1Jlc3BvbnNlEjUKCkdl",
            "dFVpU3RhdGUSEi5HZXRVaVN0YXRlUmVxdWVzdBoTLkdldFVpU3RhdGVSZXNw",
            "b25zZRJHChBJbnZva2VVaUZ1bmN0aW9uEhguSW52b2tlVWlGdW5jdGlvblJl",
            "cXVlc3QaGS5JbnZva2VVaUZ1bmN0aW9uUmVzcG9uc2USMgoJSW52b2tlQ2xp",
            "EhEuSW52b2tlQ2xpUmVxdWVzdBoSLkludm9rZUNsaVJlc3BvbnNlEjsKDFNh",
            "dmVTZXR0aW5ncxIULlNhdmVTZXR0aW5nc1JlcXVlc3QaFS5TYXZlU2V0dGlu",
            "Z3NSZXNwb25zZRI7CgxMb2FkU2V0dGluZ3MSFC5Mb2FkU2V0dGluZ3NSZXF1",
            "ZXN0GhUuTG9hZFNldHRpbmdzUmVzcG9uc2USQQoORXhwb3J0V3JpdGVBbGwS",
            "Fi5FeHBvcnRXcml0ZUFsbFJlcXVlc3QaFy5FeHBvcnRXcml0ZUFsbFJlc3Bv",
            "bnNlEkEKDkNyZWF0ZUFkZGVuZHVtEhYuQ3JlYXRlQWRkZW5kdW1SZXF1ZXN0",
            "GhcuQ3JlYXRlQWRkZW5kdW1SZXNwb25zZRIsCgdDb25uZWN0Eg8uQ29ubmVj",
            "dFJlcXVlc3QaEC5Db25uZWN0UmVzcG9uc2USNQoKRGlzY29ubmVjdBISLkRp",
            "c2Nvbm5lY3RSZXF1ZXN0GhMuRGlzY29ubmVjdFJlc3BvbnNlEi8KCFdyaXRl",
            "QWxsEhAuV3JpdGVBbGxSZXF1ZXN0GhEuV3JpdGVBbGxSZXNwb25zZRIsCgdS",
            "ZWFkQWxsEg8uUmVhZEFsbFJlcXVlc3QaEC5SZWFkQWxsUmVzcG9uc2USJgoF",
            "UHJvYmUSDS5Qcm9iZVJlcXVlc3QaDi5Qcm9iZVJlc3BvbnNlQh+qAhxSYmNv",
            "cmUuSXBjLkdlbmVyYXRlZC5Qcm9kdWN0YgZwcm90bzM="));
      // Reading IxtenorReflection.Descriptor in the dependency array initializes that class first,
      // so its types exist when this file's references to them are resolved. The outer
      // GeneratedClrTypeInfo declares no top-level enums or extensions (the two nulls), and it
      // holds one entry per message, matched by position to the descriptor's messages. Inserting
      // or reordering entries therefore misbinds types. In each entry, the first name array lists
      // properties in field order and the second lists oneofs. For example, ReceiveEventsResponse
      // has eleven properties and one oneof, EventKind.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Ixtenor.Ipc.Generated.IxtenorReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.CreateProductRequest), global::Ixtenor.Ipc.Generated.Product.CreateProductRequest.Parser, new[]{ "InternalMode", "PythonModule", "PartNumber", "HardwareRevision", "Kwargs", "BypassProductKeys" }, new[]{ "BypassProductKeys" }, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.CreateProductResponse), global::Ixtenor.Ipc.Generated.Product.CreateProductResponse.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.GetProductCapabilitiesRequest), global::Ixtenor.Ipc.Generated.Product.GetProductCapabilitiesRequest.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.GetProductCapabilitiesResponse), global::Ixtenor.Ipc.Generated.Product.GetProductCapabilitiesResponse.Parser, new[]{ "IsDeviceComposite", "CanCreateAddendum", "CanExportWriteall", "SupportsProbing" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.GetProductPropertiesRequest), global::Ixtenor.Ipc.Generated.Product.GetProductPropertiesRequest.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.GetProductPropertiesResponse), global::Ixtenor.Ipc.Generated.Product.GetProductPropertiesResponse.Parser, new[]{ "Overview", "References", "PowerEstimate" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.GetCurrentConfigurationViewRequest), global::Ixtenor.Ipc.Generated.Product.GetCurrentConfigurationViewRequest.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.GetCurrentConfigurationViewResponse), global::Ixtenor.Ipc.Generated.Product.GetCurrentConfigurationViewResponse.Parser, new[]{ "ConfigurationView" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.OverviewItem), global::Ixtenor.Ipc.Generated.Product.OverviewItem.Parser, new[]{ "Name", "Items" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.ReferenceItem), global::Ixtenor.Ipc.Generated.Product.ReferenceItem.Parser, new[]{ "Name", "Url" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.DflValueChanged), global::Ixtenor.Ipc.Generated.Product.DflValueChanged.Parser, new[]{ "CanonicalName", "PropertyName" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.DflPropertyChanged), global::Ixtenor.Ipc.Generated.Product.DflPropertyChanged.Parser, new[]{ "CanonicalName", "PropertyName" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.DflOptionsChanged), global::Ixtenor.Ipc.Generated.Product.DflOptionsChanged.Parser, new[]{ "CanonicalName" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.DflLockChanged), global::Ixtenor.Ipc.Generated.Product.DflLockChanged.Parser, new[]{ "CanonicalName" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.DflIsActiveChanged), global::Ixtenor.Ipc.Generated.Product.DflIsActiveChanged.Parser, new[]{ "CanonicalName" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.ViolationsChanged), global::Ixtenor.Ipc.Generated.Product.ViolationsChanged.Parser, new[]{ "Added", "Removed" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.VirtualMemoryChanged), global::Ixtenor.Ipc.Generated.Product.VirtualMemoryChanged.Parser, new[]{ "MemoryName", "Offset", "Data" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.ConfigChanged), global::Ixtenor.Ipc.Generated.Product.ConfigChanged.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.UiStateRequested), global::Ixtenor.Ipc.Generated.Product.UiStateRequested.Parser, new[]{ "Kind", "Name", "Value" }, new[]{ "Value" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.DiffsChanged), global::Ixtenor.Ipc.Generated.Product.DiffsChanged.Parser, new[]{ "Diffs", "Bitsetdiffs" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.ReceiveEventsRequest), global::Ixtenor.Ipc.Generated.Product.ReceiveEventsRequest.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.ReceiveEventsResponse), global::Ixtenor.Ipc.Generated.Product.ReceiveEventsResponse.Parser, new[]{ "DeviceId", "DflValueChanged", "DflPropertyChanged", "DflOptionsChanged", "DflLockChanged", "DflIsActiveChanged", "ViolationsChanged", "VirtualMemoryChanged", "ConfigChanged", "UiStateRequested", "DiffsChanged" }, new[]{ "EventKind" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.Config), global::Ixtenor.Ipc.Generated.Product.Config.Parser, new[]{ "Id", "Name" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.CreateConfigRequest), global::Ixtenor.Ipc.Generated.Product.CreateConfigRequest.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.CreateConfigResponse), global::Ixtenor.Ipc.Generated.Product.CreateConfigResponse.Parser, new[]{ "Config" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.DeleteConfigRequest), global::Ixtenor.Ipc.Generated.Product.DeleteConfigRequest.Parser, new[]{ "Id" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.DeleteConfigResponse), global::Ixtenor.Ipc.Generated.Product.DeleteConfigResponse.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.UpdateConfigRequest), global::Ixtenor.Ipc.Generated.Product.UpdateConfigRequest.Parser, new[]{ "Config" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.UpdateConfigResponse), global::Ixtenor.Ipc.Generated.Product.UpdateConfigResponse.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.GetConfigsRequest), global::Ixtenor.Ipc.Generated.Product.GetConfigsRequest.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.GetConfigsResponse), global::Ixtenor.Ipc.Generated.Product.GetConfigsResponse.Parser, new[]{ "Configs" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.GetConfigRequest), global::Ixtenor.Ipc.Generated.Product.GetConfigRequest.Parser, new[]{ "Id" }, new[]{ "Id" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.GetConfigResponse), global::Ixtenor.Ipc.Generated.Product.GetConfigResponse.Parser, new[]{ "Config" }, new[]{ "Config" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.GetUiStateRequest), global::Ixtenor.Ipc.Generated.Product.GetUiStateRequest.Parser, new[]{ "Name" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.GetUiStateResponse), global::Ixtenor.Ipc.Generated.Product.GetUiStateResponse.Parser, new[]{ "State" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.InvokeUiFunctionRequest), global::Ixtenor.Ipc.Generated.Product.InvokeUiFunctionRequest.Parser, new[]{ "Name" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.InvokeUiFunctionResponse), global::Ixtenor.Ipc.Generated.Product.InvokeUiFunctionResponse.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.InvokeCliRequest), global::Ixtenor.Ipc.Generated.Product.InvokeCliRequest.Parser, new[]{ "Input" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.InvokeCliResponse), global::Ixtenor.Ipc.Generated.Product.InvokeCliResponse.Parser, new[]{ "Output" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.SaveSettingsRequest), global::Ixtenor.Ipc.Generated.Product.SaveSettingsRequest.Parser, new[]{ "Filename" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.SaveSettingsResponse), global::Ixtenor.Ipc.Generated.Product.SaveSettingsResponse.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.LoadSettingsRequest), global::Ixtenor.Ipc.Generated.Product.LoadSettingsRequest.Parser, new[]{ "Filename" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.LoadSettingsResponse), global::Ixtenor.Ipc.Generated.Product.LoadSettingsResponse.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.ExportWriteAllRequest), global::Ixtenor.Ipc.Generated.Product.ExportWriteAllRequest.Parser, new[]{ "Filename" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.ExportWriteAllResponse), global::Ixtenor.Ipc.Generated.Product.ExportWriteAllResponse.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.CreateAddendumRequest), global::Ixtenor.Ipc.Generated.Product.CreateAddendumRequest.Parser, new[]{ "Filename" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.CreateAddendumResponse), global::Ixtenor.Ipc.Generated.Product.CreateAddendumResponse.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.ConnectRequest), global::Ixtenor.Ipc.Generated.Product.ConnectRequest.Parser, new[]{ "AutoConnect", "CustomConnection", "ConnectionSettings", "AttachedDevice" }, new[]{ "AttachedDevice" }, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.ConnectResponse), global::Ixtenor.Ipc.Generated.Product.ConnectResponse.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.DisconnectRequest), global::Ixtenor.Ipc.Generated.Product.DisconnectRequest.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.DisconnectResponse), global::Ixtenor.Ipc.Generated.Product.DisconnectResponse.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.WriteAllRequest), global::Ixtenor.Ipc.Generated.Product.WriteAllRequest.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.WriteAllResponse), global::Ixtenor.Ipc.Generated.Product.WriteAllResponse.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.ReadAllRequest), global::Ixtenor.Ipc.Generated.Product.ReadAllRequest.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.ReadAllResponse), global::Ixtenor.Ipc.Generated.Product.ReadAllResponse.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.ProbeRequest), global::Ixtenor.Ipc.Generated.Product.ProbeRequest.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Product.ProbeResponse), global::Ixtenor.Ipc.Generated.Product.ProbeResponse.Parser, new[]{ "AttachedDevices" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
