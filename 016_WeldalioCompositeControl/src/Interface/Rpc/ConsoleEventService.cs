using System;

namespace Weldalio.Interface.Rpc
{
    /// <summary>
    /// The program's IConsoleEventService: raises each event to its subscribers.
    /// </summary>
    public class ConsoleEventService : IConsoleEventService
    {
        public event Action<string> GridHeaderPushEvent;
        public event Action<string, int> GridHeaderUpdateEvent;
        public event Action MainCodeLoaded;
        public event Action SettingsApplied;
        public event Action<string> SystemSettingsChanged;
        public event Action<string> IndicatorSquareInstallChangeEvent;
        public event Action<string> IndicatorCustomPushEvent;
        public event Action ChangeColorUI;
        public event Action<string, string, bool, int> NoticeProductChainsTrendWindow;

        public void InvokeUpdateGridHeaderEvent(string boardType, int frozenColumnCount)
        {
            GridHeaderUpdateEvent?.Invoke(boardType, frozenColumnCount);
        }

        public void InvokeChangeColorUI()
        {
            ChangeColorUI?.Invoke();
        }

        public void InvokeNoticeProductChainsTrendWindow(string market, string code, bool open, int ownerHashCode)
        {
            NoticeProductChainsTrendWindow?.Invoke(market, code, open, ownerHashCode);
        }
    }
}
