/*
 * Builds the drawing-line toolbar: a row of line-tool buttons and a fixed set of toolbar buttons,
 * with toggles that drive the DrawlineManager singleton and popup singletons. Line-tool buttons
 * are made for every entry of DrawlineConfigSetting.AllZiZhuDic that has a geometry. Only the keys
 * in CustomDrawlinesKeys are placed in ZiZhuButtonsPanel, in that key order. Each toolbar toggle
 * updates manager state, broadcasts it through DrawlineContorlStateSync and, for the persistent
 * toggles, writes it to the user's config.ini, which the constructor creates first. The manager
 * calls back into UnCheckZiZhuButton so that one control's selection clears the others.
 */
using Weldalio.Bratenor;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public partial class DrawlineControl : UserControl, IDisposable
    {
        /// <summary>
        /// Shared look for every line-tool button built by CreateSimpleSvgButton: a 30×18 border
        /// holding a 12×12 icon. The brushes are named by resource key, not set as brush objects.
        /// </summary>
        private int _buttonWidth = 30;
        private int _buttonHeight = 18;
        private string _buttonBackgroundBrushKey = "Brush.F1";
        private string _buttonMouseEnterBackgroundBrushKey = "Brush.T2";
        private double _cornerRadius = 1;

        /// <summary>
        /// 所有可供选择的画线字典
        /// </summary>
        public Dictionary<string, SimpleSvgButton> AllZiZhuButtonDic = new Dictionary<string, SimpleSvgButton>();
        /// <summary>
        /// 首页上可进行切换的画线按钮
        /// </summary>
        public List<SimpleSvgButton> BtnZiZhuList = new List<SimpleSvgButton>();

        /// <summary>
        /// The fixed toolbar buttons from the XAML, filled in the constructor in their on-screen
        /// order. Line-tool buttons are kept apart in BtnZiZhuList.
        /// </summary>
        public List<SimpleSvgButton> BtnToolBarList = new List<SimpleSvgButton>();

        public DrawlineControl()
        {
            InitializeComponent();
            // Needs a logged-in account, because the path is built from NewProtocol.CurrentToken.
            // It runs before the control is shown, so the settings file exists before any toggle
            // saves to it.
            CreateXmlFile();
            this.Background = Brushes.Transparent;
            this.BtnToolBarList.Add(this.更多画线);
            this.BtnToolBarList.Add(this.连续画线);
            this.BtnToolBarList.Add(this.画线节点自动吸附);
            this.BtnToolBarList.Add(this.跨周期画线);
            this.BtnToolBarList.Add(this.全部隐藏);
            this.BtnToolBarList.Add(this.全部显示);
            this.BtnToolBarList.Add(this.全部删除);
            // The line-tool buttons are built on Loaded, not here, so the configuration
            // dictionaries are read when the control is first shown.
            this.Loaded += DrawlineToolBar_Loaded;
        }

        private void DrawlineToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            // Order matters: ReLoadLineBtnGroup only looks buttons up in AllZiZhuButtonDic, so
            // that dictionary must be filled first. ResetButtonCheckedState then applies the
            // manager's saved toggles to the new buttons.
            LoadAllDrawlineButtons();
            ReLoadLineBtnGroup(DrawlineConfigSetting.CustomDrawlinesKeys);
            ResetButtonCheckedState();
        }

        /// <summary>
        /// Handles a click on a line-tool button. The click toggles the button: checking it starts
        /// that line type, and unchecking it returns to the pointer tool.
        /// </summary>
        private void ZiZhuButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            AnchorPointValueWindow.GetInstance().HidePointValueWindow();
            SimpleSvgButton button = sender as SimpleSvgButton;
            button.Focus();

            // Any half-drawn line from the previous tool is thrown away before the new state is
            // applied.
            DrawlineAllToolPopup.GetInstance().RemoveUnfinishLine();
            // The button's Name is its display name from AllZiZhuDic, not the dictionary key. The
            // manager and the popup receive that name.
            button.IsChecked = !button.IsChecked;
            if (button.IsChecked)
            {
                // Passing this button's name keeps it checked while the manager clears the other
                // selected buttons.
                DrawlineManager.GetInstance().UnCheckZiZhuButton(button.Name);
                DrawlineControlStateChartEventArgs args = new DrawlineControlStateChartEventArgs(this, DrawlineControlStateType.ZiZhu);
                args.SelectedButtonName = button.Name;
                args.IsChecked = true;
                DrawlineManager.GetInstance().DrawlineContorlStateSync(args);
                DrawlineAllToolPopup.GetInstance().InitDrawline(button.Name, button);
            }
            else
            {
                DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                // A free-hand line being switched off also closes its cancel tip popup if that
                // popup is showing.
                if (button.Name == "自由画线" && ToolGraffitiLine.PopupCurrentVisible)
                {
                    ToolGraffitiLine.CancelTipPopup.IsOpen = false;
                }
                // An empty name means no button is exempt, so the manager clears the selection.
                DrawlineManager.GetInstance().UnCheckZiZhuButton("");
                DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
            }
        }

        /// <summary>
        /// Handles the fixed toolbar buttons by Name. Disabled buttons ignore the click. Each
        /// enabled click first flips IsChecked, and the branches then read that new value.
        /// </summary>
        private void ToolButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SimpleSvgButton button = sender as SimpleSvgButton;

            if (button.IsEnabled)
            {
                button.IsChecked = !button.IsChecked;

                if (button.Name == "更多画线")
                {
                    // "更多画线" only acts when it becomes checked: it drops the current tool and
                    // opens the full line-tool window anchored to this button. Unchecking it does
                    // nothing else here.
                    if (button.IsChecked)
                    {
                        DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                        DrawlineManager.GetInstance().UnCheckZiZhuButton("");
                        DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                        AnchorPointValueWindow.GetInstance().HidePointValueWindow();

                        DrawlineAllToolPopup.GetInstance().ShowAllDrawlineWindow(button);
                    }
                }
                else if (button.Name == "连续画线")
                {
                    DrawlineManager.GetInstance().SetDrawlineContinue(button.IsChecked);
                    // The flag is stored as bool.ToString(), i.e. "True"/"False", under the enum
                    // member's name.
                    DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.lianxu.ToString(), button.IsChecked.ToString());
                }
                else if (button.Name == "画线节点自动吸附")
                {
                    DrawlineManager.GetInstance().IsCixiState = button.IsChecked;
                    DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(this, DrawlineControlStateType.ZiZhu)
                    {
                        IsChecked = button.IsChecked,
                        SelectedButtonName = (string)button.Name
                    });
                    DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.cixi.ToString(), button.IsChecked.ToString());
                }
                else if (button.Name == "跨周期画线")
                {
                    DrawlineAllToolPopup.GetInstance().CancelState();
                    // The flag is set and broadcast before the graffiti check below. This means
                    // turning cross-period on while the graffiti tool is active still keeps the
                    // flag and then cancels the graffiti tool.
                    DrawlineManager.GetInstance().EnableCrossPeriodDrawline = button.IsChecked;
                    DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(this, DrawlineControlStateType.ZiZhu)
                    {
                        IsChecked = button.IsChecked,
                        SelectedButtonName = (string)button.Name
                    });
                    DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.crossperioddrawline.ToString(), button.IsChecked.ToString());
                    string crossPeriodDrawlineState = (button.IsChecked ? "开启" : "关闭");
                    // Graffiti lines cannot be drawn across periods. Turning the option on
                    // mid-graffiti discards the unfinished line, switches to the pointer and shows
                    // a tip explaining why.
                    if (button.IsChecked && DrawlineManager.GetInstance().ToolType == ToolType.Graffiti)
                    {
                        DrawlineAllToolPopup.GetInstance().RemoveUnfinishLine();

                        DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                        DrawlineManager.GetInstance().UnCheckZiZhuButton(button.Name);
                        DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                        AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                        DrawlineManager.GetInstance().ShowUnlockTipBox("Common.TipBox.GraffitiDisableCrossPeriod", "");
                    }
                    // Sends the new state to BratenorControl as three strings. The third string is
                    // the on/off label computed above.
                    BratenorControl.SendActionInPage(458770, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "跨周期", crossPeriodDrawlineState });
                }
                else if (button.Name == "全部隐藏")
                {
                    DrawlineAllToolPopup.GetInstance().RemoveUnfinishLine();

                    // Resets every chart's drawing state to None, so no chart stays in the middle
                    // of a drawing while the lines are hidden.
                    DrawlineManager.GetInstance().DrawLineChartFunctions.ForEach(fun =>
                    {
                        fun.CurrentState = DrawLineState.None;
                    });
                    DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                    DrawlineManager.GetInstance().UnCheckZiZhuButton("");
                    DrawlineManager.GetInstance().HideAllDrawlines();

                    DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(this, DrawlineControlStateType.Visibe)
                    {
                        IsVisible = false
                    });
                    DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                    AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                    // "全部隐藏", "全部显示" and "全部删除" act as one-shot buttons: they undo the toggle made
                    // above, so they never stay checked.
                    button.IsChecked = false;
                    // Visibility is stored as the literal "hide" or "visible", not as a bool
                    // string like the other toggles.
                    DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.visible.ToString(), "hide");
                }
                else if (button.Name == "全部显示")
                {
                    DrawlineManager.GetInstance().ShowAllDrawlines();
                    DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(this, DrawlineControlStateType.Visibe)
                    {
                        IsVisible = true
                    });
                    DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                    AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                    button.IsChecked = false;
                    DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.visible.ToString(), "visible");
                }
                else if (button.Name == "全部删除")
                {
                    DrawlineManager.GetInstance().DeleteAllDrawline();
                    button.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Removes this control from the manager's registry so it no longer receives state syncs.
        /// The caller must call this when discarding the control.
        /// </summary>
        public void Dispose()
        {
            DrawlineManager.GetInstance().RemoveDrawlineControl(this);
        }

        /// <summary>
        /// 如果不存在则创建配置文件config.ini
        /// </summary>
        private void CreateXmlFile()
        {
            string account = NewProtocol.CurrentToken.Info.Account;
            string filePath = AppDomain.CurrentDomain.BaseDirectory + @"users\" + account + @"\DrawLineData\config.ini";
            string dirPath = AppDomain.CurrentDomain.BaseDirectory + @"users\" + account + @"\DrawLineData\";
            if (!System.IO.Directory.Exists(dirPath))
            {
                System.IO.Directory.CreateDirectory(dirPath);
            }
            if (!System.IO.File.Exists(filePath))
            {
                // File.Create returns an open stream. It is disposed at once so that an empty file
                // is left and not held open.
                System.IO.File.Create(filePath).Dispose();
            }
        }

        /// <summary>
        /// 加载所有画线图标
        /// </summary>
        private void LoadAllDrawlineButtons()
        {
            // Rebuilds from scratch on every Loaded. Previous buttons are dropped, so handlers are
            // attached to fresh instances only.
            AllZiZhuButtonDic.Clear();
            BtnZiZhuList.Clear();
            foreach (KeyValuePair<string, string> zizhuKv in DrawlineConfigSetting.AllZiZhuDic)
            {
                SimpleSvgButton btn = CreateSimpleSvgButton(zizhuKv.Key, zizhuKv.Value);
                // Entries without a geometry return null and get no button, so they can never
                // appear in the panel.
                if (btn != null)
                {
                    // On a key collision the first button is kept. A rejected button still gets
                    // the handler below but is never shown.
                    if (!AllZiZhuButtonDic.ContainsKey(zizhuKv.Key))
                    {
                        AllZiZhuButtonDic.Add(zizhuKv.Key, btn);
                    }
                    btn.MouseDown += new MouseButtonEventHandler(ZiZhuButton_MouseDown);
                    btn.Focusable = true;
                }
            }
        }

        /// <summary>
        /// 创建基本画线图标
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="name">名字</param>
        /// <returns>图标</returns>
        private SimpleSvgButton CreateSimpleSvgButton(string key, string name)
        {
            SimpleSvgButton simpleSvgButton = new SimpleSvgButton()
            {
                Name = name,
                IconWidth = 12,
                IconHeight = 12,
                Margin = new Thickness(0, 0, 1, 0),
                CornerRadius = _cornerRadius,
                MainBorderWidth = _buttonWidth,
                MainBorderHeight = _buttonHeight,
                MainBorderBackgroudKey = _buttonBackgroundBrushKey,
                MainBorderMouseEnterBackgroundBrushKey = _buttonMouseEnterBackgroundBrushKey,
                ToolTip = name
            };
            // "chengya" has no icon of its own and borrows the straight-line geometry. Its Name
            // and ToolTip still come from its own display name.
            if (key == "chengya")
            {
                key = "straightline";
            }
            string geometryStr = "";
            // The geometry value is a resource key, which is handed to the button as
            // MainIconGeometryKey.
            if (DrawlineConfigSetting.AllNameGeometryDic.TryGetValue(key, out geometryStr))
            {
                simpleSvgButton.MainIconGeometryKey = geometryStr;
                return simpleSvgButton;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Fills the visible panel from the given keys in list order. Keys with no built button are
        /// skipped silently, so the panel can hold fewer buttons than the list has keys.
        /// </summary>
        public void ReLoadLineBtnGroup(List<string> linesKey)
        {
            // An empty list leaves the current panel and BtnZiZhuList untouched instead of
            // clearing them.
            if (linesKey.Count <= 0)
            {
                return;
            }
            // The panel is cleared before buttons are re-added, because a WPF element can only
            // have one parent. It also drops buttons whose keys are no longer listed.
            ZiZhuButtonsPanel.Children.Clear();
            BtnZiZhuList.Clear();
            foreach (string itemKey in linesKey)
            {
                SimpleSvgButton btn;
                if (AllZiZhuButtonDic.TryGetValue(itemKey, out btn))
                {
                    BtnZiZhuList.Add(btn);
                    ZiZhuButtonsPanel.Children.Add(btn);
                }
            }
        }

        /// <summary>
        /// Applies the manager's stored toggles to this control's buttons. It only ever checks
        /// buttons, so a toggle that is off keeps whatever state the XAML gave it.
        /// </summary>
        public void ResetButtonCheckedState()
        {
            DrawlineManager.GetInstance().UnCheckZiZhuButton("");
            if (DrawlineManager.GetInstance().IsCixiState)
            {
                this.画线节点自动吸附.IsChecked = true;
            }
            if (DrawlineManager.GetInstance().EnableCrossPeriodDrawline)
            {
                this.跨周期画线.IsChecked = true;
            }
            if (DrawlineManager.GetInstance().IsContinueState)
            {
                this.连续画线.IsChecked = true;
            }
            // When the lines are hidden, the hide button is swapped for the show button. The
            // reverse swap is not done here.
            if (!DrawlineManager.GetInstance().IsVisibleState)
            {
                this.全部显示.Visibility = Visibility.Visible;
                this.全部隐藏.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 从自定义设置里面重新加载画线按钮组
        /// </summary>
        public void LoadCutsomSelectedLineButton()
        {
            // Called after the user edits the custom set, to redraw the panel from the saved keys.
            ReLoadLineBtnGroup(DrawlineConfigSetting.CustomDrawlinesKeys);
        }

        /// <summary>
        /// 不选中按钮组中的所有按钮
        /// </summary>
        /// <param name="exceptBtnName">按钮名称</param>
        public void UnCheckZiZhuButton(string exceptBtnName)
        {
            // Scans the visible buttons only. Buttons in AllZiZhuButtonDic that are not on the
            // panel are never touched.
            foreach (SimpleSvgButton itembtn in BtnZiZhuList)
            {
                if (itembtn.IsChecked && itembtn.Name != exceptBtnName)
                {
                    itembtn.IsChecked = false;
                    // Stops after the first match, so at most one button is unchecked per call.
                    // This relies on at most one line tool being checked at a time.
                    break;
                }
            }
        }
    }
}
