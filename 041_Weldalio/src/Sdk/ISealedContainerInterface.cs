namespace Weldalio.Sdk
{
    /// <summary>
    /// A marker for a container whose inside a UI walk records by name only and does not enter.
    /// </summary>
    public interface ISealedContainerInterface
    {
    }
}
