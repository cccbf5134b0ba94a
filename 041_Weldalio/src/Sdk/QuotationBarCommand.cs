using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Commands sent from the quotation bar.
    /// </summary>
    public enum QuotationBarCommand
    {
        Trend,
        Candle,
        Tick,
        MutilPeriod,
        Period_Sel,
        F10,
        DigStock,
        LeftButtonClick,
        RightButtonClick,
        Empty,
        // 002's main chart page's tabs: its layout tab, then its names of the commands above (aliases;
        // the diagnosis tab is the "诊股" stock dig).
        Layout,
        TrendTab = Trend,
        CandleTab = Candle,
        TickTab = Tick,
        WeeksTab = MutilPeriod,
        F10Tab = F10,
        DiagnosticTab = DigStock,
        NoneTab = Empty,
    }

    /// <summary>
    /// What a tab or period item of the main chart page's bar carries in its Tag: its name, command and period
    /// (016's bar has its own, over its own command enum).
    /// </summary>
    public class QuotationBarCommandInfo
    {
        public string name;
        public QuotationBarCommand command;
        public Period period;

        public QuotationBarCommandInfo(string name, QuotationBarCommand command, Period period)
        {
            this.name = name;
            this.command = command;
            this.period = period;
        }
    }
}
