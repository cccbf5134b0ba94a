/*
 * Wraps a raw HDP binary pack together with its routing metadata (channel, sequence id, flags,
 * data type, trace id) and decodes it on demand into a versioned DataResponse selected by
 * DataType. Most overridden members delegate to that decoded response, so their first use triggers
 * decoding. The raw-body accessors instead copy bytes straight out of the pack without decoding.
 * The two static factories build an instance from push events or request responses. The decoded
 * response is cached until Reset, so changing Pack or DataType after the first access does not
 * change InternalResponse until Reset is called.
 */
using Weldalio.Core.Protocols;
using Weldalio.Core;
using Weldalio.Core.Protocols.Slot;
using TalreVel;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;

namespace Weldalio.Core.Protocols.Base
{
    /// <summary>
    /// 词条对外封包协议
    /// </summary>
    public class DataResponseHdp : DataResponseSlot
    {
        /// <summary>
        /// Sentinel -1 means the instance id has not been read from the decoded response yet.
        /// </summary>
        private int mInstanceID = -1;
        public DataResponseHdp(bool isPushPack = false)
        {
            this.pushPack = isPushPack;
        }

        /// <summary>
        /// A call with no arguments binds to this parameterless overload rather than the
        /// optional-parameter one, so pushPack stays false.
        /// </summary>
        public DataResponseHdp()
        {
        }

        /// <summary>
        /// A null Pack short-circuits to true without decoding; otherwise reading this property
        /// forces InternalResponse to decode the pack.
        /// </summary>
        public override bool IsBad
        {
            get
            {
                if (this.Pack == null
                    || this.InternalResponse.IsBad)
                {
                    return true;
                }
                return false;
            }
        }

