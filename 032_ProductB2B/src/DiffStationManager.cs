/*
 * Shows the B2B trade instance's DiffStation text once, in an OK message box posted to the UI
 * dispatcher.
 */
using Weldalio.Util;
using Weldalio.Sdk;
using System.Windows;

namespace Product.B2B;

public class DiffStationManager : Singleton<DiffStationManager>
{
    public bool IsDiffStationPopuped { get; set; }

    public void PopupDiffStationInfo()
    {
        if (IsDiffStationPopuped) return;
        // Set before checking the text, so an empty station also blocks later popups.
        IsDiffStationPopuped = true;
        var station = (Weldalio.Sdk.trader_instance.instance as TradeInstanceB2B)?.DiffStation;
        if (string.IsNullOrWhiteSpace(station)) return;
        Application.Current.Dispatcher.BeginInvoke(() => { Utility.Instance.ShowOKMessage(station, "我知道了", "提示"); });
    }
}
