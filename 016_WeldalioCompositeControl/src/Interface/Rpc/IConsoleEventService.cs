using System;

namespace Weldalio.Interface.Rpc
{
    /// <summary>
    /// The console's application-wide events: grid header schemes, settings, code tables, indicator
    /// pushes and the small trend window. Raisers call the Invoke members; screens subscribe.
    /// </summary>
    public interface IConsoleEventService
    {
        /// <summary>A pushed grid header scheme (its JSON text).</summary>
        event Action<string> GridHeaderPushEvent;

        /// <summary>A grid header scheme changed: the board type ("" for all) and the frozen column count (-1 keeps it).</summary>
        event Action<string, int> GridHeaderUpdateEvent;

        event Action MainCodeLoaded;

        event Action SettingsApplied;

        /// <summary>A system setting changed, by its key.</summary>
        event Action<string> SystemSettingsChanged;

        event Action<string> IndicatorSquareInstallChangeEvent;

        event Action<string> IndicatorCustomPushEvent;

        event Action ChangeColorUI;

        /// <summary>Open (or close) the small trend window of market and code for the owner with the given hash code.</summary>
        event Action<string, string, bool, int> NoticeProductChainsTrendWindow;

        void InvokeUpdateGridHeaderEvent(string boardType, int frozenColumnCount);

        void InvokeChangeColorUI();

        void InvokeNoticeProductChainsTrendWindow(string market, string code, bool open, int ownerHashCode);
    }
}
