namespace Weldalio.DataVisualization.Component
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Weldalio.BusinessModule;
    using Weldalio.Bratenor;
    using Weldalio.Core;
    using Weldalio.CompositeControl;
    using Weldalio.Sdk;
    using Weldalio.Sdk.ModuleModel;
    using Weldalio.UI.Controls;
    using Weldalio.UI.StandardWindows;
    using Weldalio.Util;
    using Jalsavan.Sdk;
    using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
    using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;

    /// <summary>
    /// Provides functionality for marking securities within a data grid.
    /// </summary>
    public class MarkMenu : BaseSecurityGridMenuItem, Weldalio.Interface.IPaintGridFunction, Weldalio.Interface.IPaintGridDataProvider, Weldalio.Interface.IPaintGridContainerProvider, Weldalio.Interface.IPaintGridFunctionEventRegister
    {
        /// <summary>
        /// The check settings control.
        /// </summary>
        private CheckSettingControl _checkItem;

        public MarkMenu()
            : base("SecurityGrid.Mark", string.Empty)
        {
            this.CreateSubMenuItem();

            // Marks are read from storage each time the submenu opens, so the check control
            // reflects the current selection's stored marks.
            this.SubmenuOpened += this.OnSubmenuOpened;

            this.StaysOpenOnClick = false;
        }

        /// <summary>
        /// Occurs when a host event notification is issued.
        /// </summary>
        public event Weldalio.Interface.GridNotifyHostEventHandler NotifyHostEvent;

        #region Interface Implement

        /// <summary>
        /// Gets the component type of the mark menu.
        /// </summary>
        public Weldalio.Interface.PaintGridComponentType ComponentType
        {
            get { return Weldalio.Interface.PaintGridComponentType.FunctionMenu; }
        }

        /// <summary>
        /// Gets or sets the data provider for the grid.
        /// </summary>
        public Weldalio.Interface.IPaintGridOuterDataProvider DataProvider { get; set; }

        /// <summary>
        /// Gets or sets the container for the grid.
        /// </summary>
        public Weldalio.Interface.IPaintGridContainer Containers { get; set; }

        /// <summary>
        /// Gets or sets the list of needed grid events.
        /// </summary>
        public List<Weldalio.Interface.PaintGridEventType> NeededEvents { get; set; }

        /// <summary>
        /// Gets or sets the security grid that hosts this menu.
        /// </summary>
        public Weldalio.Interface.ISecurityGrid SecurityGrid { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether reverse notification is needed.
        /// </summary>
        public bool IsNeedReverseNotify { get; set; } = true;

        /// <summary>
        /// Handles custom events triggered by the grid.
        /// </summary>
        /// <param name="type">The event type.</param>
        /// <param name="e">The event arguments.</param>
        public void OnNotifyCustomizedEvent(Weldalio.Interface.PaintGridEventType type, Weldalio.Interface.DataGridBaseEventArgs e)
        {
        }

        /// <summary>
        /// Removes the component (required by the interface).
        /// </summary>
        public void RemoveComponent()
        {
        }
        #endregion

        /// <summary>
        /// Determines whether the menu item should be shown.
        /// </summary>
        /// <returns><c>true</c> if one or more securities are selected; otherwise, <c>false</c>.</returns>
        protected override bool ShouldShowMenuItem()
        {
            // The menu entry is hidden when nothing is selected, so the handlers below work on at
            // least one security.
            return this.SelectedSecurities.Count > 0;
        }

        /// <summary>
        /// Executes the asynchronous action for the menu item.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        protected override async Task ExecuteActionAsync()
        {
            // All work happens in the sub-item click handler, so the base action does nothing.
            await Task.CompletedTask;
        }

        /// <summary>
        /// Creates the submenu items for marking functionality.
        /// </summary>
        private void CreateSubMenuItem()
        {
            // All marking choices are hosted in a single sub-item whose header is the check
            // control. The two brush overrides make the item's own highlight and border
            // transparent, so only the control's visuals show.
            MenuItem subitem = new MenuItem();
            this._checkItem = new CheckSettingControl();
            subitem.Resources["Brush.T2"] = System.Windows.Media.Brushes.Transparent;
            subitem.Resources["Brush.L3"] = System.Windows.Media.Brushes.Transparent;
            subitem.Header = this._checkItem;
            // PreviewMouseUp is used because clicks are read from the inner target element, not
            // from the MenuItem Click event.
            subitem.PreviewMouseUp += this.OnSubItemClick;
            this.Items.Add(subitem);
        }

        /// <summary>
        /// Handles the opening of the submenu by updating mark indices.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnSubmenuOpened(object sender, RoutedEventArgs e)
        {
            if (this._checkItem != null)
            {
                // The check control is shared by the whole selection. Each pass overwrites the
                // active number and colour, so with several securities selected the control shows
                // the marks of the last one.
                foreach (Security sec in this.SelectedSecurities)
                {
                    // Update number check.
                    int marknum = SelfStockManager.instance.get_number_check(sec.ToString());
                    this._checkItem.number_check.set_active_number(marknum);

                    // Update color check.
                    marknum = SelfStockManager.instance.get_color_check(sec.ToString());
                    this._checkItem.color_check.set_active_color(marknum);
                }
            }
        }

        /// <summary>
        /// Handles the click event on a marking sub-item.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The mouse event arguments.</param>
        private void OnSubItemClick(object sender, MouseButtonEventArgs e)
        {
            // Any failure while handling a click is logged and swallowed, so a bad click never
            // propagates out of the menu handler.
            try
            {
                if (this.SecurityGrid == null)
                {
                    return;
                }

                // Widget is null when the grid is not a Widget. Mark actions still run without it,
                // while the note option then does nothing.
                Widget widget = this.SecurityGrid as Widget;

                // The element under the mouse, not the sender, tells which number, colour or text
                // entry was hit, because every entry lives inside one sub-item header.
                FrameworkElement targetElement = ((MouseButtonEventArgs)e).MouseDevice.Target as FrameworkElement;
                if (targetElement == null)
                {
                    return;
                }

                check_info info = this.GetCheckInfoFromTarget(targetElement);
                if (info == null)
                {
                    return;
                }

                this.ProcessMarkAction(info, widget);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, this.GetType().Name + ".OnSubItemClick", string.Empty);
            }
        }

        /// <summary>
        /// Retrieves check information from the target element.
        /// </summary>
        /// <param name="targetElement">The target element from which to extract check info.</param>
        /// <returns>The check information or <c>null</c> if not found.</returns>
        private check_info GetCheckInfoFromTarget(FrameworkElement targetElement)
        {
            if (targetElement is TextBlock textBlock)
            {
                // The cancel and note entries are recognised by comparing their visible text with
                // the localised resource strings. A change to either resource text or to the
                // template breaks that match.
                if (textBlock.Text == Helpers.TryFindAppStringResource("SecurityGrid.CancelMark"))
                {
                    return new check_info { m_type = check_type.mk_normal };
                }

                if (textBlock.Text == Helpers.TryFindAppStringResource("SecurityGrid.MarkText"))
                {
                    return new check_info { m_type = check_type.mk_text };
                }
            }

            // A click can land on an inner Border that has no Tag. The check info then sits on the
            // nearest Label ancestor. If no Label is found the result is null and the click is
            // ignored.
            if (targetElement is Border && targetElement.Tag == null)
            {
                targetElement = Helpers.GetNearestParentWithType<Label>(targetElement);
            }

            return targetElement?.Tag as check_info;
        }

        /// <summary>
        /// Processes the marking action based on the check information.
        /// </summary>
        /// <param name="info">The check information.</param>
        /// <param name="widget">The parent widget for sticky window display.</param>
        private void ProcessMarkAction(check_info info, Widget widget)
        {
            // The note option opens one window for the first selected security and returns early.
            // No mark is written, saved or announced for it.
            if (info.m_type == check_type.mk_text)
            {
                this.ShowStickyWindow(widget);
                return;
            }

            bool isInitFileChanged = false;
            foreach (Security security in this.SelectedSecurities)
            {
                switch (info.m_type)
                {
                    case check_type.mk_num:
                        this.ProcessNumberMark(security, info);
                        break;
                    case check_type.mk_color:
                        this.ProcessColorMark(security, info);
                        break;
                    case check_type.mk_normal:
                        this.ProcessRecoverMark(security);
                        // Only clearing marks sets this flag, so the wait files are updated once
                        // after the loop rather than once per security.
                        isInitFileChanged = true;
                        break;
                }
            }

            this.FinalizeMarkAction(info.m_type, isInitFileChanged);
        }

        /// <summary>
        /// Processes the number marking for a security.
        /// </summary>
        /// <param name="security">The security to mark.</param>
        /// <param name="info">The check information.</param>
        private void ProcessNumberMark(Security security, check_info info)
        {
            // Clicking the entry that is already current for a number mark toggles it off: the
            // mark is deleted and the check control shows no active number (-1). Any other index
            // replaces the stored mark.
            if (this._checkItem.number_check.get_cur_index() == info.m_index)
            {
                SelfStockManager.instance.delete_number_check(security.ToString(), true);
                this._checkItem.number_check.set_active_number(-1);
            }
            else
            {
                SelfStockManager.instance.set_number_check(security.ToString(), info.m_index);
            }

            BratenorControl.SendActionInPage(24970, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new[] { "标记", "数字标记", "右键" });
        }

        /// <summary>
        /// Processes the color marking for a security.
        /// </summary>
        /// <param name="security">The security to mark.</param>
        /// <param name="info">The check information.</param>
        private void ProcessColorMark(Security security, check_info info)
        {
            // Same toggle rule as number marks: picking the current colour again removes the
            // colour mark and resets the active colour to -1.
            if (this._checkItem.color_check.get_cur_index() == info.m_index)
            {
                SelfStockManager.instance.delete_color_check(security.ToString(), true);
                this._checkItem.color_check.set_active_color(-1);
            }
            else
            {
                SelfStockManager.instance.set_color_check(security.ToString(), info.m_index);
            }

            BratenorControl.SendActionInPage(24944, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new[] { "标记", "颜色标记", "右键" });
        }

        /// <summary>
        /// Processes recovery of marks for a security.
        /// </summary>
        /// <param name="security">The security to recover.</param>
        private void ProcessRecoverMark(Security security)
        {
            // Clearing removes the number mark, the colour mark and the note title for this
            // security. The false passed here differs from the true used by the single-mark
            // toggles.
            SelfStockManager.instance.delete_number_check(security.ToString(), false);
            this._checkItem.number_check.set_active_number(-1);

            SelfStockManager.instance.delete_color_check(security.ToString(), false);
            this._checkItem.color_check.set_active_color(-1);

            StickyHelper.DeleteNoteSecuritySpareTitle(security, false);

            BratenorControl.SendActionInPage(24890, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new[] { "标记", "取消标记", "右键" });
        }

        /// <summary>
        /// Finalizes the mark action by updating UI and notifying changes.
        /// </summary>
        /// <param name="markType">The check type.</param>
        /// <param name="isInitFileChanged">Indicates whether the initialization file has changed.</param>
        private void FinalizeMarkAction(check_type markType, bool isInitFileChanged)
        {
            // Only a colour change triggers the colour UI refresh. Number marks and clearing skip
            // it.
            if (markType == check_type.mk_color)
            {
                // Change color.
                AppService.GetService<Weldalio.Interface.Rpc.IConsoleEventService>().InvokeChangeColorUI();
            }

            if (isInitFileChanged)
            {
                StickyHelper.update_wait_files();
            }

            // Marks are saved before other parts are told, so listeners that react to
            // NotifyMarkChanged or the host event find the stored state already updated.
            SelfStockManager.instance.save();
            AppService.GetService<ISelfStockFun>().NotifyMarkChanged();

            // The host receives the full selection with index -1.
            this.NotifyHostEvent?.Invoke(Weldalio.Interface.PaintGridEventType.SelfStockMarkChange, 
                                         null, 
                                         new Weldalio.Interface.SelectedSecuritiesArgs(this.SelectedSecurities, -1));
        }

        // Shows the note-taking window.
        private void ShowStickyWindow(Widget widget)
        {
            // Nothing opens without a host widget or a selection. With an empty selection
            // FirstOrDefault gives null, which the overload below rejects.
            if (widget == null || this.SelectedSecurities == null) return;

            this.ShowStickyWindow(widget.GetOwnerWindow(), this.SelectedSecurities.FirstOrDefault());

            // Statistics.
            BratenorControl.SendActionInPage(24945, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new[] { "文字标记", "右键" });
        }

        // Displays the note window.
        internal void ShowStickyWindow(LayoutWindow ownerWindow, Security sec)
        {
            // Null or bad securities open no window.
            if (Security.IsNullOrBad(sec)) return;

            // Multiple notes for one stock are not allowed.
            if (Weldalio.Sdk.Helpers.ShowedWeldalioWindows.Any(q => (Security)q.Tag == sec)) return;

            WeldalioWindow noteWindow = this.CreateStickyWindow(ownerWindow);
            Widget stickyNote = this.CreateStickyNoteWidget(sec);
            this.ConfigureWindowEvents(noteWindow, stickyNote, ownerWindow, sec);

            noteWindow.Content = stickyNote;
            noteWindow.Show();
        }

        // Creates the sticky window.
        private WeldalioWindow CreateStickyWindow(LayoutWindow ownerWindow)
        {
            // EnableEscapeQuit lets Escape close the window. That close goes through the Closing
            // handler and its unsaved-edits prompt.
            WeldalioWindow window = new WeldalioWindow(true, false);
            window.EnableEscapeQuit();

            window.Owner = ownerWindow;
            window.SetResourceReference(Window.TitleProperty, "Common.Module.MyNotes");
            window.Width = 500;
            window.Height = 360;
            // The note is centred on the screen rather than on the owner, but remains owned by the
            // owner window.
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            return window;
        }

        // Creates a sticky note widget for the given security.
        private Widget CreateStickyNoteWidget(Security sec)
        {
            Widget stickyNote = ModuleHost.CreateWidget(WidgetKeys.StickyNotes, null);
            stickyNote.Tag = sec;
            // The widget is added to the shared list before the window is shown. The Closing
            // handler takes it out again, and ShowStickyWindow uses that list to refuse a second
            // note for the same security.
            Weldalio.Sdk.Helpers.ShowedWeldalioWindows.Add(stickyNote);

            return stickyNote;
        }

        // Wires up loaded and closing events for the sticky window.
        private void ConfigureWindowEvents(WeldalioWindow noteWindow, Widget stickyNote, LayoutWindow ownerWindow, Security sec)
        {
            // The security is handed to the note only after the window has loaded, and the title
            // is formatted with an empty string as its argument.
            noteWindow.Loaded += (sender, e) =>
            {
                (stickyNote as Weldalio.Sdk.ModuleModel.ISecuritySettable).Security = sec;
                noteWindow.SetTitleContent(string.Format(Weldalio.Sdk.Helpers.StickyNotesTitle, string.Empty));
            };

            noteWindow.Closing += (s, e) =>
            {
                this.HandleWindowClosing(noteWindow, stickyNote, ownerWindow);
            };

            try
            {
                // The note's inner control is reached through the widget's child and content. If
                // that control does not implement ICloseWindow, no close callback is wired, and a
                // cast failure is only logged.
                if ((stickyNote.Child as UserControl)?.Content is Weldalio.Sdk.ModuleModel.ICloseWindow userControl)
                {
                    userControl.CloseWindow += (isClose) =>
                    {
                        this.HandleNoteClose(isClose, sec);
                    };
                }
            }
            catch (Exception ex)
            {
                Weldalio.Util.APMLogger.AddQuoteExceptionAndLocal(ex, this.GetType().Name + ".ConfigureWindowEvents", string.Empty);
            }
        }

        // Handles the logic when the note window is about to close.
        private void HandleWindowClosing(WeldalioWindow noteWindow, Widget stickyNote, LayoutWindow ownerWindow)
        {
            // Clear cached reference.
            if (Weldalio.Sdk.Helpers.ShowedWeldalioWindows.Any(q => (Security)q.Tag == (Security)(noteWindow.Content as Widget).Tag))
            {
                Weldalio.Sdk.Helpers.ShowedWeldalioWindows.Remove(noteWindow.Content as Widget);
            }

            // When closed via the X or Escape key, confirm if there are unsaved edits.
            if (noteWindow.Tag == null || (string)noteWindow.Tag != "IsConfirm")
            {
                Weldalio.Sdk.ModuleModel.ICloseWindow closeWindow = (stickyNote.Child as UserControl)?.Content as Weldalio.Sdk.ModuleModel.ICloseWindow;
                if (closeWindow != null && closeWindow.GetIsTip() && Weldalio.Sdk.Helpers.TipIsClose("Common.Tip.MyNotes.IsNeedSave") == true)
                {
                    // Tag is set before saving so later code can tell that the note was saved
                    // through this prompt.
                    noteWindow.Tag = "true";
                    closeWindow.SaveNote(stickyNote);
                }
            }
        }

        // Handles the note window close event.
        private void HandleNoteClose(bool isClose, Security sec)
        {
            try
            {
                if (isClose)
                {
                    // If the sticky note has content, update the mark.
                    if (StickyHelper.IsWriteContent(Weldalio.Sdk.Helpers.GetCurUserName(), sec))
                    {
                        // When the note has content, the number mark is set to -1 for this
                        // security and listeners are told. The grid is refreshed on every close
                        // with isClose true, even without content.
                        SelfStockManager.instance.set_number_check(sec.ToString(), -1);
                        AppService.GetService<ISelfStockFun>().NotifyMarkChanged();
                    }

                    this.NotifyHostEvent?.Invoke(Weldalio.Interface.PaintGridEventType.RefreshGrid, null, null);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, this.GetType().Name + ".HandleNoteClose", string.Empty);
            }
        }
    }
}
