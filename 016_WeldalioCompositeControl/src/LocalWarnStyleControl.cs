/*
 * Builds a panel of warning-mode checkboxes (pop window, alert, continuous monitoring tip, early
 * warning) with a centered row below holding the caller's confirm and cancel buttons. Each
 * checkbox starts from the given warn record's own mode dictionary, or from
 * WarnManager.Last_WarnModeMap when no record is passed. Clicking confirm writes the ticks back:
 * into the record, its mode string and the warn manager service when a record exists, and in every
 * case into the shared last-used map. The early-warning checkbox, the mobile label and two usage
 * tips are created collapsed.
 */
using Weldalio.Interface;
using Weldalio.Interface.Rpc;
using Weldalio.Sdk;
using Weldalio.Sdk.Warn;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;
using WarnHelper = Weldalio.Sdk.Warn.WarnHelper;
namespace Weldalio.CompositeControl;

public class LocalWarnStyleControl : DockPanel
{
    public LocalWarnStyleControl(Button yesbtn, Button cancelbtn, WarnDataModel? warnData = null)
    {
        // With LastChildFill off, the bottom-docked button panel keeps its natural height instead
        // of stretching over the space left by the top section.
        LastChildFill = false;
        Margin = new Thickness(15, 10, 15, 10);
        var dockwarntype = new DockPanel { LastChildFill = false, Height = 190, };
        dockwarntype.SetBackgroundKey(BrushKeys.F2);
        var labelwarntype = new Label().SetContentKey("StockWarn.PCWarn");

        // The dictionaries are read by indexer, so the chosen one must already hold each of the
        // four WarnMode keys.
        var isPopWindow = MakeWarnModeItem(warnData == null ? WarnManager.Last_WarnModeMap[WarnMode.PopWindow] : warnData.WarnModedic[WarnMode.PopWindow], Helpers.TryFindAppStringResource("StockWarn.WarnMode.PopWindow"));
        var isVoice = MakeWarnModeItem(warnData == null ? WarnManager.Last_WarnModeMap[WarnMode.Alert] : warnData.WarnModedic[WarnMode.Alert], Helpers.TryFindAppStringResource("StockWarn.WarnMode.Alert"));
        var isPokestock = MakeWarnModeItem(warnData == null ? WarnManager.Last_WarnModeMap[WarnMode.ContinuousMonitTip] : warnData.WarnModedic[WarnMode.ContinuousMonitTip], Helpers.TryFindAppStringResource("StockWarn.WarnMode.ContinuousMonitTip"));
        isPopWindow.Margin = new Thickness(0, 0, 0, 0);
        isVoice.Margin = new Thickness(0, 0, 0, 0);
        isPokestock.Margin = new Thickness(0, 0, 0, 0);

        var labelmobilewarn = new Label { Visibility = Visibility.Collapsed }.SetContentKey("StockWarn.MobileWarn");
        var ismobileWarn = MakeWarnModeItem(warnData == null ? WarnManager.Last_WarnModeMap[WarnMode.EarlyWaring] : warnData.WarnModedic[WarnMode.EarlyWaring], Helpers.TryFindAppStringResource("StockWarn.WarnMode.EarlyWaring"));
        ismobileWarn.Margin = new Thickness(0, 0, 0, 0);
        var usagemsg1 = new TextBlock
        {
            Margin = new Thickness(0, 5, 0, 0), TextWrapping = TextWrapping.Wrap
        }.SetUIText("StockWarn.UsageTip1");
        var usagemsg2 = new TextBlock
        {
            Margin = new Thickness(28, 5, 0, 0), Visibility = Visibility.Collapsed
        }.SetUIText("StockWarn.UsageTip2");
        var usagemsg3 = new TextBlock
        {
            Margin = new Thickness(28, 5, 0, 0), Visibility = Visibility.Collapsed
        }.SetUIText("StockWarn.UsageTip3");
        var buttonpanel = new DockPanel { HorizontalAlignment = HorizontalAlignment.Center };
        // Every child of dockwarntype is docked Top, so they stack in the order they are added
        // below.
        DockPanel.SetDock(dockwarntype, Dock.Top);
        DockPanel.SetDock(buttonpanel, Dock.Bottom);
        DockPanel.SetDock(labelwarntype, Dock.Top); DockPanel.SetDock(isPopWindow, Dock.Top);
        DockPanel.SetDock(isVoice, Dock.Top); DockPanel.SetDock(isPokestock, Dock.Top);
        DockPanel.SetDock(labelmobilewarn, Dock.Top); DockPanel.SetDock(ismobileWarn, Dock.Top);
        DockPanel.SetDock(usagemsg1, Dock.Top); DockPanel.SetDock(usagemsg2, Dock.Top);
        DockPanel.SetDock(usagemsg3, Dock.Top);
        dockwarntype.Children.Add(labelwarntype);
        dockwarntype.Children.Add(isPopWindow);
        dockwarntype.Children.Add(isVoice);
        dockwarntype.Children.Add(isPokestock);
        dockwarntype.Children.Add(labelmobilewarn);
        dockwarntype.Children.Add(ismobileWarn);
        dockwarntype.Children.Add(usagemsg1);
        dockwarntype.Children.Add(usagemsg2);
        dockwarntype.Children.Add(usagemsg3);
        Children.Add(dockwarntype);
        Children.Add(buttonpanel);
        // The handler only saves state. Closing the host is left to whoever owns the buttons.
        yesbtn.Click += (sender, e) =>
        {
            if (warnData != null)
            {
                // IsChecked is a nullable bool, so comparing with true turns an indeterminate
                // state into false.
                warnData.WarnModedic[WarnMode.PopWindow] = isPopWindow.IsChecked == true;
                warnData.WarnModedic[WarnMode.Alert] = isVoice.IsChecked == true;
                warnData.WarnModedic[WarnMode.ContinuousMonitTip] = isPokestock.IsChecked == true;
                warnData.WarnModedic[WarnMode.EarlyWaring] = ismobileWarn.IsChecked == true;
                var isOpen = string.Empty;
                if (warnData.WarnStatus == WarnStatus.Open)
                {
                    isOpen = "1";
                }
                else
                {
                    isOpen = "0";
                }

                // The fields are joined in a fixed order: continuous tip, pop window, alert, open
                // flag, AlertVoice, early warning. For example, an Open record puts "1" in the
                // fourth field.
                warnData.mode = WarnHelper.WarnModeJsonMap[warnData.WarnModedic[WarnMode.ContinuousMonitTip]] + "," + WarnHelper.WarnModeJsonMap[warnData.WarnModedic[WarnMode.PopWindow]] + "," + WarnHelper.WarnModeJsonMap[warnData.WarnModedic[WarnMode.Alert]] + "," + isOpen + "," + warnData.AlertVoice + "," + WarnHelper.WarnModeJsonMap[warnData.WarnModedic[WarnMode.EarlyWaring]];
                // This runs after the mode string is rebuilt, so the DTO carries the new string
                // along with the updated dictionary.
                AppService.GetService<IWarnManagerService>().UpdateWarnData(warnData.ToDto());
            }
            // This runs even when no record was given, so the next panel created without a record
            // starts from these choices.
            WarnManager.Last_WarnModeMap[WarnMode.PopWindow] = isPopWindow.IsChecked == true;
            WarnManager.Last_WarnModeMap[WarnMode.Alert] = isVoice.IsChecked == true;
            WarnManager.Last_WarnModeMap[WarnMode.ContinuousMonitTip] = isPokestock.IsChecked == true;
            WarnManager.Last_WarnModeMap[WarnMode.EarlyWaring] = ismobileWarn.IsChecked == true;
        };
        // Both buttons dock Left in add order, so confirm sits on the left and the margin leaves a
        // 100-unit gap before cancel.
        cancelbtn.Margin = new Thickness(100, 0, 0, 0);
        DockPanel.SetDock(yesbtn, Dock.Left);
        DockPanel.SetDock(cancelbtn, Dock.Left);
        buttonpanel.Children.Add(yesbtn);
        buttonpanel.Children.Add(cancelbtn);
    }

    private static CheckBox MakeWarnModeItem(bool ischecked, string header)
    {
        var isCheckForeugh = new CheckBox
        {
            Focusable = false,
            Margin = new Thickness(0, 0, 0, 0),
            IsChecked = ischecked,
            Content = header,
            Height = 25,
        };
        // The checkbox is matched by its caption text, so the collapse depends on the
        // early-warning resource string differing from the other three captions.
        if (header.Equals(Helpers.TryFindAppStringResource("StockWarn.WarnMode.EarlyWaring")))
        {
            isCheckForeugh.Visibility = Visibility.Collapsed;
        }
        return isCheckForeugh;
    }
}
