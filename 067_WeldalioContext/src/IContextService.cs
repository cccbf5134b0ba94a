namespace Weldalio.Context
{
    /// <summary>
    /// Marks a service that ContextServiceLocator resolves.
    /// </summary>
    public interface IContextService
    {
    }
}
