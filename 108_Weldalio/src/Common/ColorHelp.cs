/*
 * Holds the shared bytes-per-pixel count, four, used to size bitmap rows.
 */
namespace Common
{
    /// <summary>
    /// 颜色帮助类
    /// </summary>
    internal static class ColorHelp
    {
        internal static int PixelSize { get; set; } = 4;
    }
}
