/*
 * Plain data holder pairing a QuotationBarCommand with a period number and two names, which
 * default to empty rather than null.
 */
namespace Weldalio.CompositeControl
{
    public class QuotationChartGroupPeriodModel
    {
        public QuotationBarCommand CommandInfo { get; set; }

        public int CommandPeriod { get; set; }

        public string CommandName { get; set; } = "";

        public string PeriodName { get; set; } = "";
    }
}
