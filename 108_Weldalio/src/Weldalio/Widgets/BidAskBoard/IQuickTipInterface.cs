/*
 * Contract supplying a double per Field, plus a count and mode string.
 */
using Weldalio.Core;

namespace Weldalio.Widgets.BidAskBoard
{
    public interface IQuickTipInterface
    {
        double GetValue(Field id);

        int GetShowCount { get; }

        string ShowMode { get; }
    }
}
