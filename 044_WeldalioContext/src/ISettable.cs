/*
 * Generic holder for one settable value of type T.
 */
namespace Weldalio.Context
{
    public interface ISettable<T>
    {
        T Value { get; set; }
    }
}
