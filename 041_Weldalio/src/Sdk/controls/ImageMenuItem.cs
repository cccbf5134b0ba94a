using Weldalio.UI.Controls;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// A menu item with its text, an icon drawn from a theme drawing (a "DrawingGroup.*" key) and the value it stands
    /// for in its Tag (063's K-line type menu: the menu reads each item's Tag to tick the current type).
    /// </summary>
    public class ImageMenuItem : WeldalioMenuItem
    {
        public ImageMenuItem(string header, string iconKey, object tag)
        {
            Header = header;
            Icon = new WeldalioIcon(iconKey);
            Tag = tag;
        }
    }
}
