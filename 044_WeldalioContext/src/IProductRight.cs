/*
 * Product right with an id and a name, plus the inherited expiration data.
 */
namespace Weldalio.Context
{
    public interface IProductRight : IRightDate
    {
        string Id { get; }
        string Name { get; }
    }
}
