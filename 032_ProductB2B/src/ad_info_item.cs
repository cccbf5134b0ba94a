/*
 * Plain data holder for one advertisement: its text, font size, target URL and font color.
 */
using Weldalio;
using Weldalio.UI;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Core.DataModel;

namespace Product.B2B
{
    public class ad_info_item
    {
        /// <summary>
        /// The string fields start as empty strings, not null.
        /// </summary>
        public string text = string.Empty;
        public int font_size;
        public string ad_url = string.Empty;
        public string font_color = string.Empty;
    }
}
