using System.Collections.Generic;
using Weldalio.Context.Misc;

namespace Product.B2B
{
    /// <summary>
    /// The stock-picking (Iwencai) page: a tab for each tag page the edition selects, opening on
    /// the first.
    /// </summary>
    public class IwencaiTagPages : TabbedPage
    {
        /// <summary>
        /// The keys of the tag pages shown, in order.
        /// </summary>
        protected virtual List<string> SelectedTabItems { get; } = new List<string>() { "Product.Iwencai.Main" };

        public IwencaiTagPages()
        {
            MakeTabs(PageNames.IwencaiPage, SelectedTabItems, null);
        }
    }
}
