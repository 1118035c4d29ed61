/*
 * Builds the Google.Protobuf file descriptor for the IPC schema once and hands it out through a
 * static property. The static constructor turns an embedded Base64 text into serialized descriptor
 * bytes. It then passes them to FileDescriptor.FromGeneratedCode together with a table that ties
 * each schema enum and message to its C# type, parser and property names. The result is kept in
 * one private static field that only the constructor writes, so every reader gets the same
 * instance. The runtime runs that constructor before the class is first used, so callers never
 * need an explicit initialization call.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Ixtenor.Ipc.Generated {

  /// <summary>Holder for reflection information generated from ixtenor.proto</summary>
  public static partial class IxtenorReflection {

    #region Descriptor
    /// <summary>File descriptor for ixtenor.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the field with no lazy check of its own. Reaching this getter first triggers the
      // static constructor, so the value is already built and the same object comes back on every
      // call. If construction threw, the type initializer has failed, and every later access
      // raises TypeInitializationException rather than returning null.
      get { return descriptor; }
    }
    /// <summary>
    /// Holds the single descriptor shared by the whole process. It is assigned in the static
    /// constructor and nowhere else in this class. Because of that, the getter can return it
    /// without locking or a null check.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs once per application domain under the runtime's type-initialization lock. Threads that
    /// read Descriptor for the first time at the same moment wait here instead of seeing a
    /// half-built value. The order of steps matters: the text must be decoded to bytes before
    /// FromGeneratedCode can parse it. The field is set only after the descriptor is fully built
    /// and linked to the C# types. Any exception thrown here leaves the class unusable for the rest
    /// of the process.
    /// </summary>
    static IxtenorReflection() {
      // The chunks are joined with no separator, so where the text is split does not matter; only
      // the characters and their order count. The decoded bytes are a serialized protobuf
      // FileDescriptorProto. They must agree with the C# type table passed in the next statement,
      // so a schema change means replacing both together. Convert.FromBase64String throws
      // FormatException if a chunk is altered into invalid Base64.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CgxyYmNvcmUucHJvdG8i7gEKDkRhdGFGaWVsZFZhbHVlEhMKCWludF92YWx1",
            "ZRgBIAEoDEgAEhYKDHN0cmluZ192YWx1ZRgCIAEoCUgAEhcKDWRlY2ltYWxf",
            "dmFsdWUYAyABKAFIABIUCgpib29sX3ZhbHVlGAQgASgISAASGQoPZnJlcXVl",
            "bmN5X3ZhbHVlGAUgASgJSAASFAoKdGltZV92YWx1ZRgGIAEoCUgAEhYKCWlz",
            "X3NpZ25lZBgHIAEoCEgBiAEBEhQKB2lzX25vbmUYCCABKAhIAogBAUIHCgV2",
            "YWx1ZUIMCgpfaXNfc2lnbmVkQgoKCF9pc19ub25lIkIKD0RhdGFGaWVsZE9w",
            "dGlvbhIeCgV2YWx1ZRgBIAEoCzIPLkRhdGFGaWVsZFZhbHVlEg8KB2Rpc3Bs",
            "YXkYAiABKAkiZgoJVmlvbGF0aW9uEhYKDmNhbm9uaWNhbF9uYW1lGAEgASgJ",
            "Eg8KB21lc3NhZ2UYAiABKAkSHAoEdHlwZRgDIAEoDjIOLlZpb2xhdGlvblR5",
            "cGUSEgoKaXNfd2FybmluZxgEIAEoCCKGBwoJRGF0YUZpZWxkEhEKCWRldmlj",
            "ZV9pZBgBIAEoCRIWCg5jYW5vbmljYWxfbmFtZRgCIAEoCRIUCgxkaXNwbGF5",
            "X25hbWUYAyABKAkSEwoLZGVzY3JpcHRpb24YBCABKAkSEQoJaXNfbG9ja2Vk",
            "GAUgASgIEhMKC2lzX3JlYWRvbmx5GAYgASgIEhEKCWlzX2FjdGl2ZRgHIAEo",
            "CBITCgtpc19yZXNlcnZlZBgIIAEoCBIeChZpc19jYWxjdWxhdGVkX3Byb3Bl",
            "cnR5GAkgASgIEhAKCGlzX2RpcnR5GAogASgIEgwKBG5hbWUYCyABKAkSFQoN",
            "ZGVmYXVsdF92YWx1ZRgMIAEoCRINCgV2YWx1ZRgNIAEoCRIVCg12YWx1ZV9k",
            "aXNwbGF5GA4gASgJEiYKDXZhbHVlX2FzX3R5cGUYDyABKAsyDy5EYXRhRmll",
            "bGRWYWx1ZRIdChV2YWx1ZV9hc190eXBlX2Rpc3BsYXkYECABKAkSJQoddmFs",
            "dWVfYXNfdHlwZV9kaXNwbGF5X3ZlcmJvc2UYESABKAkSHgoWdmFsdWVfZGlz",
            "cGxheV9kZXRhaWxlZBgSIAEoCRIbChN2YWx1ZV9vcHRpb25fc3RyaW5nGBMg",
            "ASgJEiIKCW1pbl92YWx1ZRgUIAEoCzIPLkRhdGFGaWVsZFZhbHVlEiIKCW1h",
            "eF92YWx1ZRgVIAEoCzIPLkRhdGFGaWVsZFZhbHVlEhkKEW1pbl92YWx1ZV9k",
            "aXNwbGF5GBYgASgJEhkKEW1heF92YWx1ZV9kaXNwbGF5GBcgASgJEhcKD2Z1",
            "bmN0aW9uYWxfYXJlYRgYIAEoCRImCglkYXRhX3R5cGUYGSABKA4yEy5EYXRh",
            "RmllbGRWYWx1ZVR5cGUSIQoHb3B0aW9ucxgaIAMoCzIQLkRhdGFGaWVsZE9w",
            "dGlvbhIeCgp2aW9sYXRpb25zGBsgAygLMgouVmlvbGF0aW9uEhEKCWlzX2Jp",
            "dHNldBgcIAEoCBINCgVyZXNldBgdIAEoDBIQCghsb2NhdGlvbhgeIAEoCRIO",
            "CgZvZmZzZXQYHyABKAUSHwoXcmVnaXN0ZXJfY2Fub25pY2FsX25hbWUYICAB",
            "KAkSFwoPcmVnaXN0ZXJfb2Zmc2V0GCEgASgFEhcKD3JlZ2lzdGVyX2xlbmd0",
            "aBgiIAEoBRISCgplbmRpYW5uZXNzGCMgASgJIoABCghSZWdpc3RlchIWCg5j",
            "YW5vbmljYWxfbmFtZRgBIAEoCRIOCgZvZmZzZXQYAiABKAUSDAoEc2l6ZRgD",
            "IAEoBRIOCgZsZW5ndGgYBCABKAUSGgoSYnl0ZXNfcGVyX3JlZ2lzdGVyGAUg",
            "ASgFEhIKCmVuZGlhbm5lc3MYBiABKAkiJAoKRHJpdmVySW5mbxIWCg5kcml2",
            "ZXJfdmVyc2lvbhgBIAEoCSKlAQoHVWlTdGF0ZRIMCgRuYW1lGAEgASgJEhcK",
            "CmlzX3Zpc2libGUYAiABKAhIAIgBARIXCgppc19lbmFibGVkGAMgASgISAGI",
            "AQESEQoEdGV4dBgEIAEoCUgCiAEBEhQKB3Rvb2x0aXAYBSABKAlIA4gBAUIN",
            "CgtfaXNfdmlzaWJsZUINCgtfaXNfZW5hYmxlZEIHCgVfdGV4dEIKCghfdG9v",
            "bHRpcCI0ChVJbmRleGVkRmllbGRHcm91cEl0ZW0SCwoDa2V5GAEgASgFEg4K",
            "BnZhbHVlcxgCIAMoCSJeCiJDb25maWd1cmF0aW9uVmlld0luZGV4ZWRGaWVs",
            "ZEdyb3VwEgwKBG5hbWUYASABKAkSKgoKZGF0YWZpZWxkcxgCIAMoCzIWLklu",
            "ZGV4ZWRGaWVsZEdyb3VwSXRlbSI9ChlDb25maWd1cmF0aW9uVmlld1N1Ykdy",
            "b3VwEgwKBG5hbWUYASABKAkSEgoKZGF0YWZpZWxkcxgCIAMoCSKsAQoWQ29u",
            "ZmlndXJhdGlvblZpZXdHcm91cBIMCgRuYW1lGAEgASgJEhIKCmRhdGFmaWVs",
            "ZHMYAiADKAkSQQoUaW5kZXhlZF9maWVsZF9ncm91cHMYAyADKAsyIy5Db25m",
            "aWd1cmF0aW9uVmlld0luZGV4ZWRGaWVsZEdyb3VwEi0KCXN1Ymdyb3VwcxgE",
            "IAMoCzIaLkNvbmZpZ3VyYXRpb25WaWV3U3ViR3JvdXAiiwEKGkNvbmZpZ3Vy",
            "YXRpb25WaWV3Q29tcG9zaXRlEgwKBG5hbWUYASABKAkSEQoJZGV2aWNlX2lk",
            "GAIgASgJEgwKBHZpZXcYAyABKAkSFQoNZG9jdW1lbnRhdGlvbhgEIAEoCRIn",
            "CgZncm91cHMYBSADKAsyFy5Db25maWd1cmF0aW9uVmlld0dyb3VwInsKEUNv",
            "bmZpZ3VyYXRpb25WaWV3EgwKBG5hbWUYASABKAkSJwoGZ3JvdXBzGAIgAygL",
            "MhcuQ29uZmlndXJhdGlvblZpZXdHcm91cBIvCgpjb21wb3NpdGVzGAMgAygL",
            "MhsuQ29uZmlndXJhdGlvblZpZXdDb21wb3NpdGUi2g0KEkNvbm5lY3Rpb25T",
            "ZXR0aW5ncxJBChFlbXVsYXRvcl9zZXR0aW5ncxgBIAEoCzIkLkNvbm5lY3Rp",
            "b25TZXR0aW5ncy5FbXVsYXRvclNldHRpbmdzSAASOQoNZnRkaV9zZXR0aW5n",
            "cxgCIAEoCzIgLkNvbm5lY3Rpb25TZXR0aW5ncy5GdGRpU2V0dGluZ3NIABJB",
            "ChFhYXJkdmFya19zZXR0aW5ncxgDIAEoCzIkLkNvbm5lY3Rpb25TZXR0aW5n",
            "cy5BYXJkdmFya1NldHRpbmdzSAASPwoQcHJvbWlyYV9zZXR0aW5ncxgEIAEo",
            "CzIjLkNvbm5lY3Rpb25TZXR0aW5ncy5Qcm9taXJhU2V0dGluZ3NIABI3Cgxz",
            "c2Nfc2V0dGluZ3MYBSABKAsyHy5Db25uZWN0aW9uU2V0dGluZ3MuU3NjU2V0",
            "dGluZ3NIABI9Cg9yc2Vuc2Vfc2V0dGluZ3MYBiABKAsyIi5Db25uZWN0aW9u",
            "U2V0dGluZ3MuUlNlbnNlU2V0dGluZ3NIABI/ChBkZXZhc3lzX3NldHRpbmdz",
            "GAcgASgLMiMuQ29ubmVjdGlvblNldHRpbmdzLkRlVmFTeXNTZXR0aW5nc0gA",
            "EkEKEXJhYTJwZXZrX3NldHRpbmdzGAggASgLMiQuQ29ubmVjdGlvblNldHRp",
            "bmdzLlJhYTJwZXZrU2V0dGluZ3NIABI3CgxpMmNfc2V0dGluZ3MYZCABKAsy",
            "Hy5Db25uZWN0aW9uU2V0dGluZ3MuSTJjU2V0dGluZ3NIARI3CgxzcGlfc2V0",
            "dGluZ3MYZSABKAsyHy5Db25uZWN0aW9uU2V0dGluZ3MuU3BpU2V0dGluZ3NI",
            "ARJEChNzbWJ1c19saWtlX3NldHRpbmdzGGYgASgLMiUuQ29ubmVjdGlvblNl",
            "dHRpbmdzLlNtYnVzTGlrZVNldHRpbmdzSAESOQoNc3BtaV9zZXR0aW5ncxhn",
            "IAEoCzIgLkNvbm5lY3Rpb25TZXR0aW5ncy5TcG1pU2V0dGluZ3NIARoSChBF",
            "bXVsYXRvclNldHRpbmdzGkAKDEZ0ZGlTZXR0aW5ncxIRCgdjaGFubmVsGAEg",
            "ASgJSAASDwoFaW5kZXgYAiABKAlIAEIMCgppZGVudGlmaWVyGiAKEEFhcmR2",
            "YXJrU2V0dGluZ3MSDAoEcG9ydBgBIAEoCRofCg9Qcm9taXJhU2V0dGluZ3MS",
            "DAoEcG9ydBgBIAEoCRpxCgtTc2NTZXR0aW5ncxIMCgRwb3J0GAEgASgJEiYK",
            "CWludGVyZmFjZRgCIAEoDjITLkNvbm5lY3Rpb25Qcm90b2NvbBIMCgRiYXVk",
            "GAMgASgFEg8KB2FkZHJlc3MYBCABKAUSDQoFc3BlZWQYBSABKAUaZgoOUlNl",
            "bnNlU2V0dGluZ3MSDAoEcG9ydBgBIAEoCRImCglpbnRlcmZhY2UYAiABKA4y",
            "Ey5Db25uZWN0aW9uUHJvdG9jb2wSDwoHYWRkcmVzcxgDIAEoBRINCgVzcGVl",
            "ZBgEIAEoBRooCg9EZVZhU3lzU2V0dGluZ3MSFQoNc2VyaWFsX251bWJlchgB",
            "IAEoCRq3AQoQUmFhMnBldmtTZXR0aW5ncxIhCgdmbGF2b3VyGAEgASgOMhAu",
            "UmFhMnBldmtGbGF2b3VyEgwKBHBvcnQYAiABKAkSJQoJaW50ZXJmYWNlGAMg",
            "ASgOMhIuUmFhMnBldmtJbnRlcmZhY2USDwoHYWRkcmVzcxgEIAEoBRINCgVz",
            "cGVlZBgFIAEoCRIPCgdjaGFubmVsGAYgASgFEhoKBG1vZGUYByABKA4yDC5T",
            "YWZlU3BpTW9kZRpHCgtJMmNTZXR0aW5ncxIPCgdhZGRyZXNzGAEgASgFEhIK",
            "CmNsb2NrX3JhdGUYAiABKAUSEwoLb2Zmc2V0X3NpemUYAyABKAUagwEKC1Nw",
            "aVNldHRpbmdzEhYKBG1vZGUYASABKA4yCC5TcGlNb2RlEh8KCWJpdF9vcmRl",
            "chgCIAEoDjIMLlNwaUJpdE9yZGVyEhIKCmNsb2NrX3JhdGUYAyABKAUSEgoK",
            "dGhyZWVfd2lyZRgEIAEoCBITCgtvZmZzZXRfc2l6ZRgFIAEoBRpNChFTbWJ1",
            "c0xpa2VTZXR0aW5ncxIPCgdhZGRyZXNzGAEgASgFEhIKCmNsb2NrX3JhdGUY",
            "AiABKAUSEwoLb2Zmc2V0X3NpemUYAyABKAUaNAoMU3BtaVNldHRpbmdzEg8K",
            "B2FkZHJlc3MYASABKAUSEwoLb2Zmc2V0X3NpemUYAiABKAVCEgoQYWRhcHRl",
            "cl9zZXR0aW5nc0ITChFwcm90b2NvbF9zZXR0aW5ncyLbAQoOQXR0YWNoZWRE",
            "ZXZpY2USFAoMYWRhcHRlcl9uYW1lGAEgASgJEhgKEGFkYXB0ZXJfcmVzb3Vy",
            "Y2UYAiABKAkSHQoVYWRhcHRlcl9yZXNvdXJjZV9uYW1lGAMgASgJEiUKCHBy",
            "b3RvY29sGAQgASgOMhMuQ29ubmVjdGlvblByb3RvY29sEg8KB2Rpc3BsYXkY",
            "BSABKAkSFAoHcHJvZHVjdBgGIAEoCUgAiAEBEhQKB2FkZHJlc3MYByABKAVI",
            "AYgBAUIKCghfcHJvZHVjdEIKCghfYWRkcmVzcyKDAQoERGlmZhIOCgZvZmZz",
            "ZXQYASABKAUSEAoIdm1fdmFsdWUYAiADKAUSEQoJZHV0X3ZhbHVlGAMgAygF",
            "EhQKB21lbXR5cGUYBCABKAlIAIgBARIWCglkZXZpY2VfaWQYBSABKAlIAYgB",
            "AUIKCghfbWVtdHlwZUIMCgpfZGV2aWNlX2lkImsKCkJpdFNldERpZmYSFgoO",
            "Y2Fub25pY2FsX25hbWUYASABKAkSEAoIdm1fdmFsdWUYAiABKAwSEQoJZHV0",
            "X3ZhbHVlGAMgASgMEhQKB21lbXR5cGUYBCABKAlIAIgBAUIKCghfbWVtdHlw",
            "ZSqvAgoSRGF0YUZpZWxkVmFsdWVUeXBlEiEKHURBVEFfRklFTERfVkFMVUVf",
            "VFlQRV9VTktOT1dOEAASJgoiREFUQV9GSUVMRF9WQUxVRV9UWVBFX1VOU0lH",
            "TkVEX0lOVBABEiAKHERBVEFfRklFTERfVkFMVUVfVFlQRV9TVFJJTkcQAhIh",
            "Ch1EQVRBX0ZJRUxEX1ZBTFVFX1RZUEVfREVDSU1BTBADEh4KGkRBVEFfRklF",
            "TERfVkFMVUVfVFlQRV9CT09MEAQSIwofREFUQV9GSUVMRF9WQUxVRV9UWVBF",
            "X0ZSRVFVRU5DWRAFEiQKIERBVEFfRklFTERfVkFMVUVfVFlQRV9TSUdORURf",
            "SU5UEAYSHgoaREFUQV9GSUVMRF9WQUxVRV9UWVBFX1RJTUUQByqGAQoNVmlv",
            "bGF0aW9uVHlwZRIeChpWSU9MQVRJT05fVFlQRV9VTlNQRUNJRklFRBAAEhoK",
            "FlZJT0xBVElPTl9UWVBFX09QVElNQUwQARIcChhWSU9MQVRJT05fVFlQRV9T",
            "UEVDU0hFRVQQAhIbChdWSU9MQVRJT05fVFlQRV9DUklUSUNBTBADKtQBCg1V",
            "aVJlcXVlc3RLaW5kEh8KG1VJX1JFUVVFU1RfS0lORF9VTlNQRUNJRklFRBAA",
            "EhgKFFVJX1JFUVVFU1RfS0lORF9ISURFEAESGAoUVUlfUkVRVUVTVF9LSU5E",
            "X1NIT1cQAhIbChdVSV9SRVFVRVNUX0tJTkRfRElTQUJMRRADEhoKFlVJX1JF",
            "UVVFU1RfS0lORF9FTkFCTEUQBBIYChRVSV9SRVFVRVNUX0tJTkRfVEVYVBAF",
            "EhsKF1VJX1JFUVVFU1RfS0lORF9UT09MVElQEAYq8gIKEkNvbm5lY3Rpb25Q",
            "cm90b2NvbBIjCh9DT05ORUNUSU9OX1BST1RPQ09MX1VOU1BFQ0lGSUVEEAAS",
            "HgoaQ09OTkVDVElPTl9QUk9UT0NPTF9DVVNUT00QARIbChdDT05ORUNUSU9O",
            "X1BST1RPQ09MX0kyQxACEhsKF0NPTk5FQ1RJT05fUFJPVE9DT0xfU1BJEAQS",
            "GwoXQ09OTkVDVElPTl9QUk9UT0NPTF9PV0kQCBIbChdDT05ORUNUSU9OX1BS",
            "T1RPQ09MX1NTQxAQEiEKHUNPTk5FQ1RJT05fUFJPVE9DT0xfU01CVVNMSUtF",
            "ECASHQoZQ09OTkVDVElPTl9QUk9UT0NPTF9SUzIzMhBAEh8KGkNPTk5FQ1RJ",
            "T05fUFJPVE9DT0xfUlNFTlNFEIABEiEKHENPTk5FQ1RJT05fUFJPVE9DT0xf",
            "UkFBMlBFVksQgAISHQoYQ09OTkVDVElPTl9QUk9UT0NPTF9TUE1JEIAEKrIC",
            "ChFDb25uZWN0aW9uQWRhcHRlchIiCh5DT05ORUNUSU9OX0FEQVBURVJfVU5T",
            "UEVDSUZJRUQQABIfChtDT05ORUNUSU9OX0FEQVBURVJfRU1VTEFUT1IQARIb",
            "ChdDT05ORUNUSU9OX0FEQVBURVJfRlRESRACEh8KG0NPTk5FQ1RJT05fQURB",
            "UFRFUl9BQVJEVkFSSxADEh4KGkNPTk5FQ1RJT05fQURBUFRFUl9QUk9NSVJB",
            "EAQSGgoWQ09OTkVDVElPTl9BREFQVEVSX1NTQxAFEh0KGUNPTk5FQ1RJT05f",
            "QURBUFRFUl9SU0VOU0UQBhIeChpDT05ORUNUSU9OX0FEQVBURVJfREVWQVNZ",
            "UxAHEh8KG0NPTk5FQ1RJT05fQURBUFRFUl9SQUEyUEVWSxAIKmMKB1NwaU1v",
            "ZGUSGAoUU1BJX01PREVfVU5TUEVDSUZJRUQQABIOCgpTUElfTU9ERV8wEAES",
            "DgoKU1BJX01PREVfMRACEg4KClNQSV9NT0RFXzIQAxIOCgpTUElfTU9ERV80",
            "EAQqZgoLU3BpQml0T3JkZXISHQoZU1BJX0JJVF9PUkRFUl9VTlNQRUNJRklF",
            "RBAAEhsKF1NQSV9CSVRfT1JERVJfTVNCX0ZJUlNUEAESGwoXU1BJX0JJVF9P",
            "UkRFUl9MU0JfRklSU1QQAirXAQoRUmFhMnBldmtJbnRlcmZhY2USGwoXUkFB",
            "MlBFVktfSU5URVJGQUNFX05PTkUQABIhCh1SQUEyUEVWS19JTlRFUkZBQ0Vf",
            "TFNfVUFSVF8xVxABEiEKHVJBQTJQRVZLX0lOVEVSRkFDRV9IU19VQVJUXzFX",
            "EAQSIQodUkFBMlBFVktfSU5URVJGQUNFX0hTX1VBUlRfMlcQCBIdChlSQUEy",
            "UEVWS19JTlRFUkZBQ0VfSFNfU1BJEBASHQoZUkFBMlBFVktfSU5URVJGQUNF",
            "X0xTX0kyQxAgKk8KD1JhYTJwZXZrRmxhdm91chIcChhSQUEyUEVWS19GTEFW",
            "T1VSX0RFRkFVTFQQABIeChpSQUEyUEVWS19GTEFWT1VSX1JBQTJTNDdYWBAB",
            "KoIBCgtTYWZlU3BpTW9kZRIZChVTQUZFX1NQSV9NT0RFX0RFRkFVTFQQABIe",
            "ChpTQUZFX1NQSV9NT0RFX0NMS19JTlZFUlRFRBABEhsKF1NBRkVfU1BJX01P",
            "REVfQ0xLX0RFTEFZEAISGwoXU0FGRV9TUElfTU9ERV9NU0JfRklSU1QQCEIX",
            "qgIUUmJjb3JlLklwYy5HZW5lcmF0ZWRiBnByb3RvMw=="));
      // The empty array means the schema depends on no other descriptor files. Next come the ten
      // enum types, then null for no file-level extensions, then seventeen message entries. Each
      // entry gives the C# type, its static Parser, its property names and its oneof names.
      // Google.Protobuf matches these by position to the enums, messages and fields in the
      // descriptor bytes. Reordering, renaming or dropping an entry can make construction fail or
      // attach accessors to the wrong fields. Oneof names that repeat a property, such as IsSigned
      // or Tooltip, are the single-field oneofs that proto3 optional fields use.
      // ConnectionSettings also nests twelve setting types and two real oneofs.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Ixtenor.Ipc.Generated.DataFieldValueType), typeof(global::Ixtenor.Ipc.Generated.ViolationType), typeof(global::Ixtenor.Ipc.Generated.UiRequestKind), typeof(global::Ixtenor.Ipc.Generated.ConnectionProtocol), typeof(global::Ixtenor.Ipc.Generated.ConnectionAdapter), typeof(global::Ixtenor.Ipc.Generated.SpiMode), typeof(global::Ixtenor.Ipc.Generated.SpiBitOrder), typeof(global::Ixtenor.Ipc.Generated.Raa2pevkInterface), typeof(global::Ixtenor.Ipc.Generated.Raa2pevkFlavour), typeof(global::Ixtenor.Ipc.Generated.SafeSpiMode), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.DataFieldValue), global::Ixtenor.Ipc.Generated.DataFieldValue.Parser, new[]{ "IntValue", "StringValue", "DecimalValue", "BoolValue", "FrequencyValue", "TimeValue", "IsSigned", "IsNone" }, new[]{ "Value", "IsSigned", "IsNone" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.DataFieldOption), global::Ixtenor.Ipc.Generated.DataFieldOption.Parser, new[]{ "Value", "Display" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Violation), global::Ixtenor.Ipc.Generated.Violation.Parser, new[]{ "CanonicalName", "Message", "Type", "IsWarning" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.DataField), global::Ixtenor.Ipc.Generated.DataField.Parser, new[]{ "DeviceId", "CanonicalName", "DisplayName", "Description", "IsLocked", "IsReadonly", "IsActive", "IsReserved", "IsCalculatedProperty", "IsDirty", "Name", "DefaultValue", "Value", "ValueDisplay", "ValueAsType", "ValueAsTypeDisplay", "ValueAsTypeDisplayVerbose", "ValueDisplayDetailed", "ValueOptionString", "MinValue", "MaxValue", "MinValueDisplay", "MaxValueDisplay", "FunctionalArea", "DataType", "Options", "Violations", "IsBitset", "Reset", "Location", "Offset", "RegisterCanonicalName", "RegisterOffset", "RegisterLength", "Endianness" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Register), global::Ixtenor.Ipc.Generated.Register.Parser, new[]{ "CanonicalName", "Offset", "Size", "Length", "BytesPerRegister", "Endianness" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.DriverInfo), global::Ixtenor.Ipc.Generated.DriverInfo.Parser, new[]{ "DriverVersion" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.UiState), global::Ixtenor.Ipc.Generated.UiState.Parser, new[]{ "Name", "IsVisible", "IsEnabled", "Text", "Tooltip" }, new[]{ "IsVisible", "IsEnabled", "Text", "Tooltip" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.IndexedFieldGroupItem), global::Ixtenor.Ipc.Generated.IndexedFieldGroupItem.Parser, new[]{ "Key", "Values" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.ConfigurationViewIndexedFieldGroup), global::Ixtenor.Ipc.Generated.ConfigurationViewIndexedFieldGroup.Parser, new[]{ "Name", "Datafields" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.ConfigurationViewSubGroup), global::Ixtenor.Ipc.Generated.ConfigurationViewSubGroup.Parser, new[]{ "Name", "Datafields" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.ConfigurationViewGroup), global::Ixtenor.Ipc.Generated.ConfigurationViewGroup.Parser, new[]{ "Name", "Datafields", "IndexedFieldGroups", "Subgroups" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.ConfigurationViewComposite), global::Ixtenor.Ipc.Generated.ConfigurationViewComposite.Parser, new[]{ "Name", "DeviceId", "View", "Documentation", "Groups" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.ConfigurationView), global::Ixtenor.Ipc.Generated.ConfigurationView.Parser, new[]{ "Name", "Groups", "Composites" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.ConnectionSettings), global::Ixtenor.Ipc.Generated.ConnectionSettings.Parser, new[]{ "EmulatorSettings", "FtdiSettings", "AardvarkSettings", "PromiraSettings", "SscSettings", "RsenseSettings", "DevasysSettings", "Raa2PevkSettings", "I2CSettings", "SpiSettings", "SmbusLikeSettings", "SpmiSettings" }, new[]{ "AdapterSettings", "ProtocolSettings" }, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.ConnectionSettings.Types.EmulatorSettings), global::Ixtenor.Ipc.Generated.ConnectionSettings.Types.EmulatorSettings.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.ConnectionSettings.Types.FtdiSettings), global::Ixtenor.Ipc.Generated.ConnectionSettings.Types.FtdiSettings.Parser, new[]{ "Channel", "Index" }, new[]{ "Identifier" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.ConnectionSettings.Types.AardvarkSettings), global::Ixtenor.Ipc.Generated.ConnectionSettings.Types.AardvarkSettings.Parser, new[]{ "Port" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.ConnectionSettings.Types.PromiraSettings), global::Ixtenor.Ipc.Generated.ConnectionSettings.Types.PromiraSettings.Parser, new[]{ "Port" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.ConnectionSettings.Types.SscSettings), global::Ixtenor.Ipc.Generated.ConnectionSettings.Types.SscSettings.Parser, new[]{ "Port", "Interface", "Baud", "Address", "Speed" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.ConnectionSettings.Types.RSenseSettings), global::Ixtenor.Ipc.Generated.ConnectionSettings.Types.RSenseSettings.Parser, new[]{ "Port", "Interface", "Address", "Speed" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.ConnectionSettings.Types.DeVaSysSettings), global::Ixtenor.Ipc.Generated.ConnectionSettings.Types.DeVaSysSettings.Parser, new[]{ "SerialNumber" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.ConnectionSettings.Types.Raa2pevkSettings), global::Ixtenor.Ipc.Generated.ConnectionSettings.Types.Raa2pevkSettings.Parser, new[]{ "Flavour", "Port", "Interface", "Address", "Speed", "Channel", "Mode" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.ConnectionSettings.Types.I2cSettings), global::Ixtenor.Ipc.Generated.ConnectionSettings.Types.I2cSettings.Parser, new[]{ "Address", "ClockRate", "OffsetSize" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.ConnectionSettings.Types.SpiSettings), global::Ixtenor.Ipc.Generated.ConnectionSettings.Types.SpiSettings.Parser, new[]{ "Mode", "BitOrder", "ClockRate", "ThreeWire", "OffsetSize" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.ConnectionSettings.Types.SmbusLikeSettings), global::Ixtenor.Ipc.Generated.ConnectionSettings.Types.SmbusLikeSettings.Parser, new[]{ "Address", "ClockRate", "OffsetSize" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.ConnectionSettings.Types.SpmiSettings), global::Ixtenor.Ipc.Generated.ConnectionSettings.Types.SpmiSettings.Parser, new[]{ "Address", "OffsetSize" }, null, null, null, null)}),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.AttachedDevice), global::Ixtenor.Ipc.Generated.AttachedDevice.Parser, new[]{ "AdapterName", "AdapterResource", "AdapterResourceName", "Protocol", "Display", "Product", "Address" }, new[]{ "Product", "Address" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.Diff), global::Ixtenor.Ipc.Generated.Diff.Parser, new[]{ "Offset", "VmValue", "DutValue", "Memtype", "DeviceId" }, new[]{ "Memtype", "DeviceId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixtenor.Ipc.Generated.BitSetDiff), global::Ixtenor.Ipc.Generated.BitSetDiff.Parser, new[]{ "CanonicalName", "VmValue", "DutValue", "Memtype" }, new[]{ "Memtype" }, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
