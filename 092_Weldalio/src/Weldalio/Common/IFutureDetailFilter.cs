/*
 * Resets grid header sorting and sets a time slider's date range.
 */
using System;

namespace Weldalio.Common
{
    public interface IFutureDetailFilter
    {
        void ResetDataGridHeaderSortState();

        void SetTimeSliderValue(DateTime startDate, DateTime endDate);
    }
}
