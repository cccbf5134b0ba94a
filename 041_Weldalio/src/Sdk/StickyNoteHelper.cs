/*
 * Opens a non-modal sticky-note window for a security, allowing only one per security by tracking
 * shown widgets in the shared Helpers.ShowedWeldalioWindows list. ShowStickyWindow builds the
 * window, creates and registers the sticky-notes widget, hooks the caller's close callback, and
 * wires load and closing handlers as local functions that capture the window and widget. On
 * closing with unsaved changes and user confirmation, the close is cancelled, the note is saved
 * asynchronously, and the window is closed again with the closing handler detached.
 */
using CefSharp;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Weldalio.Sdk
{
    public class StickyNoteHelper
    {
        public static WeldalioWindow? ShowStickyWindow(Security security, CloseWindowHandle closeWindowHandle, string titleKey, Window owner)
        {
            // Returns null without opening anything when the security is invalid or a registered
            // widget already carries an equal security in its Tag.
            if (Security.IsNullOrBad(security) || Helpers.ShowedWeldalioWindows.Any(q => (Security)q.Tag == security))
            { return null; }
            var noteWindow = new WeldalioWindow(true, false)
            {
                Width = 520,
                Height = 360,
                Owner = owner,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            WeldalioWindowExtension.EnableEscapeQuit(noteWindow);
            noteWindow.SetResourceReference(System.Windows.Window.TitleProperty, titleKey);
            var stickyNote = ModuleHost.CreateWidget(WidgetKeys.StickyNotes);
            stickyNote.Tag = security;
            // This registration is what the duplicate check above searches, and the closing
            // handler removes it.
            Helpers.ShowedWeldalioWindows.Add(stickyNote);
            noteWindow.Loaded += CarryNoteWindow_Loaded;
            // Held in a variable so the queued close below can unsubscribe this exact delegate.
            CancelEventHandler? closingHandler = null;
            closingHandler += CarryNoteWindow_Closing;
            try
            {
                ((stickyNote as Border).Child as UserControl).Content.As<ICloseWindow>().CloseWindow += closeWindowHandle;
            }
            catch (Exception ex)
            {
                // A failure while hooking the close callback is only reported to APM, and the
                // window is still shown.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "StickyNoteHelper", Business = "ShowStickyWindow" }, ex);
            }
            noteWindow.Closing += closingHandler;

            noteWindow.Content = stickyNote;
            noteWindow.Show();
            return noteWindow;

            void CarryNoteWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
            {
                (stickyNote as Weldalio.Sdk.ModuleModel.ISecuritySettable).Security = security;
                noteWindow.SetTitleContent(string.Format(Helpers.StickyNotesTitle, string.Empty));
            }

            async void CarryNoteWindow_Closing(object? s, CancelEventArgs e)
            {
                // A window tagged "IsConfirm" skips the save prompt and the list removal.
                if (noteWindow.Tag != null && noteWindow.Tag.As<string>() == "IsConfirm")
                {
                    return;
                }
                if ((((stickyNote as Border).Child as UserControl).Content.As<ICloseWindow>().GetIsTip()))
                {
                    var result = Helpers.TipIsClose("Common.Tip.MyNotes.IsNeedSave");
                    // Any result other than true falls through to the removal, and the window
                    // closes unsaved.
                    if (result == true)
                    {
                        noteWindow.Tag = "true";
                        // Cancel must be set before the first await, because WPF reads it once the
                        // handler yields.
                        e.Cancel = true;
                        //禁用Window
                        noteWindow.IsEnabled = false;
                        //进行笔记编辑状态提交
                        if (await ((stickyNote as Border).Child as UserControl).Content.As<ICloseWindow>().SaveNote(stickyNote))
                        {
                            // Close is queued with the handler detached first, so the second close
                            // neither prompts nor saves again.
                            noteWindow.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                noteWindow.Closing -= closingHandler;
                                noteWindow.Close();
                            }));
                        }
                        else
                        {
                            //恢复操作
                            noteWindow.IsEnabled = true;
                            noteWindow.Tag = null;
                            // After a failed save, the widget stays registered and the window
                            // stays open.
                            return;
                        }
                    }
                }
                Helpers.ShowedWeldalioWindows.Remove((noteWindow.Content as Widget).As<Widget>());
            }
        }
    }
}
