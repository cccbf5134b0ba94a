/*
 * Gives an object a HasChecked flag that callers can both read and set.
 */
namespace Weldalio.UI.Controls
{
    public interface IHasCheckedSettable
    {
        bool HasChecked { get; set; }
    }
}
