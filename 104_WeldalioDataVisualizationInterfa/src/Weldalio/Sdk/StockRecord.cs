using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// What a chart's prompt tag (limit-up/limit-down analysis, breaking news) shows for one security:
    /// the security, its name, whether the tag is to be shown, whether the user closed it, and the page
    /// it opens (read by 108's PromptTag and chart group and 063's ChartPromtTag).
    /// </summary>
    public class StockRecord
    {
        public Security this_security;
        public string codename;
        public bool need_visible;
        public bool close_flag;
        public string url;

        public StockRecord()
        {
        }

        public StockRecord(Security security, string secondInfo, bool need_visible, bool close_flag, string url)
        {
            this_security = security;
            codename = secondInfo;
            this.need_visible = need_visible;
            this.close_flag = close_flag;
            this.url = url;
        }
    }
}
