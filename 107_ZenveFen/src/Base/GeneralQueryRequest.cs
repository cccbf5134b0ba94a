/*
 * Holds the paging and sorting options of a general query as a protobuf message: a start index, a
 * count, a sort key, two optional Datetime bounds and a repeated integer list. Data comes in
 * through the static Parser or MergeFrom(CodedInputStream), which loops over wire tags in
 * InternalMergeFrom, and goes out through WriteTo, which hands off to InternalWriteTo.
 * CalculateSize has to count exactly the bytes InternalWriteTo emits. A scalar equal to zero or a
 * null submessage counts as unset, so it is skipped when writing, sizing, hashing and merging.
 * Unrecognised tags are kept in _unknownFields and written back out.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Base {

  /// <summary>
  /// 通用的查询
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public sealed class GeneralQueryRequest : pb::IMessage<GeneralQueryRequest>, pb::IBufferMessage {
    /// <summary>
    /// The parser's factory gives each parse a fresh empty instance, which is then filled by
    /// InternalMergeFrom.
    /// </summary>
    private static readonly pb::MessageParser<GeneralQueryRequest> _parser = new pb::MessageParser<GeneralQueryRequest>(() => new GeneralQueryRequest());
    /// <summary>
    /// Stays null until an unknown tag is read or merged in, which is why every use of it below
    /// checks for null first.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<GeneralQueryRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Looks up this message's descriptor by its position in the reflection class's message list,
      // so that position must match this type.
      get { return global::Base.BaseReflection.Descriptor.MessageTypes[44]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public GeneralQueryRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public GeneralQueryRequest(GeneralQueryRequest other) : this() {
      // Scalars are copied by value, while both Datetime submessages and the list are cloned, so
      // editing the copy leaves the source untouched.
      startIndex_ = other.startIndex_;
      queryNum_ = other.queryNum_;
      sortBy_ = other.sortBy_;
      beginTime_ = other.beginTime_ != null ? other.beginTime_.Clone() : null;
      endTime_ = other.endTime_ != null ? other.endTime_.Clone() : null;
      calculateTotal_ = other.calculateTotal_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public GeneralQueryRequest Clone() {
      return new GeneralQueryRequest(this);
    }

    /// <summary>Field number for the "start_index" field.</summary>
    public const int StartIndexFieldNumber = 1;
    /// <summary>
    /// A proto3 int32, where zero means unset and is never put on the wire.
    /// </summary>
    private int startIndex_;
    /// <summary>
    /// 开始索引
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int StartIndex {
      get { return startIndex_; }
      set {
        startIndex_ = value;
      }
    }

    /// <summary>Field number for the "query_num" field.</summary>
    public const int QueryNumFieldNumber = 2;
    private int queryNum_;
    /// <summary>
    /// 需要查询数量
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int QueryNum {
      get { return queryNum_; }
      set {
        queryNum_ = value;
      }
    }

    /// <summary>Field number for the "sort_by" field.</summary>
    public const int SortByFieldNumber = 3;
    private int sortBy_;
    /// <summary>
    /// 基于索引根据某个字段排序，排序只支持拥有索引的字段
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int SortBy {
      get { return sortBy_; }
      set {
        sortBy_ = value;
      }
    }

    /// <summary>Field number for the "begin_time" field.</summary>
    public const int BeginTimeFieldNumber = 4;
    /// <summary>
    /// Null means the field is absent, and unlike the scalars it is then left out of the output
    /// entirely.
    /// </summary>
    private global::Base.Datetime beginTime_;
    /// <summary>
    /// 遗留字段, 已废弃, 时间范围请使用filters参数
    /// 例如: "*-80d,*",代表查询当前时间减去80天到当前时间的数据
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Base.Datetime BeginTime {
      get { return beginTime_; }
      set {
        beginTime_ = value;
      }
    }

    /// <summary>Field number for the "end_time" field.</summary>
    public const int EndTimeFieldNumber = 5;
    private global::Base.Datetime endTime_;
    /// <summary>
    /// 遗留字段, 已废弃, 时间范围请使用filters参数
    /// 例如: "*-80d,*",代表查询当前时间减去80天到当前时间的数据
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Base.Datetime EndTime {
      get { return endTime_; }
      set {
        endTime_ = value;
      }
    }

    /// <summary>Field number for the "calculate_total" field.</summary>
    public const int CalculateTotalFieldNumber = 6;
    /// <summary>
    /// Tag 50 is field 6 with wire type 2 (length-delimited), so the list is written in packed
    /// form.
    /// </summary>
    private static readonly pb::FieldCodec<int> _repeated_calculateTotal_codec
        = pb::FieldCodec.ForInt32(50);
    /// <summary>
    /// Readonly and exposed only through a getter, so callers change its contents but can never
    /// replace the list itself.
    /// </summary>
    private readonly pbc::RepeatedField<int> calculateTotal_ = new pbc::RepeatedField<int>();
    /// <summary>
    /// 是否计算总数。值定义为{0,1,2}
    /// 0: 忽略。防止未设置该属性。不做处理。
    /// 1: 查询时计算
    /// 2: 查询时不计算
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<int> CalculateTotal {
      get { return calculateTotal_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as GeneralQueryRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(GeneralQueryRequest other) {
      // Comparison goes field by field and stops at the first difference, with the unknown fields
      // counted as part of equality.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (StartIndex != other.StartIndex) return false;
      if (QueryNum != other.QueryNum) return false;
      if (SortBy != other.SortBy) return false;
      // object.Equals treats two nulls as equal and one null as different, so an absent time
      // matches only another absent time.
      if (!object.Equals(BeginTime, other.BeginTime)) return false;
      if (!object.Equals(EndTime, other.EndTime)) return false;
      // Lists are equal only with the same elements in the same order.
      if(!calculateTotal_.Equals(other.calculateTotal_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      // Folds the set fields together with XOR, starting from 1. Equal values can cancel each
      // other out: StartIndex 5 and QueryNum 5 give 1^5^5 = 1, the same hash as an empty request.
      int hash = 1;
      if (StartIndex != 0) hash ^= StartIndex.GetHashCode();
      if (QueryNum != 0) hash ^= QueryNum.GetHashCode();
      if (SortBy != 0) hash ^= SortBy.GetHashCode();
      if (beginTime_ != null) hash ^= BeginTime.GetHashCode();
      if (endTime_ != null) hash ^= EndTime.GetHashCode();
      // The list's hash is always mixed in, even when the list is empty.
      hash ^= calculateTotal_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage routes back into InternalWriteTo below.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (StartIndex != 0) {
        // Tag 8 is field 1 with wire type 0 (varint), and 16 and 24 follow the same rule for
        // fields 2 and 3.
        output.WriteRawTag(8);
        output.WriteInt32(StartIndex);
      }
      if (QueryNum != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(QueryNum);
      }
      if (SortBy != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(SortBy);
      }
      if (beginTime_ != null) {
        // Tag 34 is field 4 with wire type 2, and WriteMessage writes a length prefix before the
        // submessage body.
        output.WriteRawTag(34);
        output.WriteMessage(BeginTime);
      }
      if (endTime_ != null) {
        output.WriteRawTag(42);
        output.WriteMessage(EndTime);
      }
      // An empty list adds nothing, while a non-empty one is written as a single packed block
      // under tag 50.
      calculateTotal_.WriteTo(ref output, _repeated_calculateTotal_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      // Each leading 1 is the one-byte tag of fields 1 to 5. For example, StartIndex 300 is a
      // two-byte varint, so that field costs 3 bytes, while a negative int32 takes a 10-byte
      // varint.
      int size = 0;
      if (StartIndex != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(StartIndex);
      }
      if (QueryNum != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(QueryNum);
      }
      if (SortBy != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(SortBy);
      }
      if (beginTime_ != null) {
        // ComputeMessageSize already includes the submessage's length prefix.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(BeginTime);
      }
      if (endTime_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(EndTime);
      }
      size += calculateTotal_.CalculateSize(_repeated_calculateTotal_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(GeneralQueryRequest other) {
      // Merging null leaves this message unchanged.
      if (other == null) {
        return;
      }
      // Only nonzero values overwrite, so a zero in the other message can never clear a value
      // here: QueryNum 20 merged with QueryNum 0 stays 20.
      if (other.StartIndex != 0) {
        StartIndex = other.StartIndex;
      }
      if (other.QueryNum != 0) {
        QueryNum = other.QueryNum;
      }
      if (other.SortBy != 0) {
        SortBy = other.SortBy;
      }
      // The submessage is created if it is missing and then merged field by field, not replaced,
      // so fields it already has survive unless the other message sets them.
      if (other.beginTime_ != null) {
        if (beginTime_ == null) {
          BeginTime = new global::Base.Datetime();
        }
        BeginTime.MergeFrom(other.BeginTime);
      }
      if (other.endTime_ != null) {
        if (endTime_ == null) {
          EndTime = new global::Base.Datetime();
        }
        EndTime.MergeFrom(other.EndTime);
      }
      // Appends instead of replacing: [1] merged with [2] becomes [1, 2].
      calculateTotal_.Add(other.calculateTotal_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Tags this message doesn't know are stored rather than dropped, so they come back out
            // on the next write.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            StartIndex = input.ReadInt32();
            break;
          }
          case 16: {
            QueryNum = input.ReadInt32();
            break;
          }
          case 24: {
            SortBy = input.ReadInt32();
            break;
          }
          case 34: {
            // When the field appears more than once, later occurrences merge into the existing
            // submessage instead of starting fresh.
            if (beginTime_ == null) {
              BeginTime = new global::Base.Datetime();
            }
            input.ReadMessage(BeginTime);
            break;
          }
          case 42: {
            if (endTime_ == null) {
              EndTime = new global::Base.Datetime();
            }
            input.ReadMessage(EndTime);
            break;
          }
          // Both encodings of field 6 are accepted: 50 is the packed length-delimited block and 48
          // is a single varint element. AddEntriesFrom reads either form and appends the values.
          case 50:
          case 48: {
            calculateTotal_.AddEntriesFrom(ref input, _repeated_calculateTotal_codec);
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
