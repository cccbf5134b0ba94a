/*
 * Formats the time-axis labels of the option strategy chart against TradeDateTimeList, a list of
 * trading dates that its owner fills. With exactly one date, every label is a clock time.
 * Otherwise a point on the first listed date shows HH:mm only at exactly 15:00 and MM/dd at any
 * other time, and points on any other date show MM/dd. Values that are not DateTime fall back to
 * the base scheme.
 */
using Weldalio.UI;
using System;
using System.Collections.Generic;
using GalvoLin.Abstractions;
using GalvoLin;
using static Weldalio.Sdk.ModuleModel.WidgetKeys;

namespace Weldalio.Widgets
{
    public class OptionStrategyXAxisScheme : GenericScheme
    {
        public OptionStrategyXAxisScheme(IFormatProvider formatProvider)
            : base(formatProvider)
        {
        }
        public List<System.DateTime> TradeDateTimeList = new List<System.DateTime>();
        public override string GetTextFull<T>(T variable)
        {
            Value<DateTime> value = variable as Value<DateTime>;
            if (value != null)
            {
                DateTime timeValue = value.Data;
                // IndexOf compares the date part against whole DateTime entries, so it matches
                // only entries with no time of day. A date that is not in the list gives -1 and
                // takes the MM/dd branch.
                var size = TradeDateTimeList.IndexOf(timeValue.Date);
                if (TradeDateTimeList.Count == 1)
                {
                    return string.Format("{0:HH:mm}", timeValue);
                }
                else if (size == 0)
                {
                    if (timeValue.TimeOfDay == new TimeSpan(15, 0, 0))
                    {
                        return string.Format("{0:HH:mm}", timeValue);
                    }
                    else
                    {
                        return string.Format("{0:MM/dd}", timeValue);
                    }
                }
                else
                {
                    return string.Format("{0:MM/dd}", timeValue);
                }
            }
            return base.GetTextFull<T>(variable);
        }

        public override string GetValueText<T>(T variable)
        {
            return base.GetValueText(variable);
        }
    }
}
