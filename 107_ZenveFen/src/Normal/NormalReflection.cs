#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Normal {

  /// <summary>Holder for reflection information generated from normal.proto</summary>
  public static partial class NormalReflection {

    #region Descriptor
    /// <summary>
    /// This field is private and not readonly, yet only the static constructor below assigns it.
    /// After type initialization it refers to one FileDescriptor, shared by every reader for the
    /// life of the application domain. It is never reset, and no other member writes it.
    /// </summary>
    private static pbr::FileDescriptor descriptor;
    /// <summary>
    /// Gives read-only access to the shared descriptor: callers can walk its messages, enums and
    /// services but cannot swap it out. C# runs the static constructor before the first access to
    /// any static member, so a read here never finds the field unset. If construction throws, this
    /// read raises a TypeInitializationException instead, and every later use of the class in the
    /// same application domain fails the same way rather than retrying.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the field's reference directly, with no lazy check or lock, because the runtime's
      // type-initialization guarantee already ensures the constructor has finished before this
      // getter can run.
      get { return descriptor; }
    }

    /// <summary>
    /// The runtime runs this constructor at most once and makes other threads that touch the class
    /// wait until it finishes, so concurrent first reads of Descriptor all get the same completed
    /// object. Declaring an explicit static constructor also keeps the class from being marked
    /// beforefieldinit. The build therefore happens on first use rather than at an earlier point
    /// the runtime may choose. The costly work, decoding the Base64 text and building every
    /// descriptor, is paid only once.
    /// </summary>
    static NormalReflection() {
      // FromGeneratedCode takes three positional inputs: the serialized descriptor bytes, the
      // descriptors this file imports, and a tree of GeneratedClrTypeInfo entries. Reading
      // BaseReflection.Descriptor forces Base to initialize first, so Base types referenced by the
      // serialized descriptor can resolve. Entries pair with serialized enums and messages by
      // position, and each name array pairs with fields in declaration order, so entries and bytes
      // must change together. For example, BlockTradeOrderRequest gets eight property names, two
      // oneof names and one nested enum type. Messages without oneofs or nested enums pass null in
      // those slots.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(
          System.Convert.FromBase64String(
              "Cgxub3JtYWwucHJvdG8SBk5vcm1hbBoKYmFzZS5wcm90byI+Ch1RdWVyeVZv" +
                  "dGluZ1Jlc29sdXRpb25zUmVxdWVzdBINCgVzdG9jaxgBIAEoCRIOCgZtYXJr" +
                  "ZXQYAiABKAkikAEKE09ubGluZVZvdGluZ1JlcXVlc3QSDQoFc3RvY2sYASAB" +
                  "KAkSDgoGbWFya2V0GAIgASgJEhcKD3Jlc29sdXRpb25fY29kZRgDIAEoCRIX" +
                  "Cg9yZXNvbHV0aW9uX3R5cGUYBCABKAkSFgoOdm90aW5nX2NvbnRlbnQYBSAB" +
                  "KAkSEAoIcmVsYXRpb24YBiABKAkimwEKGFF1ZXJ5T25saW5lVm90aW5nUmVx" +
                  "dWVzdBJECg1tZXNzdGluZ190eXBlGAEgASgOMi0uTm9ybWFsLlF1ZXJ5T25s" +
                  "aW5lVm90aW5nUmVxdWVzdC5NZXNzdGluZ1R5cGUiOQoMTWVzc3RpbmdUeXBl" +
                  "Eg0KCUF2YWlsYWJsZRAAEgwKCFNoYW5naGFpEAESDAoIU2hlbnpoZW4QAiJg" +
                  "CiVRdWVyeUJsb2NrVHJhZGVBZnRlckhvdXJQcmljZVJlc3BvbnNlEhMKC2Ns" +
                  "b3NlX3ByaWNlGAEgASgFEiIKGlZvbHVtZVdlaWdodGVkQXZlcmFnZVByaWNl" +
                  "GAIgASgFIo4BChVGdW5kVHJhZGVPcmRlclJlcXVlc3QSJQoEYmFzZRgBIAEo" +
                  "CzIXLkJhc2UuVHJhZGVPcmRlclJlcXVlc3QSIwoJZnVuZF90eXBlGAIgASgO" +
                  "MhAuTm9ybWFsLkZ1bmRUeXBlEikKCm9yZGVyX3R5cGUYAyABKA4yFS5Ob3Jt" +
                  "YWwuRnVuZE9yZGVyVHlwZSJQChNGdW5kVHJhbnNmZXJSZXF1ZXN0EiUKBGJh" +
                  "c2UYASABKAsyFy5CYXNlLlRyYWRlT3JkZXJSZXF1ZXN0EhIKCmNvbnZlcnRf" +
                  "dG8YAiABKAkisQMKFkJsb2NrVHJhZGVPcmRlclJlcXVlc3QSJQoEYmFzZRgB" +
                  "IAEoCzIXLkJhc2UuVHJhZGVPcmRlclJlcXVlc3QSRAoOb3BlcmF0aW9uX3R5" +
                  "cGUYAiABKA4yLC5Ob3JtYWwuQmxvY2tUcmFkZU9yZGVyUmVxdWVzdC5PcGVy" +
                  "YXRpb25UeXBlEiUKCnN0b2NrX3R5cGUYAyABKA4yES5Ob3JtYWwuU3RvY2tU" +
                  "eXBlEhQKDGNvbnRhY3RfbmFtZRgEIAEoCRIWCg5jb250YWN0X251bWJlchgF" +
                  "IAEoCRIYCgtzZWF0X251bWJlchgGIAEoCUgAiAEBEh0KEGFncmVlbWVudF9u" +
                  "dW1iZXIYByABKAlIAYgBARIXCg9zeW5jaHJvbml6YXRpb24YCCABKAgiXgoN" +
                  "T3BlcmF0aW9uVHlwZRIOCgpJbmRpY2F0aXZlEAASCwoHUHJpY2luZxABEhkK" +
                  "FUV4ZWN1dGlvbkNvbmZpcm1hdGlvbhACEhUKEUFmdGVySG91cnNQcmljaW5n" +
                  "EANCDgoMX3NlYXRfbnVtYmVyQhMKEV9hZ3JlZW1lbnRfbnVtYmVyIqkBChpC" +
                  "b25kUmVwdXJjaGFzZU9yZGVyUmVxdWVzdBIlCgRiYXNlGAEgASgLMhcuQmFz" +
                  "ZS5UcmFkZU9yZGVyUmVxdWVzdBIyCglkaXJlY3Rpb24YAiABKA4yHy5Ob3Jt" +
                  "YWwuQm9uZFJlcHVyY2hhc2VEaXJlY3Rpb24SFgoOaG9sZGluZ19wZXJpb2QY" +
                  "AyABKAUSGAoQcmVwdXJjaGFzZV9wcmljZRgEIAEoBSJjCi1RdWVyeUJvbmRz" +
                  "UmVwdXJjaGFzZVN0YW5kYXJkU2VjdHVyaXRlc1JlcXVlc3QSMgoJZGlyZWN0" +
                  "aW9uGAEgASgOMh8uTm9ybWFsLkJvbmRSZXB1cmNoYXNlRGlyZWN0aW9uIoIB" +
                  "ChdUZW5kZXJPZmZlck9yZGVyUmVxdWVzdBIlCgRiYXNlGAEgASgLMhcuQmFz" +
                  "ZS5UcmFkZU9yZGVyUmVxdWVzdBITCgtPZmZlcm9yQ29kZRgCIAEoCSIrCglP" +
                  "ZmZlclR5cGUSDgoKQWNjZXB0YW5jZRAAEg4KCldpdGhkcmF3YWwQASL3AQoR" +
                  "QmF0Y2hPcmRlclJlcXVlc3QSJQoEYmFzZRgBIAEoCzIXLkJhc2UuVHJhZGVP" +
                  "cmRlclJlcXVlc3QSPwoOc3BsaXRfc3RyYXRlZ3kYAiABKA4yJy5Ob3JtYWwu" +
                  "QmF0Y2hPcmRlclJlcXVlc3QuU3BsaXRTdHJhdGVneRIQCghsaW1pdF91cBgD" +
                  "IAEoBRISCgpsaW1pdF9kb3duGAQgASgFEgwKBHN0ZXAYBSABKAUiRgoNU3Bs" +
                  "aXRTdHJhdGVneRIJCgVGaXhlZBAAEgoKBlJhbmRvbRABEg4KCkRlY3JlYXNp" +
                  "bmcQAhIOCgpJbmNyZWFzaW5nEAMikgIKH0NvbnZlcnRpYmxlUHV0dGFibGVU" +
                  "cmFkZVJlcXVlc3QSDwoHYWNjb3VudBgBIAEoCRINCgVzdG9jaxgCIAEoCRIM" +
                  "CgRuYW1lGAMgASgJEg4KBm1hcmtldBgEIAEoCRIOCgZhbW91bnQYBSABKAUS" +
                  "DQoFcHJpY2UYBiABKAISTQoOb3BlcmF0aW9uX3R5cGUYByABKA4yNS5Ob3Jt" +
                  "YWwuQ29udmVydGlibGVQdXR0YWJsZVRyYWRlUmVxdWVzdC5PcGVyYXRpb25U" +
                  "eXBlIkMKDU9wZXJhdGlvblR5cGUSEgoOQ29udmVydFRvU3RvY2sQABILCgdQ" +
                  "dXRiYWNrEAESEQoNQ2FuY2VsUHV0YmFjaxACIlYKEVF1ZXJ5TW9uZXlSZXF1" +
                  "ZXN0EiAKCGN1cnJlbmN5GAEgASgOMg4uQmFzZS5DdXJyZW5jeRIOCgZtYXJr" +
                  "ZXQYAiABKAkSDwoHYWNjb3VudBgDIAEoCSKUAQoVTm9ybWFsUXVlcnlNb25l" +
                  "eVJlcGx5Eg8KB2JhbGFuY2UYASABKAESEwoLcmV0cmlldmFibGUYAiABKAES" +
                  "DgoGZnJvemVuGAMgASgBEhYKDmNhcGl0YWxpemF0aW9uGAQgASgBEg4KBnVz" +
                  "YWJsZRgFIAEoARINCgV0b3RhbBgGIAEoARIOCgZhY3R1YWwYByABKAEqTgoI" +
                  "RnVuZFR5cGUSCAoERnVuZBAAEgkKBVJFSVRTEAESBwoDRVRGEAISCgoGQmFz" +
                  "a2V0EAMSBwoDTE9GEAQSDwoLTW9uZXlNYXJrZXQQBSo/Cg1GdW5kT3JkZXJU" +
                  "eXBlEhAKDFN1YnNjcmlwdGlvbhAAEgwKCFB1cmNoYXNlEAESDgoKUmVkZW1w" +
                  "dGlvbhACKi0KCVN0b2NrVHlwZRIOCgpSZXN0cmljdGVkEAASEAoMVW5yZXN0" +
                  "cmljdGVkEAEqMAoXQm9uZFJlcHVyY2hhc2VEaXJlY3Rpb24SCAoEUmVwbxAA" +
                  "EgsKB1JldmVyc2UQATLVFwoGTm9ybWFsEjsKClRyYWRlT3JkZXISFy5CYXNl" +
                  "LlRyYWRlT3JkZXJSZXF1ZXN0GhIuQmFzZS5HZW5lcmFsUmVwbHkiABI9CgpC" +
                  "YXRjaE9yZGVyEhkuTm9ybWFsLkJhdGNoT3JkZXJSZXF1ZXN0GhIuQmFzZS5H" +
                  "ZW5lcmFsUmVwbHkiABI9CgtDYW5jZWxPcmRlchIYLkJhc2UuQ2FuY2VsT3Jk" +
                  "ZXJSZXF1ZXN0GhIuQmFzZS5HZW5lcmFsUmVwbHkiABJNChNRdWVyeVN0b2Nr" +
                  "VHJhZGVJbmZvEiAuQmFzZS5RdWVyeVN0b2NrVHJhZGVJbmZvUmVxdWVzdBoS" +
                  "LkJhc2UuR2VuZXJhbFJlcGx5IgASPgoNUXVlcnlUcmFkYWJsZRIXLkJhc2Uu" +
                  "VHJhZGVPcmRlclJlcXVlc3QaEi5CYXNlLkdlbmVyYWxSZXBseSIAEj4KC1F1" +
                  "ZXJ5T3JkZXJzEhkuQmFzZS5RdWVyeUdlbmVyYWxSZXF1ZXN0GhIuQmFzZS5H" +
                  "ZW5lcmFsUmVwbHkiABJIChVRdWVyeUNhbmNlbGFibGVPcmRlcnMSGS5CYXNl" +
                  "LlF1ZXJ5R2VuZXJhbFJlcXVlc3QaEi5CYXNlLkdlbmVyYWxSZXBseSIAEj0K" +
                  "ClF1ZXJ5RGVhbHMSGS5CYXNlLlF1ZXJ5R2VuZXJhbFJlcXVlc3QaEi5CYXNl" +
                  "LkdlbmVyYWxSZXBseSIAEkAKDVF1ZXJ5SG9sZGluZ3MSGS5CYXNlLlF1ZXJ5" +
                  "R2VuZXJhbFJlcXVlc3QaEi5CYXNlLkdlbmVyYWxSZXBseSIAEkwKElF1ZXJ5" +
                  "SGlzdG9yeU9yZGVycxIgLkJhc2UuUXVlcnlHZW5lcmFsSGlzdG9yeVJlcXVl" +
                  "c3QaEi5CYXNlLkdlbmVyYWxSZXBseSIAEksKEVF1ZXJ5SGlzdG9yeURlYWxz" +
                  "EiAuQmFzZS5RdWVyeUdlbmVyYWxIaXN0b3J5UmVxdWVzdBoSLkJhc2UuR2Vu" +
                  "ZXJhbFJlcGx5IgASSAoOUXVlcnlDaGVja0xpc3QSIC5CYXNlLlF1ZXJ5R2Vu" +
                  "ZXJhbEhpc3RvcnlSZXF1ZXN0GhIuQmFzZS5HZW5lcmFsUmVwbHkiABJNChNR" +
                  "dWVyeURlbGl2ZXJ5T3JkZXJzEiAuQmFzZS5RdWVyeUdlbmVyYWxIaXN0b3J5" +
                  "UmVxdWVzdBoSLkJhc2UuR2VuZXJhbFJlcGx5IgASRwoPQmxvY2tUcmFkZU9y" +
                  "ZGVyEh4uTm9ybWFsLkJsb2NrVHJhZGVPcmRlclJlcXVlc3QaEi5CYXNlLkdl" +
                  "bmVyYWxSZXBseSIAEj4KGVF1ZXJ5QmxvY2tUcmFkZUluZGljYXRpb24SCy5C" +
                  "YXNlLkVtcHR5GhIuQmFzZS5HZW5lcmFsUmVwbHkiABJOCh1RdWVyeUJsb2Nr" +
                  "VHJhZGVBZnRlckhvdXJQcmljZRIXLkJhc2UuVHJhZGVPcmRlclJlcXVlc3Qa" +
                  "Ei5CYXNlLkdlbmVyYWxSZXBseSIAEkUKDkZ1bmRUcmFkZU9yZGVyEh0uTm9y" +
                  "bWFsLkZ1bmRUcmFkZU9yZGVyUmVxdWVzdBoSLkJhc2UuR2VuZXJhbFJlcGx5" +
                  "IgASQQoMRnVuZFRyYW5zZmVyEhsuTm9ybWFsLkZ1bmRUcmFuc2ZlclJlcXVl" +
                  "c3QaEi5CYXNlLkdlbmVyYWxSZXBseSIAEkAKDkZ1bmRUcmFkZUNhY2VsEhgu" +
                  "QmFzZS5DYW5jZWxPcmRlclJlcXVlc3QaEi5CYXNlLkdlbmVyYWxSZXBseSIA" +
                  "EjcKCElQT1RyYWRlEhUuQmFzZS5JUE9UcmFkZVJlcXVlc3QaEi5CYXNlLkdl" +
                  "bmVyYWxSZXBseSIAEjcKCFF1ZXJ5SVBPEhUuQmFzZS5RdWVyeUlQT1JlcXVl" +
                  "c3QaEi5CYXNlLkdlbmVyYWxSZXBseSIAEkkKD1F1ZXJ5SVBPV2lubmVycxIg" +
                  "LkJhc2UuUXVlcnlHZW5lcmFsSGlzdG9yeVJlcXVlc3QaEi5CYXNlLkdlbmVy" +
                  "YWxSZXBseSIAEkcKDVF1ZXJ5SVBPUXVvdGESIC5CYXNlLlF1ZXJ5R2VuZXJh" +
                  "bEhpc3RvcnlSZXF1ZXN0GhIuQmFzZS5HZW5lcmFsUmVwbHkiABJPChNCb25k" +
                  "UmVwdXJjaGFzZU9yZGVyEiIuTm9ybWFsLkJvbmRSZXB1cmNoYXNlT3JkZXJS" +
                  "ZXF1ZXN0GhIuQmFzZS5HZW5lcmFsUmVwbHkiABJ1CiZRdWVyeUJvbmRzUmVw" +
                  "dXJjaGFzZVN0YW5kYXJkU2VjdHVyaXRlcxI1Lk5vcm1hbC5RdWVyeUJvbmRz" +
                  "UmVwdXJjaGFzZVN0YW5kYXJkU2VjdHVyaXRlc1JlcXVlc3QaEi5CYXNlLkdl" +
                  "bmVyYWxSZXBseSIAEkQKEVF1ZXJ5Qm9uZEhvbGRpbmdzEhkuQmFzZS5RdWVy" +
                  "eUdlbmVyYWxSZXF1ZXN0GhIuQmFzZS5HZW5lcmFsUmVwbHkiABJBCg1GdW5k" +
                  "c1RyYW5zZmVyEhouQmFzZS5GdW5kc1RyYW5zZmVyUmVxdWVzdBoSLkJhc2Uu" +
                  "R2VuZXJhbFJlcGx5IgASPQoKUXVlcnlNb25leRIZLk5vcm1hbC5RdWVyeU1v" +
                  "bmV5UmVxdWVzdBoSLkJhc2UuR2VuZXJhbFJlcGx5IgASLwoKUXVlcnlCYW5r" +
                  "cxILLkJhc2UuRW1wdHkaEi5CYXNlLkdlbmVyYWxSZXBseSIAEkMKDlF1ZXJ5" +
                  "QmFua01vbmV5EhsuQmFzZS5RdWVyeUJhbmtNb25leVJlcXVlc3QaEi5CYXNl" +
                  "LkdlbmVyYWxSZXBseSIAEkkKD1F1ZXJ5QmFua0RldGFpbBIgLkJhc2UuUXVl" +
                  "cnlHZW5lcmFsSGlzdG9yeVJlcXVlc3QaEi5CYXNlLkdlbmVyYWxSZXBseSIA" +
                  "EjoKFVF1ZXJ5RmluYW5jaWFsRGV0YWlscxILLkJhc2UuRW1wdHkaEi5CYXNl" +
                  "LkdlbmVyYWxSZXBseSIAElYKHFF1ZXJ5SGlzdG9yeUZpbmFuY2lhbERldGFp" +
                  "bHMSIC5CYXNlLlF1ZXJ5R2VuZXJhbEhpc3RvcnlSZXF1ZXN0GhIuQmFzZS5H" +
                  "ZW5lcmFsUmVwbHkiABJZChhDb252ZXJ0aWJsZVB1dHRhYmxlVHJhZGUSJy5O" +
                  "b3JtYWwuQ29udmVydGlibGVQdXR0YWJsZVRyYWRlUmVxdWVzdBoSLkJhc2Uu" +
                  "R2VuZXJhbFJlcGx5IgASSQoQVGVuZGVyT2ZmZXJPcmRlchIfLk5vcm1hbC5U" +
                  "ZW5kZXJPZmZlck9yZGVyUmVxdWVzdBoSLkJhc2UuR2VuZXJhbFJlcGx5IgAS" +
                  "QwoOQ2hhbmdlUGFzc3dvcmQSGy5CYXNlLkNoYW5nZVBhc3N3b3JkUmVxdWVz" +
                  "dBoSLkJhc2UuR2VuZXJhbFJlcGx5IgASSQoRUGFzc1Rocm91Z2hFeHRlbmQS" +
                  "Hi5CYXNlLlBhc3NUaHJvdWdoRXh0ZW5kUmVxdWVzdBoSLkJhc2UuR2VuZXJh" +
                  "bFJlcGx5IgASTgoUUXVlcnlSZXN0cmljdGVkU3RvY2sSIC5CYXNlLlF1ZXJ5" +
                  "R2VuZXJhbEhpc3RvcnlSZXF1ZXN0GhIuQmFzZS5HZW5lcmFsUmVwbHkiABJF" +
                  "ChJRdWVyeVRlbmRlck9mZmVyb3ISGS5CYXNlLlF1ZXJ5R2VuZXJhbFJlcXVl" +
                  "c3QaEi5CYXNlLkdlbmVyYWxSZXBseSIAEksKEVF1ZXJ5T25saW5lVm90aW5n" +
                  "EiAuTm9ybWFsLlF1ZXJ5T25saW5lVm90aW5nUmVxdWVzdBoSLkJhc2UuR2Vu" +
                  "ZXJhbFJlcGx5IgASVQoWUXVlcnlWb3RpbmdSZXNvbHV0aW9ucxIlLk5vcm1h" +
                  "bC5RdWVyeVZvdGluZ1Jlc29sdXRpb25zUmVxdWVzdBoSLkJhc2UuR2VuZXJh" +
                  "bFJlcGx5IgASQQoMT25saW5lVm90aW5nEhsuTm9ybWFsLk9ubGluZVZvdGlu" +
                  "Z1JlcXVlc3QaEi5CYXNlLkdlbmVyYWxSZXBseSIAYgZwcm90bzM="),
          new pbr::FileDescriptor[] { global::Base.BaseReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Normal.FundType), typeof(global::Normal.FundOrderType), typeof(global::Normal.StockType), typeof(global::Normal.BondRepurchaseDirection), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Normal.QueryVotingResolutionsRequest), global::Normal.QueryVotingResolutionsRequest.Parser, new[]{ "Stock", "Market" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Normal.OnlineVotingRequest), global::Normal.OnlineVotingRequest.Parser, new[]{ "Stock", "Market", "ResolutionCode", "ResolutionType", "VotingContent", "Relation" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Normal.QueryOnlineVotingRequest), global::Normal.QueryOnlineVotingRequest.Parser, new[]{ "MesstingType" }, null, new[]{ typeof(global::Normal.QueryOnlineVotingRequest.Types.MesstingType) }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Normal.QueryBlockTradeAfterHourPriceResponse), global::Normal.QueryBlockTradeAfterHourPriceResponse.Parser, new[]{ "ClosePrice", "VolumeWeightedAveragePrice" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Normal.FundTradeOrderRequest), global::Normal.FundTradeOrderRequest.Parser, new[]{ "Base", "FundType", "OrderType" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Normal.FundTransferRequest), global::Normal.FundTransferRequest.Parser, new[]{ "Base", "ConvertTo" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Normal.BlockTradeOrderRequest), global::Normal.BlockTradeOrderRequest.Parser, new[]{ "Base", "OperationType", "StockType", "ContactName", "ContactNumber", "SeatNumber", "AgreementNumber", "Synchronization" }, new[]{ "SeatNumber", "AgreementNumber" }, new[]{ typeof(global::Normal.BlockTradeOrderRequest.Types.OperationType) }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Normal.BondRepurchaseOrderRequest), global::Normal.BondRepurchaseOrderRequest.Parser, new[]{ "Base", "Direction", "HoldingPeriod", "RepurchasePrice" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Normal.QueryBondsRepurchaseStandardSecturitesRequest), global::Normal.QueryBondsRepurchaseStandardSecturitesRequest.Parser, new[]{ "Direction" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Normal.TenderOfferOrderRequest), global::Normal.TenderOfferOrderRequest.Parser, new[]{ "Base", "OfferorCode" }, null, new[]{ typeof(global::Normal.TenderOfferOrderRequest.Types.OfferType) }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Normal.BatchOrderRequest), global::Normal.BatchOrderRequest.Parser, new[]{ "Base", "SplitStrategy", "LimitUp", "LimitDown", "Step" }, null, new[]{ typeof(global::Normal.BatchOrderRequest.Types.SplitStrategy) }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Normal.ConvertiblePuttableTradeRequest), global::Normal.ConvertiblePuttableTradeRequest.Parser, new[]{ "Account", "Stock", "Name", "Market", "Amount", "Price", "OperationType" }, null, new[]{ typeof(global::Normal.ConvertiblePuttableTradeRequest.Types.OperationType) }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Normal.QueryMoneyRequest), global::Normal.QueryMoneyRequest.Parser, new[]{ "Currency", "Market", "Account" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Normal.NormalQueryMoneyReply), global::Normal.NormalQueryMoneyReply.Parser, new[]{ "Balance", "Retrievable", "Frozen", "Capitalization", "Usable", "Total", "Actual" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
