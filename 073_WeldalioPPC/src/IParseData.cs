namespace Weldalio.PPC
{
    /// <summary>
    /// A push message parsed by one of the parser strategies; it is what the channel publishes to
    /// its subscribers.
    /// </summary>
    public interface IParseData
    {
    }
}
