namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// The kind of order queue a request or subscription asks for.
    /// </summary>
    public interface IOrderTypeHolder
    {
        OrderType OrderType { get; set; }
    }
}
