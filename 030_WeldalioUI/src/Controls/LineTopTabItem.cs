using System.Windows.Controls;
using Weldalio.Sdk;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// The distinct type lets a style target it; its header may be given as a text key.
    /// </summary>
    public class LineTopTabItem : TabItem
    {
        private string _header_text;

        public LineTopTabItem()
        {
        }

        /// <summary>
        /// The header's text key: the header shows that key's text in the current language
        /// (set_header_text), as BlockStockRestore's tabs set it.
        /// </summary>
        public string header_text
        {
            get { return _header_text; }
            set
            {
                _header_text = value;
                this.set_header_text(value);
            }
        }
    }
}
