/*
 * Declares two string constants, zh_cn and zh_tw, each equal to its own name.
 */
namespace Weldalio.UI
{
    public class ThemeLanguageIds
    {
        public const string zh_cn = "zh_cn";
        public const string zh_tw = "zh_tw";
    }
}
