/*
 * Lets a component be given an integer index.
 */
namespace Weldalio.Context
{
    public interface IIndexSettable
    {
        int Index { get; set; }
    }
}
