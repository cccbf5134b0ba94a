/*
 * Describes a flash-news filter option; ToString yields Name, or an empty string when Name is
 * null.
 */
namespace Weldalio.Widgets
{
    /// <summary>
    /// 快讯- 快讯推荐签
    /// </summary>
    public class FlashNewsFilter
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Bury { get; set; }

        public override string ToString()
        {
            return Name ?? string.Empty;
        }
    }
}
