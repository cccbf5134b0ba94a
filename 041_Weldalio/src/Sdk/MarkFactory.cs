/*
 * Builds two windows used for security marks. CreateMarkManager returns a fixed-size dialog owned
 * by the main window that hosts a MarkManager, without showing it. The dialog closes on Esc,
 * disposes the manager once it is closed, and sends an action report each time it becomes visible.
 * ShowStickyWindow opens at most one sticky-note window per security. It tracks the note widget in
 * Helpers.ShowedWeldalioWindows from creation until closing, and it can intercept closing to offer
 * a save first.
 */
using Weldalio.Core;
using Weldalio.Model;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 创建关于标记视窗
    /// </summary>
    public class MarkFactory : Context<MarkFactory>
    {
        public WeldalioWindow CreateMarkManager()
        {
            WeldalioWindow markManagerWindow = new WeldalioWindow(false, false)
            {
                Name = "MarkManageWindow",
                Width = 680,
                Height = 500,
                Padding = new Thickness(0),
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Owner = Application.Current.MainWindow
            };
            MarkManager manager = new MarkManager();
            markManagerWindow.Content = manager;
            markManagerWindow.EscCloseWindowEvent += (sender, e) =>
            {
                markManagerWindow.Close();
            };
            markManagerWindow.Loaded += (sender, e) =>
            {
                // The buttons are hidden after loading. Together with ResizeMode.NoResize above,
                // this leaves the dialog with a fixed size and only a close action.
                markManagerWindow.MaximizeButton.Visibility = Visibility.Collapsed;
                markManagerWindow.MinimizeButton.Visibility = Visibility.Collapsed;
            };
            markManagerWindow.Closed += (sender, e) =>
            {
                // Disposing on Closed ties the manager's lifetime to this window. A closed WPF
                // window cannot be shown again, so every use needs a fresh call.
                manager.Dispose();
            };
            // IsVisibleChanged fires on both show and hide; this report is sent only when the
            // window becomes visible.
            // Reporting errors are swallowed so they never affect the window.
            markManagerWindow.IsVisibleChanged += (sender, e) =>
            {
                if (!(bool)e.NewValue) return;
                //Dna上报 
                try
                {
                    // Reports only when the level-0 entry of the current path has a first
                    // navigation node. That node's display name becomes the report's first label.
                    if (BratenorData.FirstNavigationPathNodes.TryGetValue(BratenorData.GetCurPath(0), out Info firstNode))
                    {
                        WeldalioBratenor.Current.SendActionNew(25289, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown,
                            firstNode.DisplayName, "右键菜单", "标记", "管理标记");
                    }
                }
                catch (Exception) { }
            };
            // The title comes from a resource key, and the window is returned unshown, so the
            // caller decides when to show it.
            markManagerWindow.SetTitleContentByKey("SecurityGrid.MarkManager");
            return markManagerWindow;
        }

        /// <summary>
        /// 创建便签
        /// </summary>
        /// <returns></returns>
        public WeldalioWindow ShowStickyWindow(Security security, string titleKey, Window owner)
        {
            //避免产生多个关于当前证券的便签备注弹窗
            if (security.IsNullOrBad() || Helpers.ShowedWeldalioWindows.Any(q => (Security)q.Tag == security)) return null;
            // Duplicate detection relies on the widget, not this window, carrying the security in
            // Tag and being listed in ShowedWeldalioWindows.
            var noteWindow = new WeldalioWindow(true, false)
            {
                Width = 520,
                Height = 360,
                Owner = owner,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            noteWindow.EnableEscapeQuit();
            noteWindow.SetResourceReference(Window.TitleProperty, titleKey);
            // The widget, not the window, is the entry placed in the shown list. It is added
            // before the window opens, so a second call for the same security returns null at
            // once.
            var stickyNote = ModuleHost.CreateWidget(WidgetKeys.StickyNotes);
            stickyNote.Tag = security;
            Helpers.ShowedWeldalioWindows.Add(stickyNote);
            noteWindow.Loaded += (sender, e) =>
            {
                (stickyNote as ISecuritySettable).Security = security;
                // The security reaches the widget only after the window loads. The title is the
                // sticky-notes format filled with an empty string.
                noteWindow.SetTitleContent(string.Format(Helpers.StickyNotesTitle, string.Empty));
            };
            // Declared before it is assigned, so the lambda can refer to itself and detach before
            // closing again.
            CancelEventHandler closingHandler = null;
            closingHandler += async (s, e) =>
            {
                // A window Tag of "IsConfirm" skips the save prompt. Otherwise the prompt appears
                // only when the content's GetIsTip returns true.
                if (noteWindow.Tag == null || noteWindow.Tag as string != "IsConfirm")
                {
                    var uc = (stickyNote as System.Windows.Controls.Decorator).Child as System.Windows.Controls.UserControl;
                    //请求保存 Tip 有指定值则修改为不在提示，如果单次弹出的保存提示被取消了，窗体就不会关闭。
                    var content = uc.Content as ICloseWindow;
                    if (content.GetIsTip())
                    {
                        var result = Helpers.TipIsClose("Common.Tip.MyNotes.IsNeedSave");
                        if (result == true)
                        {
                            noteWindow.Tag = "true";
                            // When the answer is true, this close is cancelled, the window is
                            // disabled and the note is saved. Close then runs again later on the
                            // dispatcher with this handler already removed, so that second close
                            // is not intercepted.
                            e.Cancel = true;
                            noteWindow.IsEnabled = false;
                            content.SaveNote(stickyNote);
                            noteWindow.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                noteWindow.Closing -= closingHandler;
                                noteWindow.Close();
                            }));
                        }
                    }
                }
                // Runs on every pass through the handler, including the one that cancels the
                // close, so the widget leaves the shown list at the first closing attempt.
                Helpers.ShowedWeldalioWindows.Remove((noteWindow.Content as Widget));
            };
            noteWindow.Closing += closingHandler;
            noteWindow.Content = stickyNote;
            noteWindow.Show();
            // Returns the shown window. Above, null is returned instead when the security is bad
            // or already has a note window open.
            return noteWindow;
        }
    }
}
