using System.Collections.Generic;
using System.Windows.Controls;

namespace Product.B2B
{
    /// <summary>
    /// A personal-menu entry that opens a window of texts (TitleBarWidget.AddTextDisplayWindowToSettingMenu):
    /// the entry's header and icon keys, the window's title key, the entry it goes before, and the language
    /// keys of the texts the window shows, in order.
    /// </summary>
    public class TextDisplayWindowInSettingMenuConfiger
    {
        public string MenuHeaderKey { get; set; }

        public string MenuIconKey { get; set; }

        public string WindowTitle { get; set; }

        public MenuItem RefetBeferMenu { get; set; }

        public List<string> WinDisplayTextKeys { get; set; } = new List<string>();
    }
}
