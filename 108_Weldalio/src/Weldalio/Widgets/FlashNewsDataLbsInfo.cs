/*
 * Holds a flash-news item's location as plain text: province, city, area, a detail string and
 * Level5.
 */
namespace Weldalio.Widgets
{
    /// <summary>
    /// 快讯 - 快讯位置标签
    /// </summary>
    public class FlashNewsDataLbsInfo
    {
        public string Province { get; set; }

        public string City { get; set; }

        public string Area { get; set; }

        public string Detail { get; set; }

        public string Level5 { get; set; }
    }
}
