using System;
using Weldalio.Util;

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
    /// System.Collections.Immutable and Microsoft.Bcl.AsyncInterfaces than the project pins). Each
    /// message is written to the quote log instead of being sent.
    /// </summary>
    public sealed class NetMqCenter
    {
        public static NetMqCenter Instance { get; } = new NetMqCenter();

        private NetMqCenter()
        {
        }

        public void SendMessage(MsgData data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            LogHelper.Quote.LogInfo("NetMqCenter: " + data.Type + " " + data.Content);
        }
    }
}
