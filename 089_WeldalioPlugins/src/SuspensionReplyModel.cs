namespace Weldalio.Plugins
{
    /// <summary>
    /// The suspension server's answer that the bid/ask board reads (089's NewBidAskBoardMTPlugin): a status
    /// (-1 asks for one more try, -3 for a new request next time) and the suspension's data.
    /// </summary>
    public class SuspensionReplyModel
    {
        public int StatusCode { get; set; }

        public SuspensionReplyDataModel Data { get; set; }
    }

    /// <summary>Why the security is suspended and when it is expected to resume, as the board shows them.</summary>
    public class SuspensionReplyDataModel
    {
        public string Reason { get; set; }

        public string ReplayTime { get; set; }
    }
}
