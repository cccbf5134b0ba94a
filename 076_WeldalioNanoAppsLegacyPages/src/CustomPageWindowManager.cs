/*
 * Keeps floating combine-panel windows, one per window id, and allows at most as many open at once
 * as WindowsToKeyShortCut has entries. A keyboard-elf shortcut code is looked up in that map to
 * get a display name and window id. ShowWindow passes these to GetOrCreateWindow, which either
 * reuses the open window or builds a new one. A new window holds a bordered docking manager, and
 * its size and position come from a per-account JSON file. On Closing, the current bounds are
 * written back by loading the whole file, replacing that id's entry and saving it again. On
 * Closed, the id leaves the registry, and text typed into a panel window is forwarded to the main
 * window's keyboard elf.
 */
using Weldalio.LayoutManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using WrapPanel = System.Windows.Controls.WrapPanel;
using System.IO;
using System.Text.Json;
using Weldalio.Sdk.Common;
using Weldalio.Sdk.Util;
using Weldalio.UI.Controls;
using Weldalio.Widgets;
using CefSharp.DevTools.Network;
using Weldalio.Plugin.Interface;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// Reached only through Instance, because the constructor is private, so _windows is the single
    /// registry of open panel windows.
    /// </summary>
    public sealed class CustomPageWindowManager
    {
        /// <summary>
        /// 状态栏高度，用于窗口在主窗口右下角时在状态栏上方弹出
        /// </summary>
        private const double StatusBarHeight = 31;

        /// <summary>
        /// Lazy&lt;T&gt; with its default thread-safety mode builds the manager once, on the first
        /// read of Instance.
        /// </summary>
        private static readonly Lazy<CustomPageWindowManager> _instance = new(() => new CustomPageWindowManager());
        public static CustomPageWindowManager Instance => _instance.Value;

        /// <summary>
        /// 窗口尺寸数据文件路径
        /// </summary>
        private readonly static string WindowSizeFilePath = Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory,
            $"users\\{Weldalio.Sdk.NewProtocol.CurrentToken.Info.Account}\\CustomPage\\CombinePanelWindowSizes.json"
        );

        /// <summary>
        /// Maps window id to its open window. Entries are added at the end of GetOrCreateWindow and
        /// removed when that window raises Closed.
        /// </summary>
        private readonly Dictionary<string, WeldalioWindow> _windows = new Dictionary<string, WeldalioWindow>();

        /// <summary>
        /// Static, so one subscriber hears layout edits from every panel window. The sender is
        /// always null, and the args are passed on unchanged from the docking manager's
        /// LayoutEditted.
        /// </summary>
        public static event EventHandler? CombinePanelLayoutChanged;

        /// <summary>
        /// Keyed by the shortcut code text, and each value is (display name, window id), passed
        /// straight to ShowWindow. The entry count also caps how many windows GetOrCreateWindow
        /// will hold at once.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, (string, string)> WindowsToKeyShortCut = new Dictionary<string, (string, string)>
        {
            { ".01", ("组合面板.01", "SystemCombinePanels1") },
            { ".02", ("组合面板.02", "SystemCombinePanels2") },
        };

        private CustomPageWindowManager()
        {
        }

        /// <summary>
        /// Codes not found in the map are ignored, so only the listed shortcuts open a window.
        /// </summary>
        public void ShowWindowCommand(Weldalio.Sdk.KeyboardElfResultCastArgs e)
        {
            var shortCut = e.new_security.Code.ToString();
            if(WindowsToKeyShortCut.TryGetValue(shortCut, out var _windowsName))
            {
                // For example ".01" becomes "01", which is sent as the last element of the action
                // path together with an Enter key input.
                var windowName = shortCut.TrimStart('.');
                if (!string.IsNullOrEmpty(windowName))
                {
                    // The action is reported before the window is shown or activated.
                    Weldalio.Sdk.WeldalioBratenor.Current.SendActionNew(24839, new Weldalio.Sdk.BratenorKeyInput() { Key_value = Key.Enter }, Weldalio.Sdk.WeldalioBratenor.NoneMouse,
                        new string[3] { "组件库", "组合面板", windowName });
                }
                ShowWindow(_windowsName.Item1, _windowsName.Item2);
            }
        }

        /// <summary>
        /// 加载窗口数据
        /// </summary>
        private static Dictionary<string, WindowPositionData> LoadWindowSizeData()
        {
            // Every exit returns this dictionary, empty or filled, so callers never get null and
            // use defaults for any id without an entry.
            var windowSizes = new Dictionary<string, WindowPositionData>();

            // A missing file is the normal case before any window has been closed, and it yields
            // an empty result without an exception.
            if (!File.Exists(WindowSizeFilePath))
            {
                return windowSizes;
            }

            try
            {
                var json = File.ReadAllText(WindowSizeFilePath);
                if (string.IsNullOrWhiteSpace(json))
                {
                    return windowSizes;
                }

                // Read with Newtonsoft.Json, the same serializer SaveWindowSizeData writes with,
                // so the file round-trips.
                var loadedSizes = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, WindowPositionData>>(json);

                if (loadedSizes == null)
                {
                    return windowSizes;
                }

                foreach (var item in loadedSizes)
                {
                    // Null records and records failing IsValid are dropped one by one, so one bad
                    // entry does not stop the others from loading.
                    if (item.Value != null && item.Value.IsValid())
                    {
                        windowSizes[item.Key] = item.Value;
                    }
                }
            }
            catch (Newtonsoft.Json.JsonException jsonEx)
            {
                // Failures are only written to the console. The method then returns whatever the
                // dictionary holds at that point.
                Console.WriteLine($"读取窗口大小文件 JSON 解析失败: {jsonEx.Message}");
            }
            catch (IOException ioEx)
            {
                Console.WriteLine($"读取窗口大小文件 IO 异常: {ioEx.Message}");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"读取窗口大小文件时出错: {ex.Message}");
            }

            return windowSizes;
        }

        /// <summary>
        /// 保存窗口大小数据
        /// </summary>
        private static void SaveWindowSizeData(Dictionary<string, WindowPositionData> windowSizes)
        {
            // The whole file is replaced with the dictionary passed in, so a caller must pass
            // every entry it wants kept, which the Closing handler does by loading first.
            try
            {
                var directory = Path.GetDirectoryName(WindowSizeFilePath);
                // Creates the per-account folder on the first save. The empty check guards against
                // GetDirectoryName returning null or empty.
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                var json = Newtonsoft.Json.JsonConvert.SerializeObject(windowSizes, Newtonsoft.Json.Formatting.Indented);
                File.WriteAllText(WindowSizeFilePath, json);
            }
            catch (Newtonsoft.Json.JsonException jsonEx)
            {
                // Save failures are logged and swallowed, so closing a window does not throw
                // because of the file.
                Console.WriteLine($"保存窗口大小文件 JSON 序列化失败: {jsonEx.Message}");
            }
            catch (IOException ioEx)
            {
                Console.WriteLine($"保存窗口大小文件 IO 异常: {ioEx.Message}");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"保存窗口大小文件时出错: {ex.Message}");
            }
        }

        /// <summary>
        /// Returns the registered window for windowId, or null when the cap is reached, or else a
        /// newly built and registered window that is not yet shown.
        /// </summary>
        public WeldalioWindow? GetOrCreateWindow(string displayName, string windowId)
        {
            if (_windows.TryGetValue(windowId, out var existingWindow))
            {
                return existingWindow;
            }
            else if (_windows.Count >= WindowsToKeyShortCut.Count)
            {
                // With the two map entries, once two windows are open any further id gets null
                // here.
                return null;
            }

            // 从文件读取窗口尺寸和位置（没有保存过则用默认值）
            var windowSizes = LoadWindowSizeData();
            // Defaults of 1000 by 600 apply when the file has no entry for this id.
            double savedWidth = 1000;
            double savedHeight = 600;
            // NaN marks a position that was never saved and sends the window to
            // SetWindowToDefaultPosition below.
            double savedTop = double.NaN;
            double savedLeft = double.NaN;
            if (windowSizes.TryGetValue(windowId, out var savedData))
            {
                savedWidth = savedData.Width;
                savedHeight = savedData.Height;
                savedTop = savedData.Top;
                savedLeft = savedData.Left;
            }

            // Manual startup location makes WPF keep the Left and Top assigned below instead of
            // centring the window.
            var newWindow = new WeldalioWindow(enableTransparent: true)
            {
                Title = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("远航版" + displayName),
                WindowStartupLocation = WindowStartupLocation.Manual,
                ResizeMode = ResizeMode.CanResize,
                Width = savedWidth,
                Height = savedHeight,
            };

            var border = new Border()
            {
                BorderThickness = new Thickness(1),
            };

            // The border brush comes from a theme key rather than a fixed colour.
            border.SetBorderBrushKey(Weldalio.UI.BrushKeys.L2);
            // The docking manager is named by windowId, which also picks its system template in
            // CreateCustomPage.
            border.Child = CreateCustomPage(windowId);
            newWindow.Content = border;

            // Hooks text forwarding before the window is first shown.
            BindCombinePanelKeyboardElf(newWindow);

            // 恢复窗口位置：若存储的位置超出当前多屏/显示器范围则用默认位置
            if (double.IsNaN(savedTop) || double.IsNaN(savedLeft))
            {
                SetWindowToDefaultPosition(newWindow);
            }
            else
            {
                // Rebuilds the saved record so that TryGetRestoredPosition can decide where to
                // place the window. When it returns false, the default spot is used.
                var pos = new WindowPositionData { Left = savedLeft, Top = savedTop, Width = savedWidth, Height = savedHeight };
                if (pos.TryGetRestoredPosition(out var restoredLeft, out var restoredTop))
                {
                    newWindow.Left = restoredLeft;
                    newWindow.Top = restoredTop;
                }
                else
                {
                    SetWindowToDefaultPosition(newWindow);
                }
            }

            newWindow.ShowInTaskbar = true;
            // WPF keeps an owned window in front of its owner, minimizes it with the owner, and
            // closes it when the owner closes.
            newWindow.Owner = Application.Current.MainWindow;

            // The custom title content is built once the window loads: an icon and the name on the
            // left, and a component-library button docked right.
            newWindow.Loaded += (sender, e) =>
            {
                var titleContentGrid = new DockPanel() { Height = 28, LastChildFill = false };
                var titleContentText = new TextBlock()
                {
                    Text = "远航版" + displayName,
                    VerticalAlignment = VerticalAlignment.Center,
                };

                var titleIcon = new WeldalioIcon("DrawingGroup.ModuleToolBoxCombinePanel")
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    IconStretch = Stretch.None,
                    Margin = new Thickness(8, 4, 8, 4)
                };

                titleContentGrid.AddChild(titleIcon);
                titleContentGrid.AddChild(titleContentText);

                var setButton = new WeldalioIconButton
                {
                    Margin = new Thickness(0, 0, 8, 0),
                    GeometryKey = "DrawingGroup.ModuleToolBox",
                    ToolTip = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("组件库"),
                };
                titleContentGrid.AddChild(setButton, Dock.Right);
                // Opens the widget settings box through SystemButton_Click.
                setButton.PreviewMouseLeftButtonDown += SystemButton_Click;
                // Without this, WindowChrome would treat the button as caption area and it would
                // not receive the mouse press.
                System.Windows.Shell.WindowChrome.SetIsHitTestVisibleInChrome(setButton, true);

                newWindow.HideLogoImage();

                newWindow.SetTitleContent(titleContentGrid);
                newWindow.Focus();
            };
            // Dropping the id here makes the next ShowWindow for it build a new window.
            newWindow.Closed += (sender, e) =>
            {
                _windows.Remove(windowId);
                newWindow = default;
            };
            // Loads the current file first so that entries saved by other windows survive, then
            // replaces this id's bounds and saves.
            newWindow.Closing += (sender, e) =>
            {
                if (sender is WeldalioWindow window)
                {
                    var windowSizes = LoadWindowSizeData();
                    windowSizes[windowId] = new WindowPositionData
                    {
                        Width = window.Width,
                        Height = window.Height,
                        Top = window.Top,
                        Left = window.Left
                    };
                    SaveWindowSizeData(windowSizes);
                }
            };

            // The early TryGetValue return means Add never meets a key that is already present.
            _windows.Add(windowId, newWindow);
            return newWindow;
        }

        /// <summary>
        /// 悬浮窗口绑定快捷精灵：本窗口有文字输入时激活主窗口，弹出快捷精灵并输入字符。
        /// </summary>
        private static void BindCombinePanelKeyboardElf(WeldalioWindow window)
        {
            // The two lambdas share mainWindow and popupChild. The first looks them up and reports
            // whether the main window's keyboard-elf popup has a child, and the second uses them
            // with the typed text.
            window.PreviewTextInput += (sender, e) =>
            {
                WeldalioFullWindow? mainWindow = null;
                FrameworkElement? popupChild = null;

                Weldalio.UI.Controls.WeldalioWindowExtension.TryHandleKeyboardElfTextInput(
                    window,
                    e,
                    () =>
                    {
                        mainWindow = Application.Current.MainWindow as WeldalioFullWindow;
                        popupChild = mainWindow?.keyboard_elf_popup?.Child as FrameworkElement;
                        return popupChild != null;
                    },
                    text =>
                    {
                        // Activating the main window moves input away from the floating panel so
                        // the popup there can take focus.
                        mainWindow!.Activate();
                        mainWindow.Focus();
                        // Nested BeginInvoke calls order the work. The popup opens once the
                        // dispatcher is idle after activation, and the text is appended in a later
                        // pass, after the popup's content exists.
                        mainWindow.Dispatcher.BeginInvoke(() =>
                        {
                            Weldalio.UI.Controls.WeldalioWindowExtension.PopupKeyboardElf(mainWindow);
                            mainWindow.Dispatcher.BeginInvoke(() =>
                            {
                                // Uses the first TextBox in the popup. If there is none, the typed
                                // text is dropped.
                                var textBox = popupChild!
                                    .FindVisualChildren<TextBox>()
                                    .FirstOrDefault();
                                if (textBox != null)
                                {
                                    textBox.Focus();
                                    Keyboard.Focus(textBox);
                                    textBox.Text += text;
                                    // Putting the caret at the end lets further keystrokes append
                                    // after the forwarded text.
                                    textBox.SelectionStart = textBox.Text.Length;
                                }
                            }, System.Windows.Threading.DispatcherPriority.Input);
                        }, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                    });
            };
        }

        /// <summary>
        /// 将窗口迁移到多屏场景中主窗口所在屏幕上的对应位置，
        /// 若主窗口最大化则窗口贴在其最右下角（距底部状态栏上方），否则窗口在主窗口右下角。
        /// </summary>
        private static void SetWindowToDefaultPosition(WeldalioWindow window)
        {
            // With no main window, the panel keeps whatever position it already has.
            var mainWindow = Application.Current.MainWindow;
            if (mainWindow == null)
            {
                return;
            }
            if (mainWindow.WindowState == WindowState.Maximized)
            {
                // The working area is in device pixels, so dividing by the DPI scale converts it
                // to WPF units. For example, a right edge of 3840 at scale 2 gives 1920, and a
                // 1000-wide panel gets Left 919.
                System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(mainWindow).Handle);
                double num = Weldalio.Sdk.Misc.OS.dpi_scale;//DPI放缩
                window.Left = screen.WorkingArea.Right / num - window.Width - 1;
                // Uses the working-area bottom, so this holds for screens whose working area does
                // not start at top 0.
                window.Top = screen.WorkingArea.Bottom / num - window.Height - StatusBarHeight;
            }
            else
            {
                // Not maximized, so the panel aligns 1 unit inside the main window's right edge.
                // For example, main Left 100 and Width 1600 with a 1000-wide panel gives Left 699.
                window.Left = mainWindow.Left + mainWindow.Width - window.Width - 1;
                window.Top = mainWindow.Top + mainWindow.Height - window.Height - StatusBarHeight;
            }
        }

        private void SystemButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Setting Topmost to true and then false raises the settings box in front once without
            // leaving it always on top.
            CustomPageManager.Instance.CustomWidgetSettingBox.Show();
            CustomPageManager.Instance.CustomWidgetSettingBox.Activate();
            CustomPageManager.Instance.CustomWidgetSettingBox.Topmost = true;
            CustomPageManager.Instance.CustomWidgetSettingBox.Topmost = false;
            // Reports the action with its own action id and a left-button-down mouse input.
            Weldalio.Sdk.WeldalioBratenor.Current.SendActionNew(24846, Weldalio.Sdk.WeldalioBratenor.NoneKey, Weldalio.Sdk.WeldalioBratenor.LeftButtonDown,
                new string[2] { "组合面板", "组件库" });
        }

        /// <summary>
        /// The page name is used both as the docking manager's name and as the key for its system
        /// template path. Init receives CreateDefaultDockingManager as the function that builds a
        /// LayoutPanel.
        /// </summary>
        static DockingManager CreateCustomPage(string CustomPageName)
        {
            var mgr = new PluginDockingManager(CustomPageName)
            {
                SystemConfigPath = CustomPageManager.Instance.GetSystemCombinePanelTemplate(CustomPageName),
            };
            mgr.Init(CreateDefaultDockingManager, Weldalio.Sdk.Helpers._Security);
            // Forwards every layout edit to the static CombinePanelLayoutChanged event so a
            // listener can save.
            mgr.LayoutEditted += (sender, e) =>
            {
                // 通知外界布局已编辑，方便父容器及时保存
                CombinePanelLayoutChanged?.Invoke(null, e);
            };
            return mgr;
        }

        static Weldalio.LayoutManager.Layout.LayoutPanel CreateDefaultDockingManager()
        {
            // A horizontal panel whose star width and height of 100 make it fill the space it is
            // given.
            var panel = new Weldalio.LayoutManager.Layout.LayoutPanel
            {
                Orientation = Orientation.Horizontal,
            };
            panel.DockWidth = new System.Windows.GridLength(100, System.Windows.GridUnitType.Star);
            panel.DockHeight = new System.Windows.GridLength(100, System.Windows.GridUnitType.Star);
            return panel;
        }

        // 显示已存在的窗口或创建新窗口
        public void ShowWindow(string displayName, string windowId)
        {
            // A window that is already visible is brought forward, and a new or hidden one is
            // shown.
            var window = GetOrCreateWindow(displayName, windowId);
            if (window!.IsVisible)
            {
                window!.Activate();
            }
            else
            {
                window!.Show();
            }
        }

        // 关闭特定窗口
        public void CloseWindow(string windowId)
        {
            if (_windows.TryGetValue(windowId, out WeldalioWindow? window))
            {
                // Closes the window, so Closing saves its position and Closed removes its id.
                window.Close();
                _windows.Remove(windowId);
            }
        }

        // 检查窗口是否已存在
        public bool WindowExists(string windowId)
        {
            // True only while the window is registered, that is, from creation until its Closed
            // event.
            return _windows.ContainsKey(windowId);
        }

        // 获取所有窗口
        public IEnumerable<WeldalioWindow> GetAllWindows()
        {
            // Returns the dictionary's live value collection, not a snapshot.
            return _windows.Values;
        }
    }

}
