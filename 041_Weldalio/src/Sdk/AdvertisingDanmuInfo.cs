using System;

namespace Weldalio.Sdk
{
    /// <summary>
    /// An advert comment that the danmaku controller sends through ConsoleCommands.DanmakuSendCommand
    /// when an ad barrage trigger fires: its text, what a click on it does, and the operation slot's
    /// business key and id (used by DanmakuController).
    /// </summary>
    public class AdvertisingDanmuInfo
    {
        public AdvertisingDanmuInfo(string content, Action clickAction, string bussinessKey, string id)
        {
            Content = content;
            ClickAction = clickAction;
            BussinessKey = bussinessKey;
            Id = id;
        }

        public string Content { get; }
        public Action ClickAction { get; }
        public string BussinessKey { get; }
        public string Id { get; }
    }
}
