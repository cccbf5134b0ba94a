using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Weldalio.Util.IPC
{
    /// <summary>
    /// The kinds of message on the shared-memory channel. RPC requests, replies and callbacks are
    /// 7, 8 and 9 (the channel's own comments); CategoryBarRequest is the kind its debug log shows.
    /// </summary>
    public enum IPCDataType
    {
        RpcReq = 7,
        RpcRsp = 8,
        Callback = 9,
        CategoryBarRequest = 10
    }

    /// <summary>
    /// The header in front of every fragment, copied byte for byte into the node, so both ends
    /// must share this layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct IPCHeader
    {
        public int BodyLength;
        public int DataType;
        public int SrcPID;
        public int DstPID;
        public int RequestID;
        public int TotalFragments;
        public int FragmentIndex;
    }

    /// <summary>The header of a whole message once its fragments are joined.</summary>
    public class MsgHeader
    {
        public int SrcPID { get; set; }
        public int DstPID { get; set; }
        public int BodyLength { get; set; }
        public int DataType { get; set; }
        public int RequestID { get; set; }
    }

    /// <summary>A received message: its header and body.</summary>
    public class MsgContent
    {
        public MsgHeader Header { get; set; }
        public ArraySegment<byte> Body { get; set; }
    }

    /// <summary>Where a request's reply is left for the caller that waits on it.</summary>
    public class IPCRequestStatus
    {
        public IPCDataResponse Response { get; set; }
    }

    /// <summary>
    /// A message to the process DstID. Each request takes the next request id, by which its reply
    /// is matched; ResponsedEvent is released when the reply comes. Content may be a rented array
    /// (IsPooled) longer than the message: ContentLength then says how much of it is sent.
    /// </summary>
    public class IPCDataRequest
    {
        static int lastRequestId;

        public int RequestID { get; set; } = Interlocked.Increment(ref lastRequestId);

        public int DstID { get; set; }

        public IPCDataType DataType { get; set; }

        /// <summary>How long a caller waits for the reply, and a fragment for room in the buffer, in milliseconds.</summary>
        public int TimeOut { get; set; } = 3000;

        public byte[] Content { get; set; }

        public int? ContentLength { get; set; }

        public bool IsPooled { get; set; }

        public SemaphoreSlim ResponsedEvent { get; } = new SemaphoreSlim(0, 1);

        public IPCRequestStatus Status { get; } = new IPCRequestStatus();

        public int GetEffectiveContentLength()
        {
            return Content == null ? 0 : Math.Min(ContentLength ?? Content.Length, Content.Length);
        }
    }

    /// <summary>
    /// A reply (or a push, which carries no request id) and the request it answers; a request that
    /// got no reply in time gets one with IsTimeOutResponse set and no body.
    /// </summary>
    public class IPCDataResponse
    {
        public int RequestID { get; set; }

        public ArraySegment<byte> Body { get; set; }

        public bool IsPush => RequestID == 0;

        public IPCDataRequest Request { get; set; }

        public bool IsTimeOutResponse { get; set; }
    }
}
