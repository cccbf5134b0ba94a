/*
 * Builds and reads the gateway's binary frames. Each frame is a 13-byte little-endian fixed header
 * (version, header length, total length, flags, sequence id, data type), then a protobuf-encoded
 * extension header, then the payload. The build methods encode the extension first, because its
 * size feeds the header and total lengths, and then write the fields in order. On receive,
 * TryParse checks that a stream buffer holds a whole frame and hands it to Parse. Parse reads the
 * header, decodes the extension with a layout chosen by the request type bits, and copies the
 * payload. ProtobufWriter and ProtobufReader cover only the varint and length-delimited encodings
 * these extensions use.
 */
using System;
using System.Text;

namespace TalreVel.Protocol
{
    /// GatewayPacket 反序列化器
    /// 完全基于 Rust gateway/src/packet.rs
    /// 统一协议格式：13字节固定头 + Protobuf扩展头 + Payload
    public static class GatewayPacket
    {
        public const ushort ProtocolVersion = 1;
        /// <summary>
        /// 2+2+4+2+2+1 bytes: version, header length, total length, flags, sequence id and data
        /// type.
        /// </summary>
        public const int FixedHeaderSize = 13;
        public const int MaxExtHeaderSize = 1024;
        /// <summary>
        /// Together with MaxExtHeaderSize, this limits a frame TryParse will accept to 13 + 1024 +
        /// 10485760 bytes.
        /// </summary>
        public const int MaxPayloadSize = 10 * 1024 * 1024; // 10MB

        /// func_flags 标志位枚举 [v2.7新增 HasMore]
        [Flags]
        public enum FuncFlags : ushort
        {
            None = 0,
            Compress = 0x0001,
            Encrypt = 0x0002,
            /// <summary>
            /// The packet type lives in bits 2 and 3. Because TypeReq is 0, flags with neither bit
            /// set count as a request, such as a bare Heartbeat 0x0020.
            /// </summary>
            TypeMask = 0x000C,
            TypeReq = 0x0000,
            TypeRsp = 0x0004,
            TypePush = 0x0008,
            HasMore = 0x0010,      // [v2.7新增] 还有后续响应
            Heartbeat = 0x0020,
        }

        /// 获取数据包类型
        public static FuncFlags GetPacketType(FuncFlags flags) => flags & FuncFlags.TypeMask;

        /// 是否为请求包
        public static bool IsRequest(FuncFlags flags) => GetPacketType(flags) == FuncFlags.TypeReq;

        /// 是否为响应包
        public static bool IsResponse(FuncFlags flags) => GetPacketType(flags) == FuncFlags.TypeRsp;

        /// 是否为推送包
        public static bool IsPush(FuncFlags flags) => GetPacketType(flags) == FuncFlags.TypePush;

        /// 是否为心跳包
        public static bool IsHeartbeat(FuncFlags flags) => (flags & FuncFlags.Heartbeat) != 0;

        /// 是否压缩
        public static bool IsCompressed(FuncFlags flags) => (flags & FuncFlags.Compress) != 0;

        /// 是否加密
        public static bool IsEncrypted(FuncFlags flags) => (flags & FuncFlags.Encrypt) != 0;

        /// 获取数据包类型（从ushort）
        public static FuncFlags GetPacketType(ushort rawFlags) => (FuncFlags)((ushort)rawFlags & 0x000C);

        /// 是否为心跳包（从ushort）
        public static bool IsHeartbeat(ushort rawFlags) => (rawFlags & 0x0020) != 0;

        /// 是否为推送包（从ushort）
        public static bool IsPush(ushort rawFlags) => (rawFlags & 0x000C) == 0x0008;

        /// 是否为请求包（从ushort）
        public static bool IsRequest(ushort rawFlags) => (rawFlags & 0x000C) == 0x0000;

        /// 是否为响应包（从ushort）
        public static bool IsResponse(ushort rawFlags) => (rawFlags & 0x000C) == 0x0004;

        #region 构建 Packet (v2.2 超时重试 + v2.6.1 traceId双向 + v2.7 压缩加密)

