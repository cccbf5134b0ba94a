/*
 * Readable and settable slot for a GlobalToolTip control.
 */
namespace Weldalio.Sdk
{
    public interface IGloabalTipInterface
    {
        Controls.GlobalToolTip GlobalTip { set;get; }
    }
}
