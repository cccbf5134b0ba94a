/*
 * Describes one tag on a flash-news item by id, name, type and a score held as text.
 */
using System;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 快讯- 快讯标签/主题信息
    /// </summary>
    public class FlashNewsDataTagInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Score { get; set; }

        public string Type { get; set; }
    }
}
