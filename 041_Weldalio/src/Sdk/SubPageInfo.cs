namespace Weldalio.Sdk
{
    /// <summary>
    /// What a quotation sub-page hands on to the next one when the quotation layout switches tabs
    /// (quotationlayout.get_current_page_info / QuotationSubPage.set_page_info): its chart grid's
    /// selected chart tab and period.
    /// </summary>
    public class SubPageInfo
    {
        public ChartInfo chart_info;
    }
}
