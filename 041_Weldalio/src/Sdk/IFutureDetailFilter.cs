/*
 * Lets a detail view reset grid header sorting and apply a date range.
 */
using System;

namespace Weldalio.Sdk
{
    public interface IFutureDetailFilter
    {
        void ResetDataGridHeaderSortState();
        void SetTimeSliderValue(DateTime startDate, DateTime endDate);
    }
}