        /// 构建请求包
        /// [v2.2] 添加traceId参数
        /// [v2.6.1] RspExtension也携带traceId（双向一致性）
        /// [v2.7新增] 支持compressType和encodeType参数
        public static byte[] BuildRequest(
            ushort seqId,
            UnifiedGwDataType dataType,
            string routeStr,
            string? traceId,
            FuncFlags flags,
            byte[]? payload,
            string compressType = "none",
            string encodeType = "none")
        {
            // The extension is built first because its length decides headerLen and totalLen,
            // which must be known before the buffer is allocated.
            byte[] rawExt = BuildReqExtension(routeStr, traceId, compressType, encodeType);

            // For example, route "a" and a 32-character trace id give a 3-byte and a 34-byte
            // field, a 37-byte extension and headerLen 50; with a 100-byte payload, totalLen is
            // 150.
            ushort headerLen = (ushort)(FixedHeaderSize + rawExt.Length);
            uint totalLen = (uint)(headerLen + (payload?.Length ?? 0));

            byte[] buf = new byte[totalLen];
            int offset = 0;

            // ProtoVer
            WriteLE(buf, offset, (ushort)ProtocolVersion);
            offset += 2;
            // HeaderLen
            WriteLE(buf, offset, headerLen);
            offset += 2;
            // TotalLen
            WriteLE(buf, offset, totalLen);
            offset += 4;
            // FuncFlags
            WriteLE(buf, offset, (ushort)((ushort)flags | (ushort)FuncFlags.TypeReq));
            offset += 2;
            // SeqId
            WriteLE(buf, offset, seqId);
            offset += 2;
            // DataType
            buf[offset++] = (byte)dataType;
            // RawExtension
            if (rawExt.Length > 0)
            {
                // Written straight after the 13-byte header, so the extension always starts at
                // offset 13.
                Buffer.BlockCopy(rawExt, 0, buf, offset, rawExt.Length);
                offset += rawExt.Length;
            }
            // RawPayload
            if (payload != null && payload.Length > 0)
            {
                // A null or empty payload writes nothing, leaving totalLen equal to headerLen.
                Buffer.BlockCopy(payload, 0, buf, offset, payload.Length);
            }

            return buf;
        }

        /// 构建心跳请求包 [v2.6.1] 包含traceId
        public static byte[] BuildHeartbeat(ushort seqId, string traceId)
        {
            // Only the heartbeat bit is set, so the frame is typed as a request; the empty route
            // is left out of the extension because empty strings are not written.
            FuncFlags flags = FuncFlags.Heartbeat;
            // A null traceId is replaced by a fixed default so the trace field is still present.
            return BuildRequest(seqId, UnifiedGwDataType.Unknown, string.Empty, traceId ?? "00000000000000000000000000000000", flags, null);
        }

        /// 构建心跳响应包 [v2.6.1] 包含traceId
        public static byte[] BuildHeartbeatResponse(ushort seqId, string traceId)
        {
            // Built by hand rather than through BuildRequest because a response needs the response
            // extension layout, where trace id is field 1.
            FuncFlags flags = FuncFlags.TypeRsp | FuncFlags.Heartbeat;
            byte[] rspExt = BuildRspExtension(traceId ?? "00000000000000000000000000000000", "none", "none");

            ushort headerLen = (ushort)(FixedHeaderSize + rspExt.Length);
            // No payload, so the total length is just the header.
            uint totalLen = headerLen;

            byte[] buf = new byte[totalLen];
            int offset = 0;

            WriteLE(buf, offset, (ushort)ProtocolVersion); offset += 2;
            WriteLE(buf, offset, headerLen); offset += 2;
            WriteLE(buf, offset, totalLen); offset += 4;
            WriteLE(buf, offset, (ushort)flags); offset += 2;
            WriteLE(buf, offset, seqId); offset += 2;
            buf[offset++] = (byte)UnifiedGwDataType.Unknown;
            if (rspExt.Length > 0)
            {
                Buffer.BlockCopy(rspExt, 0, buf, offset, rspExt.Length);
            }

            return buf;
        }

        #endregion

        #region 解析 Packet (完全按照 Rust deserialize)

