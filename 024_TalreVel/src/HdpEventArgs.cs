/*
 * Defines the data objects the SDK hands to callers: event arguments for connection changes,
 * gateway responses, pushes, log lines and VSW gateway replies, plus result types for sends and
 * received responses, and the SDK exception. They are plain property bags. Their only logic is
 * derived flags such as IsError and IsHeartbeat, UTF-8 text views of byte payloads, and static
 * factories that fill the fields for one outcome. HdpResponse.FromPacket bridges a parsed gateway
 * frame from the protocol layer to the caller-facing response.
 */
using System;
using TalreVel.Protocol;

namespace TalreVel
{
    /// 连接状态变化事件参数
    public class HdpConnectionEventArgs : EventArgs
    {
        public HdpConnectionState State { get; set; }
        public HdpChannelEventCode NativeCode { get; set; }
        public HdpChannelAuthError AuthError { get; set; }
        public string? Message { get; set; }
        public string? Endpoint { get; set; }
        public int ChannelIndex { get; set; }

        /// <summary>
        /// Only these four native codes count as errors; any other code gives false, whatever State
        /// says.
        /// </summary>
        public bool IsError => NativeCode == HdpChannelEventCode.AuthFail
            || NativeCode == HdpChannelEventCode.SendAuthFail
            || NativeCode == HdpChannelEventCode.ReconFail
            || NativeCode == HdpChannelEventCode.ProxyErrFail;
    }

    /// GMS响应事件参数 - 替代OnRec旧回调
    public class HdpResponseEventArgs : EventArgs
    {
        public int ChannelIndex { get; set; }
        public ushort SeqId { get; set; }
        public ushort FuncFlags { get; set; }
        public UnifiedGwDataType DataType { get; set; }
        public string? TraceId { get; set; }
        public byte[]? RawData { get; set; }

        /// <summary>
        /// The ushort flags are cast to the enum so the heartbeat bit 0x0020 is tested; for
        /// example, 0x0024, a heartbeat response, gives true.
        /// </summary>
        public bool IsHeartbeat => GatewayPacket.IsHeartbeat((GatewayPacket.FuncFlags)FuncFlags);

        public string GetDataAsString()
        {
            // Null and empty data both give an empty string; otherwise the bytes are decoded as
            // UTF-8, and the decoder turns invalid sequences into replacement characters.
            if (RawData == null || RawData.Length == 0)
                return string.Empty;
            return System.Text.Encoding.UTF8.GetString(RawData);
        }
    }

    /// GMS推送事件参数 - 替代OnMsgPush旧回调
    public class HdpPushEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the same fields as HdpResponseEventArgs but has no IsHeartbeat helper, so
        /// callers test FuncFlags themselves.
        /// </summary>
        public int ChannelIndex { get; set; }
        public ushort SeqId { get; set; }
        public ushort FuncFlags { get; set; }
        public UnifiedGwDataType DataType { get; set; }
        public string? TraceId { get; set; }
        public byte[]? RawData { get; set; }

        public string GetDataAsString()
        {
            if (RawData == null || RawData.Length == 0)
                return string.Empty;
            return System.Text.Encoding.UTF8.GetString(RawData);
        }
    }

    /// 日志事件参数
    public class HdpLogEventArgs : EventArgs
    {
        public HdpLogLevel Level { get; set; }
        public string? Message { get; set; }

        /// <summary>
        /// For example, a level named Info with Message "link up" gives "[HDP:Info] link up"; a
        /// null message leaves nothing after the space.
        /// </summary>
        public override string ToString() => $"[HDP:{Level}] {Message}";
    }

    /// 发送结果
    public class HdpSendResult
    {
        public bool Success { get; set; }
        public HdpTransparentCode ErrorCode { get; set; }
        public ushort SeqId { get; set; }
        public string? TraceId { get; set; }

        /// <summary>
        /// A success leaves ErrorCode at its default value, so check Success rather than ErrorCode.
        /// </summary>
        public static HdpSendResult Ok(ushort seqId, string traceId) =>
            new() { Success = true, SeqId = seqId, TraceId = traceId };

        /// <summary>
        /// A failure carries no TraceId, and SeqId is 0 unless the caller passes the sequence it
        /// had assigned.
        /// </summary>
        public static HdpSendResult Fail(HdpTransparentCode code, ushort seqId = 0) =>
            new() { Success = false, ErrorCode = code, SeqId = seqId };
    }

    /// 收到的响应
    public class HdpResponse
    {
        public ushort SeqId { get; set; }
        public UnifiedGwDataType DataType { get; set; }
        public string? TraceId { get; set; }
        public byte[]? RawData { get; set; }
        public bool IsHeartbeat { get; set; }
        public bool IsTimeout { get; set; }
        public string? ErrorMessage { get; set; }

        public string GetDataAsString()
        {
            if (RawData == null || RawData.Length == 0)
                return string.Empty;
            return System.Text.Encoding.UTF8.GetString(RawData);
        }

        /// <summary>
        /// Marks a request that got no reply in time; for example, timeoutMs 3000 gives an
        /// ErrorMessage ending in (3000ms), and RawData stays null.
        /// </summary>
        public static HdpResponse Timeout(ushort seqId, string traceId, int timeoutMs) =>
            new() { SeqId = seqId, TraceId = traceId, IsTimeout = true, ErrorMessage = $"请求超时 ({timeoutMs}ms)" };

        /// <summary>
        /// Used when no sequence or trace id is known, so both keep their defaults.
        /// </summary>
        public static HdpResponse Error(string errorMessage) =>
            new() { ErrorMessage = errorMessage };

        /// <summary>
        /// RawData takes the packet's payload array itself, so a change through one is seen through
        /// the other. IsHeartbeat is read once here and does not follow later flag changes.
        /// </summary>
        public static HdpResponse FromPacket(ParsedPacket packet) =>
            new()
            {
                SeqId = packet.SeqId,
                DataType = packet.DataType,
                TraceId = packet.TraceId,
                RawData = packet.RawPayload,
                IsHeartbeat = packet.IsHeartbeat
            };
    }

    /// HDP SDK异常
    public class HdpException : Exception
    {
        public HdpException(string message) : base(message) { }
        public HdpException(string message, Exception inner) : base(message, inner) { }
    }

    /// VSW网关请求(HdpSendMsg)的响应事件参数
    public class HdpGmsResponseEventArgs : EventArgs
    {
        public int ChannelIndex { get; set; }
        public int ContextId { get; set; }
        public HdpResponseCode Code { get; set; }
        public bool IsPush { get; set; }
        public string? TraceId { get; set; }
        public byte[]? Head { get; set; }
        public byte[]? Body { get; set; }

        /// 是否失败(Code != 0)
        public bool IsError => Code != HdpResponseCode.Success;

        /// 获取Body的字符串（UTF-8）
        public string GetBodyAsString()
        {
            if (Body == null || Body.Length == 0)
                return string.Empty;
            return System.Text.Encoding.UTF8.GetString(Body);
        }

        /// 获取Head的字符串（UTF-8，如JSON）
        public string GetHeadAsString()
        {
            if (Head == null || Head.Length == 0)
                return string.Empty;
            return System.Text.Encoding.UTF8.GetString(Head);
        }
    }
}
