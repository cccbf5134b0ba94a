/*
 * Opens the dialogs for adding a stock warning and for setting the local notice style, and checks
 * whether a local warning has fired. OpenAddWarnDialog sends cloud-market securities to the shared
 * warning manager window. Other securities get a modal add dialog built around
 * LocalAddWarnControl. SetNoticeStyleDialog shows a modal style dialog whose OK button asks the
 * warning manager service to save result data to JSON. GetIsWarning scans the local warning
 * results for a red-bell entry that matches the given warning. Each method resolves
 * IWarnManagerService through AppService with the null-forgiving operator, so the service is
 * assumed to be registered.
 */
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Interface.Rpc;
using Weldalio.Sdk;
using Weldalio.Sdk.Warn;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;

namespace Weldalio.CompositeControl
{
    public class WarnControlManager
    {
        public static void OpenAddWarnDialog(Security sec, RealtimeReplyData replay, bool main_textbox_is_able = true, Window ownerWindow = null)
        {
            // Cloud markets skip the local dialog and open the shared window on its add page; sec,
            // replay, the textbox flag and the owner are not passed on.
            if (WarnHelper.IsCloudMarket(sec.Market))
            {
                AppService.GetService<IWarnManagerService>()!.ShowWarnWindow(new OpenWarnWindowArg
                {
                    OpenAddWindow = true,
                    SelectedPage = WarnPage.SetWarn,
                    FromType = WarnFromType.LocalCode
                });
            }
            else
            {
                OpenLocalAddWarnDialog(sec, replay, main_textbox_is_able, ownerWindow);
            }

        }


        private static void OpenLocalAddWarnDialog(Security sec, RealtimeReplyData replay, bool main_textbox_is_able, Window ownerWindow)
        {
            var add_window = new WeldalioWindow(false, false) { Height = 400, Width = 460, Title = Helpers.TryFindAppStringResource("Common.StockWarningLocal") };
            // With no owner given, the main window becomes owner, and CenterOwner then centres the
            // dialog over it.
            add_window.Owner = (ownerWindow == null) ? Application.Current.MainWindow : ownerWindow;
            add_window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            add_window.ResizeMode = ResizeMode.NoResize;
            add_window.BorderThickness = new Thickness(1);
            add_window.EnableEscapeQuit();

            var addWarnControl = new LocalAddWarnControl();
            addWarnControl.OwnerWindow = add_window;

            // The control is filled with data before it is set as the window content.
            addWarnControl.InitAddDialogData(replay, sec);

            add_window.Content = addWarnControl;
            add_window.HideMaxAndMinBtn();
            add_window.Loaded += (object sender1, RoutedEventArgs e1) =>
            {
                add_window.SetTitleContent(Helpers.TryFindAppStringResource("Common.StockWarningLocal"));
                add_window.PreviewMouseDown += delegate (object sender, System.Windows.Input.MouseButtonEventArgs e)
                {
                    // Any mouse press in the window rewrites the textbox from its WarnTag. For
                    // example, code "ABC" and name "Foo" give "ABC Foo", while DIY arbitrage
                    // markets show only "Foo". If the Tag is not a WarnTag, the text is left as it
                    // is, but focus still moves to the content.
                    var warnTag = addWarnControl.MainTextbox.Tag as WarnTag;
                    if (warnTag != null)
                    {
                        string text = warnTag.WarnSecurity.Code?.ToString() + " " + warnTag.Name;

                        if (sec.Market.IsDiyArbitrageMarket())
                        {
                            text = warnTag.Name;
                        }
                        addWarnControl.MainTextbox.Text = text;
                    }
                    (add_window.Content as UIElement)?.Focus();
                };
                // False means modify mode: the textbox is locked and the modify title replaces the
                // title set just above.
                if (!main_textbox_is_able)
                {
                    addWarnControl.MainTextbox.IsEnabled = false;
                    add_window.SetTitleContentByKey("StockWarn.WarnModify");
                }
                else
                {
                    addWarnControl.MainTextbox.IsEnabled = true;
                }
            };
            // On close, the owner is moved back to the main window if it is another window, and
            // the content is detached from the window.
            add_window.Closed += delegate
            {
                if (add_window.Owner != null)
                {
                    if (add_window.Owner != Application.Current.MainWindow)
                    {
                        add_window.Owner = Application.Current.MainWindow;
                    }
                }
                add_window.Content = null;
                add_window = null;
            };
            // ShowDialog blocks, so the public caller returns only after this dialog closes.
            add_window.ShowDialog();
        }



        public static void SetNoticeStyleDialog(WeldalioWindow ownerWindow, WarnDataModel? warnData = null)
        {
            var ok_btn = new OkButton();
            var cancel_btn = new DialogButton("Common.DialogCancel");

            ok_btn.Height = 28;
            cancel_btn.Height = 28;
            var set_window = new WeldalioWindow(false, false) { Height = 280, Width = 415, Title = Helpers.TryFindAppStringResource("Common.StockWarningLocal") };
            // These same button instances receive the Click handlers below.
            set_window.Content = new LocalWarnStyleControl(ok_btn, cancel_btn, warnData);
            set_window.ResizeMode = ResizeMode.NoResize;
            if (warnData != null)
            {
                set_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            else
            {
                // Without warnData, the dialog is placed at the bottom of the owner and centred
                // across it, using 280 and 415 as the dialog size. For example, an owner with Top
                // 100, Height 800, Left 0 and Width 1215 gives Top 620 and Left 400.
                set_window.WindowStartupLocation = WindowStartupLocation.Manual;
                set_window.Top = ownerWindow.Height - 280 + ownerWindow.Top;
                set_window.Left = (ownerWindow.Width - 415) / 2 + ownerWindow.Left;
            }

            set_window.ResizeMode = ResizeMode.NoResize;
            set_window.BorderThickness = new Thickness(1);
            set_window.EnableEscapeQuit();
            set_window.Owner = ownerWindow;
            set_window.HideMaxAndMinBtn();
            set_window.Loaded += (object sender1, RoutedEventArgs e1) =>
            {
                set_window.SetTitleContentByKey("StockWarn.WarnModeLocal");
            };
            // OK closes the dialog and then saves; Cancel only closes it.
            ok_btn.Click += (object sender, RoutedEventArgs e) =>
            {
                set_window.Close();
                AppService.GetService<IWarnManagerService>()!.SaveResultDataListToJson();
            };
            cancel_btn.Click += (object sender, RoutedEventArgs e) =>
            {
                set_window.Close();
            };
            set_window.ShowDialog();
        }

        public static bool GetIsWarning(WarnDataModel warnData)
        {
            var resultDataList = AppService.GetService<IWarnManagerService>()!.GetWarnResultDataList(WarnType.LocalWarn);
            // Fetches only LocalWarn results; an empty list yields false.
            var dataList = resultDataList.ToModelList();
            foreach (var item in dataList)
            {
                // All five conditions must hold on a single item. Code and market are compared as
                // strings, and warn_type is mapped to a result type through WarnResultMap.
                if (item.StockCode.Equals(warnData.security.Code!.ToString()) &&
                    item.Stockmarket.Equals(warnData.security.Market.ToString()) &&
                    item.ResultType == WarnHelper.WarnResultMap[warnData.warn_type] &&
                    item.comment.Equals(warnData.comment) &&
                    item.BellType == ImageType.RedBell)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
