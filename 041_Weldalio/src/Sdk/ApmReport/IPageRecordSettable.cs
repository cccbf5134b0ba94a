namespace Weldalio.Sdk.ApmReport
{
    /// <summary>
    /// A page that carries the load-time record of its opening, so that the sub-page it shows
    /// names itself in it (QuotationPage sets Record.SubPageName).
    /// </summary>
    public interface IPageRecordSettable
    {
        TimeRecord Record { get; set; }
    }
}
