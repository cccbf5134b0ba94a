using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The indicator combinations of every page, as IndexCombinationManager keeps them in its XML
    /// file: one IndexCombinationPageData a page name.
    /// </summary>
    public class IndexCombinationData
    {
        public List<IndexCombinationPageData> PageDatas { get; set; } = new List<IndexCombinationPageData>();

        /// <summary>The page's data; null when the page has none yet.</summary>
        public IndexCombinationPageData GetPageData(string pagename)
        {
            return PageDatas.FirstOrDefault(it => it.PageName == pagename);
        }

        public void AddPageData(IndexCombinationPageData data)
        {
            PageDatas.Add(data);
        }
    }
}
