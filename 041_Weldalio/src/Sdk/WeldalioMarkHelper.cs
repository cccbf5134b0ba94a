/*
 * Shows the marking feature's management window and sticky-note windows, and reports its menu
 * actions. Both note paths refuse a bad security or one that already has a note registered in
 * Helpers.ShowedWeldalioWindows. The older path hosts a note widget in a new window, registers it
 * there and removes it on close. Mark actions map a name to a numeric id and a label path before
 * sending, and send errors are reported to the APM center instead of thrown.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace Weldalio.Sdk
{
    /// <summary>
    /// 标记模块辅助类
    /// </summary>
    public class WeldalioMarkHelper
    {
        /// <summary>
        /// 点击便签弹出撤回点击通知
        /// </summary>
        public static Action<List<Security>> HandleClickStickyNoteItem;

        /// <summary>
        /// 静态构造函数
        /// </summary>
        static WeldalioMarkHelper()
        {
            // With an explicit static constructor, this subscription is in place before the field
            // is first read, so invoking the field also runs OnClickStickyNoteItem.
            HandleClickStickyNoteItem += OnClickStickyNoteItem;
        }

        /// <summary>
        /// 点击便签通知事件
        /// </summary>
        /// <param name="list"></param>
        private static void OnClickStickyNoteItem(List<Security> list)
        {
            // An empty list does nothing; with several securities only the first gets a note
            // window, and a null list throws here.
            if (list.Count > 0)
            {
                //按第一个便签来弹出便签小窗
                ShowStickyWindow(list.First(), "Common.Module.MyNotes", Application.Current.MainWindow);
            }
        }

        /// <summary>
        /// 标记管理模块配置
        /// </summary>
        /// <returns></returns>
        public static string GetManagementWindowConfig()
        {
            // Embedded resource name; if it is absent the stream is null and StreamReader's
            // constructor throws ArgumentNullException.
            string cfg = "Weldalio.Sdk.MarkManagementConfig.json";
            using Stream stream = typeof(WeldalioMarkHelper).Assembly.GetManifestResourceStream(cfg);
            using StreamReader sr = new StreamReader(stream);
            return sr.ReadToEnd();
        }

        /// <summary>
        /// 标记管理模块窗口
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static WeldalioWindow GetManagementWindow(FrameworkElement content)
        {
            var markManagerWindow = new WeldalioWindow(false, false)
            {
                Name = "MarkManageWindow",
                Width = 680,
                Height = 500,
                Content = content,
                Padding = new Thickness(0),
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = System.Windows.ResizeMode.NoResize,
                ShowInTaskbar = false,
                Owner = Application.Current.MainWindow
            };
            markManagerWindow.EscCloseWindowEvent += (sender, e) =>
            {
                markManagerWindow.Close();
            };

            markManagerWindow.Loaded += (sender, e) =>
            {
                markManagerWindow.MaximizeButton.Visibility = Visibility.Collapsed;
                markManagerWindow.MinimizeButton.Visibility = Visibility.Collapsed;
            };
            // Fires on both show and hide; the tracking action is sent only when the window
            // becomes visible.
            markManagerWindow.IsVisibleChanged += (sender, e) =>
            {
                if (!(bool)e.NewValue) return;
                try
                {
                    // The display name of the current path's first navigation node leads the label
                    // path; when the path has no node, nothing is sent.
                    if (BratenorData.FirstNavigationPathNodes.TryGetValue(BratenorData.GetCurPath(), out var item))
                    {
                        // Id 25289 and this label path match what SendMarkActionNew sends for the
                        // ClickMenuMarkManagementAction case, so showing the window is reported
                        // the same way.
                        WeldalioBratenor.Current.SendActionNew(25289, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { item.DisplayName, "右键菜单", "标记", "管理标记" });
                    }
                }
                catch (Exception ex)
                {
                    // The failure is reported and swallowed, so a send error never stops the
                    // window from becoming visible.
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo("GetManagementWindow", "GetManagementWindow", "发送埋点"), ex);
                }
            };

            markManagerWindow.SetTitleContentByKey("SecurityGrid.ManagerMark");
            return markManagerWindow;
        }

        /// <summary>
        /// 显示便签窗口
        /// </summary>
        /// <param name="security"></param>
        /// <param name="titleKey"></param>
        /// <param name="owner"></param>
        /// <returns></returns>
        public static WeldalioWindow ShowStickyWindow(Security security, string titleKey, Window owner)
        {
            // Returns null for a bad security or one already carried as Tag by a registered entry;
            // each entry's Tag is cast to Security.
            if (Security.IsNullOrBad(security) || Helpers.ShowedWeldalioWindows.Any(q => (Security)q.Tag == security))
            {
                return null;
            }
            // No window is built or registered here; the StockNoteMT plugin is opened with the
            // given security and owner.
            OpenPluginWindowEventArgs openPluginWindowEventArgs = new OpenPluginWindowEventArgs()
            {
                Security = security,
                Owner = owner,
                PluginId = "StockNoteMT"
            };
            ConsoleCommands.OpenPluginWindowCommand.command.Execute(openPluginWindowEventArgs, Application.Current.MainWindow);

            // The result is the main window when it is a WeldalioWindow, otherwise null; it is not
            // a note window.
            return Application.Current.MainWindow as WeldalioWindow;

        }

        /// <summary>
        /// 显示便签窗口
        /// </summary>
        /// <param name="security"></param>
        /// <param name="titleKey"></param>
        /// <param name="owner"></param>
        /// <returns></returns>
        public static WeldalioWindow ShowOldStickyWindow(Security security, string titleKey, Window owner)
        {
            if (Security.IsNullOrBad(security) || Helpers.ShowedWeldalioWindows.Any(q => (Security)q.Tag == security))
            {
                return null;
            }

            var noteWindow = new WeldalioWindow(true, false)
            {
                Width = 520,
                Height = 360,
                Owner = owner,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            //esc退出窗口
            noteWindow.EnableEscapeQuit();
            noteWindow.SetResourceReference(Window.TitleProperty, titleKey);


            //创建新便签
            var stickyNote = ModuleHost.CreateWidget(WidgetKeys.StickyNotes);
            (stickyNote as FrameworkElement).Tag = security;

            // Registered so the duplicate check in both show methods sees this note.
            Helpers.ShowedWeldalioWindows.Add(stickyNote);

            // The widget must implement ISecuritySettable, or the cast yields null and setting
            // Security throws.
            noteWindow.Loaded += (sender, e) =>
            {
                (stickyNote as Weldalio.Sdk.ModuleModel.ISecuritySettable).Security = security;
                noteWindow.SetTitleContent(string.Format(Helpers.StickyNotesTitle, string.Empty));
            };
            // Declared before assignment so the lambda can refer to itself and unsubscribe before
            // the final Close.
            CancelEventHandler closingHandler = null;
            closingHandler += async (s, e) =>
            {
                // A Tag of "IsConfirm" skips the save prompt; the "true" value set during a save
                // does not.
                if (noteWindow.Tag == null || (string)noteWindow.Tag != "IsConfirm")
                {
                    // The widget must be a Border whose child is a UserControl whose content
                    // implements ICloseWindow; GetIsTip decides whether the prompt is offered.
                    if ((((stickyNote as Border).Child as UserControl).Content as ICloseWindow).GetIsTip())
                    {
                        var isTip = Helpers.TipIsClose("Common.Tip.MyNotes.IsNeedSave");
                        // Any answer other than true skips saving and lets the close continue to
                        // the cleanup below.
                        if (isTip == true)
                        {
                            noteWindow.Tag = "true";
                            // Cancel must be set before the await, because the async handler hands
                            // control back to the close logic at its first await.
                            e.Cancel = true;
                            noteWindow.IsEnabled = false;
                            var isConfirm = await (((stickyNote as Border).Child as UserControl).Content as ICloseWindow).SaveNote(stickyNote);
                            if (isConfirm)
                            {
                                // Deferred through the dispatcher so the new close starts after
                                // this Closing pass; the handler is removed first so that close
                                // does not prompt again.
                                noteWindow.Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    noteWindow.Closing -= closingHandler;
                                    noteWindow.Close();
                                }));
                            }
                            else
                            {
                                // Save not confirmed: the window stays open and usable, and the
                                // note stays registered, still blocking a second note for this
                                // security.
                                noteWindow.IsEnabled = true;
                                noteWindow.Tag = null;
                                return;
                            }
                        }
                    }
                }

                // Drops the entry for this note's content.
                Helpers.ShowedWeldalioWindows.RemoveAll(w => w == noteWindow.Content);
            };
            noteWindow.Closing += closingHandler;

            // The widget becomes Content, which the closing handler's cleanup matches against the
            // registered entries.
            noteWindow.Content = stickyNote;
            noteWindow.Show();
            return noteWindow;
        }


        /// <summary>
        /// 标记管理模块埋点
        /// </summary>
        /// <param name="actionName"></param>
        public static void SendMarkAction(string actionName)
        {
            // Maps each action name to an id and label; any other name is ignored. Example:
            // "ClickMenuColorMarkAction" sends id 25284 with the path [current node name, "右键菜单",
            // "标记", "颜色标记"].
            switch (actionName)
            {
                case "ClickMenuNumberMarkAction":
                    SendMarkActionNew(25285, "数字标记");
                    break;
                case "ClickMenuColorMarkAction":
                    SendMarkActionNew(25284, "颜色标记");
                    break;
                case "ClickMenuCancelAllMarkAction":
                    SendMarkActionNew(25283, "取消所有标记");
                    break;
                case "ClickMenuStickyNoteAction":
                    SendMarkActionNew(25280, "添加文字标记");
                    break;
                case "ClickMenuMarkManagementAction":
                    SendMarkActionNew(25289, "管理标记");
                    break;
                case "ManagementMarkShow":
                    //管理标记展示
                    WeldalioBratenor.Current.SendShow(25290, new string[] { "管理标记" });
                    break;
                // The management cases send a fixed two-label path without the navigation node and
                // without SendMarkActionNew's error handling.
                case "ClickManagementNumberMarkAction":
                    //点击修改数字编号标记
                    WeldalioBratenor.Current.SendActionNew(25287, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "管理标记", "数字标记" });
                    break;
                case "ClickManagementColorMarkAction":
                    //点击标识颜色标记
                    WeldalioBratenor.Current.SendActionNew(25286, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "管理标记", "颜色标记" });
                    break;
                case "ClickManagementBatchMarkAction":
                    //点击批量修改标记
                    WeldalioBratenor.Current.SendActionNew(25288, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "管理标记", "批量修改标记" });
                    break;
                default:
                    break;
            }

        }
        /// <summary>
        /// Builds the four-label path of node name, group, module and action label; nothing is sent
        /// when no first navigation node exists.
        /// </summary>
        internal static void SendMarkActionNew(int id, string actionName)
        {
            string groupName = "右键菜单";
            string moduleName = "标记";
            try
            {
                if (BratenorData.FirstNavigationPathNodes.TryGetValue(BratenorData.GetCurPath(), out var item))
                {
                    WeldalioBratenor.Current.SendActionNew(id, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { item.DisplayName, groupName, moduleName, actionName });
                }
            }
            catch (Exception e)
            {
                // Errors are reported with the action label and swallowed, so a failed send does
                // not reach the caller.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo("WeldalioMarkHelper", "SendMarkAction", "发生上报错误埋点：" + actionName), e);
            }
        }
    }
}
