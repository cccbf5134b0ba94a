/*
 * Describes a left bar function by name, description and tips.
 */
namespace Weldalio.Context
{
    public interface ILeftBarFunction
    {
        string Function { get; }
        string Description { get; }
        string Tips { get; }
    }
}