        #region 多态属性
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int nChannelIndex;
        public int ChannelIndex { get => this.nChannelIndex; set => this.nChannelIndex = value; }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ushort nSeqId;
        public ushort SeqId { get => this.nSeqId; set => this.nSeqId = value; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ushort tempFuncFlags;
        public ushort FuncFlags { get => this.tempFuncFlags; set => this.tempFuncFlags = value; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private UnifiedGwDataType nDataType;
        /// <summary>
        /// 实际返回的数据类型，与请求的数据类型可能是相同的，也可能是不同的
        /// </summary>
        public UnifiedGwDataType DataType { get => this.nDataType; set => this.nDataType = value; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string tempTraceId;
        public string TraceId { get => this.tempTraceId; set => this.tempTraceId = value; }

        /// <summary>
        /// The first get while the field is -1 copies the id from the decoded response and keeps
        /// it; an explicit set overrides that, and setting -1 makes the next get read it again.
        /// </summary>
        public override int InstanceID
        {
            get
            {
                if (this.mInstanceID == -1)
                {
                    this.mInstanceID = this.InternalResponse.InstanceID;
                }
                return mInstanceID;
            }
            set { this.mInstanceID = value; }   
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IGarvitiaBinaryPack nPack;
        public IGarvitiaBinaryPack Pack { get => this.nPack; set => this.nPack = value; }

        private DataResponse nInternalResponse;
        /// <summary>
        /// 内嵌包
        /// </summary>
        public DataResponse InternalResponse
        {
            // Decodes from whatever Pack holds at the moment of first access; for example,
            // DataType TEXT2 builds a DataResponseV1 once, and later reads return that same
            // object.
            get
            {
                if (nInternalResponse == null)
                {
                    // Only TEXT2 uses the V1 decoder and only SNAPFLUX2 uses V3. GARVITIA, PROTOBUF2
                    // and any other type fall back to V2.
                    switch (DataType)
                    {
                        case UnifiedGwDataType.GARVITIA:
                            nInternalResponse = GetAsDataResponseV2();
                            break;
                        case UnifiedGwDataType.PROTOBUF2:
                            nInternalResponse = GetAsDataResponseV2();
                            break;
                        case UnifiedGwDataType.TEXT2:
                            nInternalResponse = GetAsDataResponseV1();
                            break;
                        case UnifiedGwDataType.SNAPFLUX2:
                            nInternalResponse = GetAsDataResponseV3();
                            break;
                        default:
                            nInternalResponse = GetAsDataResponseV2();
                            break;
                    }
                }
                return nInternalResponse;
            }
        }

        /// <summary>
        /// Delegates to the decoded response, so reading the key decodes the pack if that has not
        /// happened yet.
        /// </summary>
        public override DataPushKey PushKey => InternalResponse.PushKey;

        private bool pushPack;
        public override bool IsPushResponse => this.pushPack;
        #endregion


        public override DataTable AsMergedSingleDataTable()
        {
            return this.InternalResponse.AsMergedSingleDataTable();
        }

        /// <summary>
        /// Builds and fills a new object on every call without touching the InternalResponse cache,
        /// so calling these directly can decode the same pack more than once.
        /// </summary>
        public DataResponseV3 GetAsDataResponseV3()
        {
            DataResponseV3 ret = new DataResponseV3();
            ret.FromBinaryPack(this.Pack);
            return ret;
        }

        public DataResponseV2 GetAsDataResponseV2()
        {
            DataResponseV2 ret = new DataResponseV2();
            ret.FromBinaryPack(this.Pack);
            return ret;
        }

        public DataResponseV1 GetAsDataResponseV1()
        {
            DataResponseV1 ret = new DataResponseV1();
            ret.FromBinaryPack(this.Pack);
            return ret;
        }

        /// <summary>
        /// 返回包内 Body 数据（去除 Header 数据）
        /// </summary>
        /// <returns></returns>
        public byte[] GetBodyData()
        {
            // Returns null both when there is no pack and when the body is empty, so callers
            // cannot tell these cases apart.
            if (this.Pack == null || this.Pack.BodyLength <= 0)
                return  null;

            byte[] bodyBytes = new byte[this.Pack.BodyLength];
            // Copies only the body slice of the full buffer; for example, BodyStartIndex 16 and
            // BodyLength 100 copy bytes 16 through 115 into a new array.
            System.Array.Copy(this.Pack.FullBytes, this.Pack.BodyStartIndex, bodyBytes, 0, this.Pack.BodyLength);
            return bodyBytes;
        }

        /// <summary>
        /// 返回 JSON 数据（仅当数据类型为 UnifiedGwDataType.JSON_GARVITIA 时可用）
        /// </summary>
        /// <returns></returns>
        public string GetJsonString()
        {
            // Returns null for any other data type, even when the pack has a body.
            if (DataType != UnifiedGwDataType.JSON_GARVITIA)
                return null;

            var data = GetBodyData();
            return data == null ? null : Encoding.UTF8.GetString(data);
        }

        public string GetTextString()
        {
            if (DataType != UnifiedGwDataType.TEXT)
                return null;

            var data = GetBodyData();
            return data == null ? null : Encoding.UTF8.GetString(data);
            
        }

        public byte[] GetProtobufData()
        {
            // Returns the raw body bytes undecoded; parsing the protobuf message is left to the
            // caller.
            if (DataType != UnifiedGwDataType.PROTOBUF)
                return null;
            return GetBodyData();
        }

        public override string AsString()
        {
            // TEXT and JSON_GARVITIA return the raw body as UTF-8. GARVITIA goes through the decoded
            // response. Every other type gives an empty string, not null.
            if (this.DataType == UnifiedGwDataType.TEXT)
            {
                return GetTextString();
            }
            else if (this.DataType == UnifiedGwDataType.GARVITIA)
            {
                return this.InternalResponse.AsString();
            }
            else if (this.DataType == UnifiedGwDataType.JSON_GARVITIA)
            {
                return GetJsonString();
            }
            return string.Empty;
        }


        /// <summary>
        /// Copies all five metadata fields from the event.
        /// </summary>
        public static DataResponseHdp FromPushEventArgs(HdpPushEventArgs e, bool isPushPack = true)
        {
            DataResponseHdp ret = new DataResponseHdp(isPushPack)
            {
                ChannelIndex = e.ChannelIndex,
                SeqId = e.SeqId,
                FuncFlags = e.FuncFlags,
                DataType = e.DataType,
                TraceId = e.TraceId
            };

            // A pack is attached only when raw data is present; otherwise Pack stays null, so
            // IsBad reports true.
            if (e.RawData != null && e.RawData.Length > 0)
            {
                BinaryPack pack = new BinaryPack();
                pack.FillBody(e.RawData);
                ret.Pack = pack;
            }
            

            return ret;
        }


        /// <summary>
        /// Only SeqId, DataType and TraceId are copied here; ChannelIndex and FuncFlags keep their
        /// default of 0.
        /// </summary>
        public static DataResponseHdp FromHdpResponse(HdpResponse response, bool isPushPack = false)
        {
            DataResponseHdp ret = new DataResponseHdp(isPushPack)
            {
                SeqId = response.SeqId,
                DataType = response.DataType,
                TraceId = response.TraceId
            };

            if (response.RawData != null && response.RawData.Length > 0)
            {
                BinaryPack pack = new BinaryPack();
                pack.FillBody(response.RawData);
                ret.Pack = pack;
            }

            return ret;
        }


        /// <summary>
        /// Re-exports from the decoded response rather than returning Pack itself.
        /// </summary>
        public override IBinaryPack ExportBinaryPack()
        {
            return this.InternalResponse.ExportBinaryPack();
        }

        /// <summary>
        /// 从包载入数据（替换这个包）
        /// </summary>
        public override void FromBinaryPack(IBinaryPack binary_pack)
        {
            // The pack must implement IGarvitiaBinaryPack, or the cast throws InvalidCastException.
            this.Pack = (IGarvitiaBinaryPack)binary_pack;
        }

        /// <summary>
        /// Only the cached decoded response is reset and dropped, so the next access decodes again
        /// from Pack; Pack, the metadata and the cached instance id are left unchanged.
        /// </summary>
        public override void Reset()
        {
            if (this.nInternalResponse != null)
            {
                this.nInternalResponse.Reset();
                this.nInternalResponse = null;
            }
        }

        /// <summary>
        /// Delegates to the decoded response, which forces decoding.
        /// </summary>
        public override string ToXml()
        {
            return this.InternalResponse.ToXml();
        }

        /// <summary>
        /// Reports changed quote fields per security, as computed by the decoded response.
        /// </summary>
        public override Dictionary<Security, List<QuoteField>> AsPushChanged()
        {
            return this.InternalResponse.AsPushChanged();
        }
    }
}
