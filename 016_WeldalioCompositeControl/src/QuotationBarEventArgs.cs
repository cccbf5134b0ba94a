using System;
using Weldalio.Core;
using Weldalio.Sdk;

namespace Weldalio.CompositeControl
{
    public class QuotationBarEventArgs : EventArgs
    {
        //信号类型
        public QuotationBarCommand type;
        public Period period = Periods.trend;
        public string name = string.Empty;
    }

    /// <summary>
    /// Payload kept in each tab's and combo item's Tag and passed to Period_SelectionChanged.
    /// period is compared by reference equality with == throughout.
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
