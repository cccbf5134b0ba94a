/*
 * Collects a start, an end and an optional offset, then builds an IntervalTimeRange with every
 * value as a string. From and To store Unix timestamps from
 * WeldalioHelper.DateTimeToUnixTimeStamp. Build needs a time type and at least one bound.
 */
using System;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Protocols;
using App.Text;

namespace App.Dispatchers
{
    internal class IntervalTimeRangeBuilder : IIntervalTimeRangeBuilder
    {
        private string Offset = null;

        /// <summary>
        /// These are nullable so an unset bound becomes a null Start or End rather than 0.
        /// </summary>
        private long? start = null;
        private long? end = null;
        
        public IIntervalTimeRangeBuilder To(DateTime timeStamp)
        {
            this.end = WeldalioHelper.DateTimeToUnixTimeStamp(timeStamp);
            return this;
        }

        public IIntervalTimeRangeBuilder From(DateTime timeStamp)
        {
            this.start = WeldalioHelper.DateTimeToUnixTimeStamp(timeStamp);
            return this;
        }

        public IIntervalTimeRangeBuilder FromOffSet(int offset)
        {
            this.Offset = offset.ToString();
            return this;
        }

        public IntervalTimeRange Build(string timeType)
        {
            if (string.IsNullOrEmpty(timeType))
            {
                throw new InvalidOperationException(StringTable.Text69());
            }

            // Both branches apply the same rule: with or without an offset, at least one of start
            // or end must be set, or Build throws. An offset of 0 still counts as set, because it
            // becomes the text "0".
            if(!string.IsNullOrEmpty(Offset))
            {
                if(!start.HasValue && !end.HasValue)
                {
                    throw new InvalidOperationException(StringTable.Text70());
                }
            }
            else
            {
                if (!start.HasValue && !end.HasValue)
                {
                    throw new InvalidOperationException(StringTable.Text70());
                }
            }

            var intervalTimeRange = new IntervalTimeRange()
            {
                TimeType = timeType,
                Start = this.start?.ToString(),
                End = this.end?.ToString(),
                Offset = Offset
            };

            return intervalTimeRange;
        }
    }
}
