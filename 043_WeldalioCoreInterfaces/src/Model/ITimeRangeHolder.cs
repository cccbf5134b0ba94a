namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Time range of a request.
    /// </summary>
    public interface ITimeRangeHolder
    {
        IBaseTimeRange TimeRange { get; set; }
    }
}
