/*
 * Contract with one read-write flag, NeedOrderBook, for types that carry it.
 */
namespace Weldalio.Core.Interfaces.Model
{
    public interface INeedOrderBook
    {
        bool NeedOrderBook { get; set; }
    }
}
