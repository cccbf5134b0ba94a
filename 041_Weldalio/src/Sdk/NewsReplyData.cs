using System.Collections.Generic;

namespace Weldalio.Sdk
{
    /// <summary>
    /// One page of a security's news list (as the news box, the B2B news
    /// request, the MCP stock-events tool read it). offset is what the next page is asked with; an empty
    /// offset means the list has no more pages.
    /// </summary>
    public class NewsReplyData
    {
        public List<NewInfoReplyDataItem> listData { get; set; } = new List<NewInfoReplyDataItem>();
        public string offset { get; set; } = string.Empty;
    }

    /// <summary>A news item as the lists show it; Type is the kind's name (资讯, 公告, 研报).</summary>
    public class NewInfoReplyDataItem
    {
        public string ItemId { get; set; }
        public string Title { get; set; }
        public string Time { get; set; }
        public string Url { get; set; }
        public string AbstractInfo { get; set; }
        public string Type { get; set; }
    }

    /// <summary>One page of a security's research reports, paged as <see cref="NewsReplyData"/>.</summary>
    public class NewsResearchReportReplyData
    {
        public List<ResearchReportDataItem> listData { get; set; } = new List<ResearchReportDataItem>();
        public string offset { get; set; } = string.Empty;
    }

    /// <summary>
    /// A research report row of the report widget. The institution, researcher, rating and
    /// forecast columns are filled where the source gives them; the widget shows a dash otherwise.
    /// </summary>
    public class ResearchReportDataItem : NewInfoReplyDataItem
    {
        public string Org { get; set; }
        public string Researcher { get; set; }
        public string Honor { get; set; }
        public string Rating { get; set; }
        public string RatingChange { get; set; }
        public string Eps { get; set; }
        public string Price { get; set; }
    }
}
