/*
 * Defines layout widths for the main chart's period controls and a value type tying a period's
 * display name to its bar command and period. IsInvalid rejects items whose command falls outside
 * the enum's declared range or whose period is bad.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using System;
using System.Linq;

namespace Weldalio.DataVisualization.ExpandChartGroup
{
    public class MainChartGroupModel
    {
        public const double mainChartBarPeriodBtnWidth = 53d;
        public const double mainChartBarPeriodComboboxWidth = 58d;

        /// <summary>
        /// Fields are public and mutable; default(PeriodItemParameter) has a null name.
        /// </summary>
        public struct PeriodItemParameter
        {
            public string name;
            public QuotationBarCommand command;
            public Period period;

            public PeriodItemParameter(string InputName, QuotationBarCommand InputCommand, Period InputPeriod)
            {
                name = InputName;
                command = InputCommand;
                period = InputPeriod;
            }

            /// <summary>
            /// Any command value between the smallest and largest declared members passes, even if
            /// no member has that exact value; values outside that range, or a bad period, make the
            /// item invalid.
            /// </summary>
            public bool IsInvalid()
            {
                var commands = Enum.GetValues(typeof(QuotationBarCommand)).Cast<QuotationBarCommand>();
                QuotationBarCommand maxCommand = commands.Max();
                QuotationBarCommand minCommand = commands.Min();
                return command > maxCommand || command < minCommand || period.IsBad;
            }
        }
    }
}
