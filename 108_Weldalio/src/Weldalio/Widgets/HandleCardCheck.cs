/*
 * Callback that receives a single IndexCard.
 */
namespace Weldalio.Widgets
{
    public delegate void HandleCardCheck(IndexCard card);
}
