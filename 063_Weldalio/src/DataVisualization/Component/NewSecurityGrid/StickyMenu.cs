/*
 * Supplies a grid context-menu item that opens a note window for one security. The security comes
 * either from OnNotifyContextMenuOpening, which stores the first selected security before a click,
 * or from OnNotifyCustomizedEvent, which reads the data provider's current selection when the grid
 * sends NeedReverseNotifyCustomerEvent. ShowStickyWindow builds the window around a StickyNotes
 * widget and tracks that widget in CommonHelpers.ShowedWeldalioWindows, so one security gets at
 * most one open window. Closing the window removes it from that list and may prompt to save. The
 * note's CloseWindow callback adjusts a counter and asks the host to mark the chart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Flight.Sdk.DataModels;
using Weldalio.BusinessModule;
using Weldalio.CompositeControl;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.UI.StandardWindows;
using Weldalio.Util;
using Jalsavan.Sdk;
using Weldalio.Bratenor;

namespace Weldalio.DataVisualization.Component.NewSecurityGrid
{
    /// <summary>
    /// 股市便签。
    /// </summary>
    internal class StickyMenu : MenuItem, IPaintGridMenuItem, IPaintGridFunction
    {
        #region Properties
        private string _headerTextKey = "Common.Module.MyNotesFuture";
        /// <summary>
        /// Each assignment also updates the displayed header through SetHeaderText, which is why
        /// the constructor reassigns the default.
        /// </summary>
        public string HeaderTextKey
        {
            get { return this._headerTextKey; }
            set
            {
                this._headerTextKey = value;
                this.SetHeaderText(value);
            }
        }
        public PaintGridComponentType ComponentType
        {
            get { return PaintGridComponentType.ListenerAndFunction; }
        }
        public IPaintGridOuterDataProvider DataProvider { get; set; }
        public IPaintGridContainer Containers { get; set; }
        public List<PaintGridEventType> NeededEvents { get; set; }
        public ISecurityGrid SecurityGrid { get; set; }
        #endregion

        #region Fields
        /// <summary>
        /// Starts as BadSecurity so that ShowStickyWindow returns early until a selection has been
        /// recorded.
        /// </summary>
        internal Security SelectedSecurity = Security.BadSecurity;
        #endregion

        #region Constructor
        public StickyMenu()
        {
            this.HeaderTextKey = this._headerTextKey;
            this.NeededEvents = new List<PaintGridEventType>();
            // The only event type handled in OnNotifyCustomizedEvent.
            this.NeededEvents.Add(PaintGridEventType.NeedReverseNotifyCustomerEvent);
            this.Click += this.StickyMenu_Click;
        }
        #endregion

        #region Implementations
        public bool IsNeedReverseNotify { get; set; } = true;//CS_DataGrid_Feature-5105保留
        public event GridNotifyHostEventHandler NotifyHostEvent;

        public void OnNotifyContextMenuOpening(List<Security> selectedSecurities, Block block)
        {
            // Keeps only the first selected security; an empty list yields null.
            this.SelectedSecurity = selectedSecurities.FirstOrDefault();
        }

        /// <summary>
        /// 我的便签菜单处理事件
        /// </summary>
        private void StickyMenu_Click(object sender, RoutedEventArgs e)
        {
            #region 打开"我的便签"窗口
            // The owner window is taken from the grid, cast to Widget.
            var _ownerWindow = (this.SecurityGrid as Widget).GetOwnerWindow();

            this.ShowStickyWindow(_ownerWindow);
            #endregion


            BratenorControl.SendActionInPage(24945, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "股市便签", "右键");
        }

        /// <summary>
        /// 我的便签菜单处理事件
        /// </summary>
        internal void ShowStickyWindow(LayoutWindow _ownerWindow)
        {
            // Nothing opens without a selected security that passes this check.
            if (this.SelectedSecurity.IsNullOrBad())
                return;

            // The window and the note widget are created before the duplicate check below, and
            // both are dropped unused when that check returns.
            var noteWindow = new WeldalioWindow(true, false);
            noteWindow.EnableEscapeQuit();

            noteWindow.Owner = _ownerWindow;
            noteWindow.SetResourceReference(WeldalioWindow.TitleProperty, "Common.Module.MyNotes");
            noteWindow.Width = 500;
            noteWindow.Height = 360;
            noteWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            var stickyNote = ModuleHost.CreateWidget(WidgetKeys.StickyNotes);
            // At most one note window per security: a security already in ShowedWeldalioWindows is
            // not opened again.
            if (CommonHelpers.ShowedWeldalioWindows.Any(z => (Security)z.Tag == this.SelectedSecurity))
                return;

            // The tag ties the widget to its security: the duplicate check, the Closing handler
            // and the CloseWindow callback all read it.
            stickyNote.Tag = this.SelectedSecurity;
            CommonHelpers.ShowedWeldalioWindows.Add(stickyNote);
            // The security is handed to the note widget only once the window has loaded, and the
            // title format receives an empty string.
            noteWindow.Loaded += (sender1, e1) =>
            {
                (stickyNote as ISecuritySettable).security = this.SelectedSecurity;
                noteWindow.SetTitleContent(String.Format(Helpers.StickyNotesTitle, String.Empty));
            };

            noteWindow.Closing += (s, e) =>
            {

                // Removing the widget from the open-window list lets the same security be opened
                // again later.
                if (CommonHelpers.ShowedWeldalioWindows.Any(q => (Security)q.Tag == (Security)(noteWindow.Content as Widget).Tag))
                {
                    CommonHelpers.ShowedWeldalioWindows.Remove(noteWindow.Content as Widget);
                }
                // A window tagged IsConfirm closes without a save prompt. Otherwise the user is
                // asked only when the note's GetIsTip returns true, and an OK answer tags the
                // window and saves the note.
                if (noteWindow.Tag == null || (string)noteWindow.Tag != "IsConfirm")
                {
                    if ((((stickyNote as Widget).Child as UserControl).Content as ICloseWindow).GetIsTip()
                        && Helpers.TipIsClose("Common.Tip.MyNotes.IsNeedSave", _ownerWindow) == StandardDialogResult.OK)
                    {
                        noteWindow.Tag = "true";
                        (((stickyNote as Widget).Child as UserControl).Content as ICloseWindow).SaveNote(stickyNote);
                    }
                }
            };
            // A failure while reaching the note's ICloseWindow or subscribing to it is logged, and
            // the window is still shown afterwards.
            try
            {
                (((stickyNote as Widget).Child as UserControl).Content as ICloseWindow).CloseWindow += (IsClose) =>
                {
                    try
                    {
                        if (IsClose)
                        {
                            // Uses the security the note was opened for, carried in its tag.
                            var security = (Security)stickyNote.Tag;
                            // When the note has written content for the current user, the counter
                            // for that security's string is set with -1.
                            if (StickyHelper.IsWriteContent(Helpers.GetCurUserName(), security))
                                SelfStockManager.instance.set_number_check(security.ToString(), -1);
                            // The chart-mark request carries the grid's current first selected
                            // security, which may differ from the security the note was opened
                            // for.
                            this.NotifyHostEvent?.Invoke(PaintGridEventType.AddMarkDotOnChartView,
                                    null,
                                    new RequestSecuritiesArgs()
                                    {
                                        SelectedSecurity = this.DataProvider.SelectedSecurities.FirstOrDefault()
                                    });
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Quote.LogError(ex.ToString());
                    }
                };
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
            }
            // Content is set after the handlers are wired, and the Closing handler reads the
            // widget back from Content.
            noteWindow.Content = stickyNote;

            noteWindow.Show();
        }
        

        public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
        {
            // Reads the selection from the data provider at event time instead of using the value
            // saved when the menu opened; skipped when no provider is set.
            if (type == PaintGridEventType.NeedReverseNotifyCustomerEvent && this.DataProvider != null)
            {
                this.SelectedSecurity = this.DataProvider.SelectedSecurities.FirstOrDefault();
                var _ownerWindow = (this.SecurityGrid as Widget).GetOwnerWindow();

                this.ShowStickyWindow(_ownerWindow);
                BratenorControl.SendActionInPage(24945, new BratenorKeyInput() { Alt_press = true, Key_value = 113 /* F2 */ }, BratenorMouseInput.NoneMouse, "股市便签", "快捷键");
            }
        }

        public void RegistComponent()
        {
        }

        public void RemoveComponent() { }
        #endregion
    }

}
