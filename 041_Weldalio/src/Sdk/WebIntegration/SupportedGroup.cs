using System.Collections.Generic;

namespace Weldalio.Sdk.WebIntegration
{
    /// <summary>
    /// One category of columns the page's header editor can add ("行情", "财务"), with its columns.
    /// </summary>
    public class SupportedGroup
    {
        public string catename { get; set; }

        public List<scheme_item> options { get; set; } = new List<scheme_item>();
    }
}