        /// 反序列化数据包
        public static ParsedPacket Parse(byte[] rawData, int offset = 0, int length = -1)
        {
            // A negative length means everything from offset to the end of rawData.
            if (length < 0)
                length = rawData.Length - offset;

            // Short input throws ArgumentException, while later length problems throw
            // InvalidDataException.
            if (length < FixedHeaderSize)
                throw new ArgumentException($"数据长度不足: 需要至少{FixedHeaderSize}字节, 实际{length}字节");

            var packet = new ParsedPacket();

            // 1. 解包 13字节固定头
            packet.Version = ReadU16LE(rawData, offset);
            // Fields are read at offsets 0, 2, 4, 8, 10 and 12, matching the write order in the
            // build methods.
            packet.HeaderLen = ReadU16LE(rawData, offset + 2);
            packet.TotalLen = ReadU32LE(rawData, offset + 4);
            packet.FuncFlags = (FuncFlags)ReadU16LE(rawData, offset + 8);
            packet.SeqId = ReadU16LE(rawData, offset + 10);
            packet.DataType = (UnifiedGwDataType)rawData[offset + 12];

            // 2. 读取并解析 Protobuf 扩展头
            int extSize = packet.HeaderLen - FixedHeaderSize;
            // A HeaderLen below 13 makes extSize negative and skips the extension entirely.
            if (extSize > 0)
            {
                if (extSize > MaxExtHeaderSize)
                    throw new System.IO.InvalidDataException($"扩展头长度异常: {extSize}");

                // This bound is checked against length, the span handed in, not the whole array.
                if (FixedHeaderSize + extSize > length)
                    throw new System.IO.InvalidDataException($"数据长度不足: 扩展头需要{extSize}字节");

                packet.RawExtension = new byte[extSize];
                Array.Copy(rawData, offset + FixedHeaderSize, packet.RawExtension, 0, extSize);

                // FuncFlags must already be set here, since ParseExtension picks the field layout
                // from the type bits.
                ParseExtension(packet);
            }

            // 3. 读取 Payload
            int payloadSize = (int)packet.TotalLen - packet.HeaderLen;
            // TotalLen is unsigned, so a value below HeaderLen gives a negative size and no
            // payload. For example, TotalLen 150 and HeaderLen 50 copy 100 bytes from offset + 50.
            if (payloadSize > 0)
            {
                if (payloadSize > MaxPayloadSize)
                    throw new System.IO.InvalidDataException($"Payload长度异常: {payloadSize}");

                if (offset + packet.HeaderLen + payloadSize > rawData.Length)
                    throw new System.IO.InvalidDataException($"数据长度不足: payload需要{payloadSize}字节");

                packet.RawPayload = new byte[payloadSize];
                Array.Copy(rawData, offset + packet.HeaderLen, packet.RawPayload, 0, payloadSize);
            }

            return packet;
        }

        /// 尝试解析（带TCP流处理）
        /// [v2.6.1] 防御性校验totalLen上限
        public static ParsedPacket? TryParse(byte[] buffer, int offset, int length)
        {
            // Null means the buffer does not yet hold a whole frame and nothing was consumed.
            if (length < FixedHeaderSize)
                return null;

            uint totalLen = ReadU32LE(buffer, offset + 4);

            // The length is checked before waiting for more data, so a total below 13 or past the
            // frame limit raises InvalidDataException instead of returning null.
            if (totalLen < FixedHeaderSize || totalLen > FixedHeaderSize + MaxExtHeaderSize + MaxPayloadSize)
                throw new System.IO.InvalidDataException($"包长度异常: {totalLen}");

            if (length < totalLen)
                return null;

            // Parse is limited to totalLen bytes, so the bytes of a following frame in the same
            // buffer remain, starting at offset + TotalLen.
            return Parse(buffer, offset, (int)totalLen);
        }
        #endregion

        #region 内部工具
        private static void WriteLE(byte[] buf, int offset, ushort v)
        {
            // Little-endian: low byte first, so 0x1234 is written as 0x34, 0x12.
            buf[offset] = (byte)(v & 0xFF);
            buf[offset + 1] = (byte)((v >> 8) & 0xFF);
        }

        private static void WriteLE(byte[] buf, int offset, uint v)
        {
            buf[offset] = (byte)(v & 0xFF);
            buf[offset + 1] = (byte)((v >> 8) & 0xFF);
            buf[offset + 2] = (byte)((v >> 16) & 0xFF);
            buf[offset + 3] = (byte)((v >> 24) & 0xFF);
        }

        private static ushort ReadU16LE(byte[] buf, int offset)
        {
            return (ushort)(buf[offset] | (buf[offset + 1] << 8));
        }

        private static uint ReadU32LE(byte[] buf, int offset)
        {
            // The top byte shifted by 24 can make the int negative, but the cast to uint keeps the
            // same bits.
            return (uint)(buf[offset] | (buf[offset + 1] << 8) |
                          (buf[offset + 2] << 16) | (buf[offset + 3] << 24));
        }

