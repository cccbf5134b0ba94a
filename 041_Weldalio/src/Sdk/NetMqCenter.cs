using System;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    /// <summary>
    /// What the program tells its helper process (the push-server link, the screen count).
    /// </summary>
    public enum HelperMsgType
    {
        InitConnect,
        Switch,
        Ack,
        ScreenCount
    }

    /// <summary>
    /// One message to the helper process: its type and its text.
    /// </summary>
    public class MsgData
    {
        public MsgData(HelperMsgType type, string content)
        {
            Type = type;
            Content = content;
        }

        public HelperMsgType Type { get; }

        public string Content { get; }
    }

    /// <summary>
    /// Stand-in for the program's link to its helper process: the helper program and the NetMQ
    /// wire between them are not part of this code base (NetMQ's served builds ask for newer
    /// System.Collections.Immutable and Microsoft.Bcl.AsyncInterfaces than the project pins). The
    /// center keeps the last text sent of each message type, which is what the helper would hold.
    /// </summary>
    public sealed class NetMqCenter
    {
        public static NetMqCenter Instance { get; } = new NetMqCenter();

        private readonly Dictionary<HelperMsgType, string> _last_sent = new Dictionary<HelperMsgType, string>();

        private NetMqCenter()
        {
        }

        /// <summary>
        /// The last text sent of this type, or null.
        /// </summary>
        public string LastSent(HelperMsgType type)
        {
            lock (_last_sent)
                return _last_sent.TryGetValue(type, out var content) ? content : null;
        }

        public void SendMessage(MsgData data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            lock (_last_sent)
                _last_sent[data.Type] = data.Content;
        }
    }
}
