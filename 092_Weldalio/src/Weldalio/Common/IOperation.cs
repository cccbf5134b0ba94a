/*
 * Exposes one settable IsOperation flag for implementing types.
 */
namespace Weldalio.Common
{
    public interface IOperation
    {
        bool IsOperation { get; set; }
    }
}
