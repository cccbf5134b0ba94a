namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Begin and end of a query (Unix seconds, an offset or a count, see the kinds) and its trade date (yyyyMMdd, 0 today, -1 none).
    /// </summary>
    public interface IBaseTimeRange
    {
        long BeginTime { get; set; }

        long EndTime { get; set; }

        int TradeDate { get; set; }

        TimeValueKind BeginTimeKind { get; set; }

        TimeValueKind EndTimeKind { get; set; }
    }
}
