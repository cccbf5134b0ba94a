/*
 * Internal three-value state, numbered 0 to 2 in declaration order.
 */
namespace Weldalio.Widgets
{
    internal enum CloseConfirmWindowState
    {
        CLOSE,

        SAVEPARAM,

        DROPPARAM
    }
}
