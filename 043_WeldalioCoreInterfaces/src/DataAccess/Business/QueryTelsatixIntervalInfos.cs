/*
 * Interval query takes one time range and a list of indexes; its reply carries the interval data
 * plus an error code.
 */
using System.Collections.Generic;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    public interface IQueryTelsatixIntervalParameters
    {
        IntervalTimeRange TimeRange { get; set; }
        List<IntervalIndex> Indexes { get; set; }
    }

    public interface ITelsatixIntervalDataResponse : IBusinessResponse
    {
        ResponseIntervalData Data { get; set; }
    }
}
