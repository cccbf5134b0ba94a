namespace Weldalio.Context
{
    /// <summary>
    /// Marks a service that the host hands out through IWeldalioContext.GetInterface and
    /// IInterfaceFactory.
    /// </summary>
    public interface IWeldalioInterface
    {
    }
}
