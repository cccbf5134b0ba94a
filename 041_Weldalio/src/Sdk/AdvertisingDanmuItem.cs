/*
 * Adds a parameterless action and an icon key to a danmaku item.
 */
using System;

namespace Weldalio.Sdk
{
    // 广告条目模块
    public class AdvertisingDanmuItem : DanmakuItem
    {
        public Action Action { get; set; }
        public string IconKey { get; set; } // 图标KEY
    }
}