        // ========== Protobuf 扩展头构建 ==========
        // 请求扩展头：route_str(1), trace_id(2), compress_type(3), encode_type(4)
        // [v2.6.1] 请求和响应都携带traceId
        private static byte[] BuildReqExtension(string? routeStr, string? traceId,
            string compressType = "none", string encodeType = "none")
        {
            var writer = new ProtobufWriter(256);
            // WriteString skips empty route and trace strings, so those fields are simply absent
            // from the extension.
            writer.WriteString(1, routeStr ?? string.Empty);
            writer.WriteString(2, traceId ?? string.Empty);
            // Compress and encode types are left out when "none" or empty; a parsed packet reads
            // an absent field as "none" through its defaults.
            if (!string.IsNullOrEmpty(compressType) && compressType != "none")
                writer.WriteString(3, compressType);
            if (!string.IsNullOrEmpty(encodeType) && encodeType != "none")
                writer.WriteString(4, encodeType);
            return writer.ToArray();
        }

        // [v2.6.1 CO3.1] 响应扩展头也携带 trace_id（双向一致性）
        // 响应扩展头：trace_id(1), compress_type(2), encode_type(3)
        private static byte[] BuildRspExtension(string? traceId,
            string compressType = "none", string encodeType = "none")
        {
            var writer = new ProtobufWriter(128);
            // Same rules as the request layout, with each field number one lower because there is
            // no route.
            writer.WriteString(1, traceId ?? string.Empty);
            if (!string.IsNullOrEmpty(compressType) && compressType != "none")
                writer.WriteString(2, compressType);
            if (!string.IsNullOrEmpty(encodeType) && encodeType != "none")
                writer.WriteString(3, encodeType);
            return writer.ToArray();
        }

        private static void ParseExtension(ParsedPacket packet)
        {
            if (packet.RawExtension == null || packet.RawExtension.Length == 0)
                return;

            var reader = new ProtobufReader(packet.RawExtension);
            // Each tag is read and dispatched on its field number; unknown fields are skipped so
            // fields outside the layout do not stop the loop.
            while (reader.Read())
            {
                // Only request-typed packets use the four-field layout; responses, pushes and any
                // other type value use the three-field one.
                if (IsRequest(packet.FuncFlags))
                {
                    // 请求扩展头：[v2.7和Rust gateway一致]
                    // field 1: route_str
                    // field 2: trace_id
                    // field 3: compress_type
                    // field 4: encode_type
                    switch (reader.FieldNumber)
                    {
                        case 1: packet.RouteStr = reader.ReadString(); break;
                        case 2: packet.TraceId = reader.ReadString(); break;
                        case 3: packet.CompressType = reader.ReadString(); break;
                        case 4: packet.EncodeType = reader.ReadString(); break;
                        default: reader.Skip(); break;
                    }
                }
                else
                {
                    // 响应/推送扩展头：
                    // field 1: trace_id
                    // field 2: compress_type
                    // field 3: encode_type
                    switch (reader.FieldNumber)
                    {
                        case 1: packet.TraceId = reader.ReadString(); break;
                        case 2: packet.CompressType = reader.ReadString(); break;
                        case 3: packet.EncodeType = reader.ReadString(); break;
                        default: reader.Skip(); break;
                    }
                }
            }
        }
        #endregion
    }

    /// 解析后的数据包 - 与 Gateway ParsedPacket 结构对应
    public class ParsedPacket
    {
        public ushort Version { get; set; }
        public ushort HeaderLen { get; set; }
        public uint TotalLen { get; set; }
        public GatewayPacket.FuncFlags FuncFlags { get; set; }
        public ushort SeqId { get; set; }
        public UnifiedGwDataType DataType { get; set; }
        public byte[]? RawExtension { get; set; }

        // 扩展头字段（请求）
        public string? RouteStr { get; set; }

        // 扩展头字段（两者）
        public string? TraceId { get; set; }
        /// <summary>
        /// Default to "none" so packets whose extension omits these fields read the same as ones
        /// that state "none".
        /// </summary>
        public string CompressType { get; set; } = "none";
        public string EncodeType { get; set; } = "none";

        // Payload
        public byte[]? RawPayload { get; set; }

        // 便捷属性
        public bool IsCompressed => GatewayPacket.IsCompressed(FuncFlags);
        public bool IsEncrypted => GatewayPacket.IsEncrypted(FuncFlags);
        public bool IsResponse => GatewayPacket.IsResponse(FuncFlags);
        public bool IsPush => GatewayPacket.IsPush(FuncFlags);
        public bool IsHeartbeat => GatewayPacket.IsHeartbeat(FuncFlags);
        /// <summary>
        /// GatewayPacket has no static helper for HasMore, so the bit is tested directly here.
        /// </summary>
        public bool HasMore => (FuncFlags & GatewayPacket.FuncFlags.HasMore) != 0;

        public string GetPayloadAsString()
        {
            if (RawPayload == null || RawPayload.Length == 0)
                return string.Empty;
            return Encoding.UTF8.GetString(RawPayload);
        }
    }

