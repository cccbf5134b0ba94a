using Weldalio.UI;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The brush keys of the nine mark flags (index 0 is flag 1); the colour marks use the first
    /// six. Each is the main shade of one theme hue, in the order of the spectrum.
    /// </summary>
    public static partial class Helpers
    {
        private static readonly string[] CheckNumberColorKeys =
        {
            BrushKeys.Red6, BrushKeys.Orange6, BrushKeys.Gold6, BrushKeys.Green6, BrushKeys.Cyan6,
            BrushKeys.Blue6, BrushKeys.DarkBlue6, BrushKeys.Purple6, BrushKeys.Pink6,
        };

        /// <summary>
        /// The brush key of the mark with this index; an index outside the marks has none
        /// (transparent).
        /// </summary>
        public static string CheckNumberColorList(int index)
        {
            return index >= 0 && index < CheckNumberColorKeys.Length ? CheckNumberColorKeys[index] : BrushKeys.Transparent;
        }

        public static string check_number_color_list(int index) => CheckNumberColorList(index);
    }
}
