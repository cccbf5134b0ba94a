/*
 * TimeSpanPicker that adds a millisecond part, kept in a field, to the hour, minute and second
 * text properties of its base.
 */
using Weldalio.Util;
using System;

namespace Weldalio.CompositeControl.FlightBussinessControl.Time
{
    public class MillisecondTimeSpanPicker : TimeSpanPicker
    {
        private int _millisecond;

        public MillisecondTimeSpanPicker() : base(false)
        {
        }

        public override TimeSpan TimeSpan
        {
            get
            {
                // TryParse sets its out value to 0 on failure, so blank or invalid text counts as
                // 0.
                Int32.TryParse(this.Hour, out int h);
                Int32.TryParse(this.Minute, out int m);
                Int32.TryParse(this.Second, out int s);
                // Days are always 0 here, and the setter writes only the Hours component. For
                // example, 1.02:03:04.005 reads back as 02:03:04.005.
                return new TimeSpan(0, h, m, s, _millisecond);
            }

            set
            {
                TimeSpan timeSpan = value;
                SetValue(HourProperty, timeSpan.Hours.ToString().PadLeft(2, '0'));
                SetValue(MinuteProperty, timeSpan.Minutes.ToString().PadLeft(2, '0'));
                SetValue(SecondProperty, timeSpan.Seconds.ToString().PadLeft(2, '0'));
                // Milliseconds live only in this field, not in a dependency property, so no
                // binding sees them.
                _millisecond = timeSpan.Milliseconds;
            }
        }
    }
}