    // ========== 简易 Protobuf 构建器（与 Gateway 的 ProtobufWriter 一致）==========
    // 只支持 string 字段，不需要完整 protobuf 库
    internal class ProtobufWriter
    {
        private readonly System.Collections.Generic.List<byte> _buffer;
        private const int MaxStackAlloc = 256;

        public ProtobufWriter(int capacity = 256)
        {
            _buffer = new System.Collections.Generic.List<byte>(capacity);
        }

        public void WriteString(int fieldNumber, string value)
        {
            // Empty strings write no bytes at all, so an empty value and a missing field look the
            // same on the wire.
            if (string.IsNullOrEmpty(value))
                return;
            byte[] utf8 = System.Text.Encoding.UTF8.GetBytes(value);
            // Wire type 2 is length-delimited; for example, field 2 gives tag byte (2 << 3) | 2 =
            // 0x12.
            WriteTag(fieldNumber, 2);
            WriteVarint((uint)utf8.Length);
            _buffer.AddRange(utf8);
        }

        public void WriteUInt32(int fieldNumber, uint value)
        {
            // Wire type 0 marks a varint value.
            WriteTag(fieldNumber, 0);
            WriteVarint(value);
        }

        public byte[] ToArray() => _buffer.ToArray();

        private void WriteTag(int fieldNumber, int wireType)
        {
            WriteVarint((uint)((fieldNumber << 3) | wireType));
        }

        private void WriteVarint(uint value)
        {
            // Seven bits per byte, lowest first, with the high bit set on every byte but the last;
            // for example, 300 is written as 0xAC 0x02.
            while (value >= 128)
            {
                _buffer.Add((byte)((value & 0x7F) | 0x80));
                value >>= 7;
            }
            _buffer.Add((byte)value);
        }
    }

// ========== 简易 Protobuf 读取器（和 Gateway 的 ProtobufReader 一致）==========
// 只支持 string 和 uint32
internal class ProtobufReader
    {
        private readonly byte[] _data;
        private int _position;

        public ProtobufReader(byte[] data)
        {
            // A null array is treated as empty, so the first Read returns false.
            _data = data ?? Array.Empty<byte>();
            _position = 0;
        }

        public int FieldNumber { get; private set; }
        public int WireType { get; private set; }

        public bool Read()
        {
            if (_position >= _data.Length)
                return false;

            uint tag = ReadVarint();
            // A zero tag that ends exactly at the end of the data is treated as end of input
            // rather than as a field.
            if (tag == 0 && _position >= _data.Length)
                return false;

            // The low three bits are the wire type and the rest the field number; for example, tag
            // 0x12 is field 2, wire type 2.
            FieldNumber = (int)(tag >> 3);
            WireType = (int)(tag & 0x07);
            return true;
        }

        public string ReadString()
        {
            int len = (int)ReadVarint();
            // Lengths past the buffer throw, as do large varints cast to a negative int.
            if (len < 0 || len > _data.Length - _position)
                throw new System.IO.InvalidDataException($"Protobuf string 长度越界: len={len}, pos={_position}, max={_data.Length}");
            string result = System.Text.Encoding.UTF8.GetString(_data, _position, len);
            _position += len;
            return result;
        }

        public uint ReadUInt32()
        {
            return ReadVarint();
        }

        public void Skip()
        {
            // Varints are consumed and length-delimited fields are skipped by their length; other
            // wire types leave the position unchanged.
            if (WireType == 0)
            {
                ReadVarint();
            }
            else if (WireType == 2)
            {
                int len = (int)ReadVarint();
                if (len < 0)
                    throw new System.IO.InvalidDataException($"Protobuf 字段长度越界: len={len}, pos={_position}, max={_data.Length}");
                // A length past the end moves the position beyond the data, and the next Read then
                // returns false.
                _position += len;
            }
        }

        private uint ReadVarint()
        {
            uint result = 0;
            int shift = 0;
            while (_position < _data.Length)
            {
                byte b = _data[_position++];
                result |= (uint)(b & 0x7F) << shift;
                if ((b & 0x80) == 0)
                    return result;
                shift += 7;
                // Shifts run 0, 7, 14, 21, 28, so at most five bytes are read; a fifth byte with
                // the continuation bit set throws.
                if (shift > 28)
                    throw new System.IO.InvalidDataException("Protobuf varint 过长");
            }
            // Input that ends mid-varint returns the bits gathered so far instead of throwing.
            return result;
        }
    }
}
