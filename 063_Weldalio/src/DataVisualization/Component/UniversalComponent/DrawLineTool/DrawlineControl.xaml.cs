/*
 * Provides the chart toolbar of line-drawing tools as a WPF user control. It works with the
 * DrawlineManager, DrawlineStateManager and popup singletons. The constructor makes sure a
 * per-account config.ini exists and collects the fixed XAML toolbar buttons. On Loaded it builds
 * one button per entry of DrawlineConfigSetting.AllZiZhuDic, shows the user's configured subset in
 * ZiZhuButtonsPanel, and copies toggle states from DrawlineManager onto the toolbar. Pressing a
 * custom tool toggles it, unchecks the other tools through the manager and opens the drawing popup
 * at the button; toolbar buttons are dispatched by their Tag, parsed as DrawlineOperation. When
 * the panel is too short, trailing custom buttons are hidden.
 */
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public partial class DrawlineControl : UserControl, IDisposable
    {
        /// <summary>
        /// Action id sent with every click report from this control, both for custom tool buttons
        /// and for toolbar buttons.
        /// </summary>
        private const int DrawLineToolClickActionId = 25203;

        /// <summary>
        /// Set true on mouse enter and on pressing a custom tool; on mouse leave it stays true only
        /// while some custom tool is checked.
        /// </summary>
        public bool IsEndDrawAction
        {
            get { return (bool)GetValue(IsEndDrawActionProperty); }
            set { SetValue(IsEndDrawActionProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so the default value is false.
        /// </summary>
        public static DependencyProperty IsEndDrawActionProperty =
                                    DependencyProperty.Register("IsEndDrawAction", typeof(bool), typeof(DrawlineControl));
        /// <summary>
        /// Maps DrawLineKey constants to display labels for straight-line tools; the next three
        /// dictionaries have the same key-to-label shape for shapes, time and space tools, and
        /// annotations.
        /// </summary>
        Dictionary<string, string> _allXianTiaoDic = new Dictionary<string, string>()
        {
          #region 线条划线
            { DrawLineKey.STRAIGHTLINE, "直线" },
            { DrawLineKey.HALFLINE, "射线" },
            { DrawLineKey.XIANDUAN, "线段" },
            { DrawLineKey.ARROW, "箭头线段" },
            { DrawLineKey.SHUIPING, "水平线" },
            { DrawLineKey.CHUIZHI, "垂直线" },
            { DrawLineKey.PINGXING, "平行线" },
            { DrawLineKey.CHANNEL, "通道线" },
          #endregion
        };

        Dictionary<string, string> _allTuXingDic = new Dictionary<string, string>()
        {
          #region 画图形
            { DrawLineKey.RECTANGEL, "矩形" },
            { DrawLineKey.CIRCLE, "圆" },
          #endregion
        };

        Dictionary<string, string> _allShiKongDic = new Dictionary<string, string>()
        {
          #region 时空
            { DrawLineKey.PERIOD, "等周期线" },
            { DrawLineKey.FIBPERIOD, "斐波那契周期线" },
            { DrawLineKey.GOLDENLINE, "黄金分割线" },
            { DrawLineKey.JIANGEN, "江恩角度线" },
            { DrawLineKey.THREELAIGN, "三浪线" },
            { DrawLineKey.FIVEWAVE, "五浪线" },
            { DrawLineKey.EIGHTLANG, "八浪线" },
            { DrawLineKey.AMPLITUDERULER, "幅度尺" },
            { DrawLineKey.TIMERULER, "时间尺" },
            { DrawLineKey.WAVERULER, "波浪尺" },
            { DrawLineKey.SPEEDLINE, "速阻线" },
          #endregion
        };
        Dictionary<string, string> _allBiaoZhuDic = new Dictionary<string, string>()
        {
          #region 裁剪，标注
            { DrawLineKey.TEXTICON, "文本" },
          #endregion
        };

        /// <summary>
        /// Size, corner and brush settings applied to every button built by CreateSimpleSvgButton.
        /// </summary>
        private int _buttonWidth = 28;
        private int _buttonHeight = 20;
        private string _buttonBackgroundBrushKey = BrushKeys.F1;
        private string _buttonMouseEnterBackgroundBrushKey = BrushKeys.T2;
        private double _cornerRadius = 1;

        // 自助选线工具每个按钮的名字
        public Dictionary<string, SimpleSvgButton> AllZiZhuButtonDic = new Dictionary<string, SimpleSvgButton>();
        /// <summary>
        /// Custom tool buttons now placed in ZiZhuButtonsPanel, in the order of the configured
        /// keys; a subset of AllZiZhuButtonDic, and HandleControlSizeChanged hides its entries from
        /// the end.
        /// </summary>
        public List<SimpleSvgButton> BtnZiZhuList { get; set; } = new List<SimpleSvgButton>();
        /// <summary>
        /// Fixed toolbar buttons declared in XAML, filled in the constructor once
        /// InitializeComponent has created them.
        /// </summary>
        public List<SimpleSvgButton> BtnToolBarList = new List<SimpleSvgButton>();
        public DrawlineControl()
        {
            // Must run first, because the named XAML elements used below (更多画线, LocationBtn and
            // others) exist only after it.
            InitializeComponent();
            // Ensures the per-account config directory and file exist before any button handler
            // saves settings into them.
            CreateXmlFile();
            //添加画线工具栏控件
            BtnToolBarList.Add(更多画线);
            BtnToolBarList.Add(连续画线);
            BtnToolBarList.Add(画线节点自动吸附);
            BtnToolBarList.Add(跨周期画线);
            BtnToolBarList.Add(全部隐藏);
            BtnToolBarList.Add(全部显示);
            BtnToolBarList.Add(全部删除);
            // Custom buttons are built on Loaded rather than here.
            Loaded += DrawlineToolBar_Loaded;
            // The fixed state is read only once, here: the hover handlers are attached only when
            // the toolbar is not fixed, and toggling Location later does not attach or detach
            // them.
            if (!DrawlineStateManager.GetInstance().IsFixed)
            {
                IsEndDrawAction = false;
                MouseEnter += DrawlineControl_MouseEnter;
                MouseLeave += DrawlineControl_MouseLeave;
                LocationBtn.IconFillHoverBrushKey = BrushKeys.T4;
            }
            else
            {
                LocationBtn.IconFillHoverBrushKey = BrushKeys.T4;
                LocationBtn.IconFillBrushKey = BrushKeys.T4;
            }
        }

        private void DrawlineToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            // Must precede ReLoadLineBtnGroup, which looks up buttons in the AllZiZhuButtonDic
            // filled here.
            LoadAllDrawlineButtons();
            ReLoadLineBtnGroup(DrawlineConfigSetting.CustomDrawlinesKeys);
            // An empty name excludes no button, so the manager is asked to clear every checked
            // tool.
            DrawlineManager.GetInstance().UnCheckZiZhuButton("");

            // The three toggle buttons mirror the manager's current state, which their click
            // handlers both set and persist.
            if (DrawlineManager.GetInstance().IsCixiState)
            {
                画线节点自动吸附.IsChecked = true;
            }

            if (DrawlineManager.GetInstance().EnableCrossPeriodDrawline)
            {
                跨周期画线.IsChecked = true;
            }

            if (DrawlineManager.GetInstance().IsContinueState)
            {
                连续画线.IsChecked = true;
            }

            // When drawings are hidden, the Show button replaces the Hide button; Hidden keeps the
            // layout slot, so the toolbar does not shift.
            if (!DrawlineManager.GetInstance().IsVisibleState)
            {
                全部显示.Visibility = Visibility.Visible;
                全部隐藏.Visibility = Visibility.Hidden;
            }
            if (!DrawlineStateManager.GetInstance().IsFixed)
            {
                // Going false to true to false raises two change notifications, so anything
                // reacting to the property sees a transition even though the value was already
                // false.
                IsEndDrawAction = true;
                IsEndDrawAction = false;
            }

            // Share is shown only when the DrawLineShare special config flag is set; the default
            // is false.
            if (Helpers.GetSpecialConfig(Functions.DrawLineShare, false))
            {
                分享.Visibility = Visibility.Visible;
            }
            else
            {
                分享.Visibility = Visibility.Hidden;
            }
            InitTip();
        }

        /// <summary>
        /// Builds a themed, wrapping tooltip for the 说明 element from a fixed text.
        /// </summary>
        void InitTip()
        {
            Border border = new Border() { Background = Theme.Brushes[BrushKeys.F1] };
            TextBlock tb = new TextBlock()
            {
                FontSize = 12,
                Foreground = Theme.Brushes[BrushKeys.C2],
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(4),
            };
            border.Child = tb;
            tb.Text = "原智能画线：\r\n支撑压力线，可通过键盘精灵70调用\r\n黄金分割线，可通过键盘精灵71调用";
            说明.ToolTip = border;
        }

        private void DrawlineControl_MouseEnter(object sender, MouseEventArgs e)
        {
            IsEndDrawAction = true;
        }

        private void DrawlineControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Keeps IsEndDrawAction raised after the pointer leaves if a custom tool is still
            // selected for drawing.
            IsEndDrawAction = BtnZiZhuList.Any(it => it.IsChecked == true);
        }

        /// <summary>
        /// Attached in LoadAllDrawlineButtons to every custom tool button; a press toggles that
        /// tool and either starts drawing with it or returns to the pointer.
        /// </summary>
        private void ZiZhuButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsEndDrawAction = true;
            AnchorPointValueWindow.GetInstance().HidePointValueWindow();

            SimpleSvgButton button = sender as SimpleSvgButton;
            // Buttons are made Focusable in LoadAllDrawlineButtons, so this focus call can take
            // effect.
            button.Focus();
            // 如果当前有悬浮窗，清空该悬浮窗
            DrawlineAllToolPopup.GetInstance().RemoveUnfinishLine();

            button.IsChecked = !button.IsChecked;

            // On select: other tools are unchecked, the charts are told which tool is selected,
            // and the popup is opened at screen point (1,1) inside this button.
            if (button.IsChecked)
            {
                // 设置当前按钮为选中，其他按钮则全部取消选中状态、恢复默认状态
                DrawlineManager.GetInstance().UnCheckZiZhuButton(button.Name);
                var eventArgs = new DrawlineControlStateChartEventArgs(this, DrawlineControlStateType.DrawlineSelected);
                eventArgs.SelectedButtonName = button.Name;
                eventArgs.IsChecked = true;
                DrawlineManager.GetInstance().DrawlineContorlStateSync(eventArgs);
                var point =  button.PointToScreen(new Point(1, 1));
                DrawlineAllToolPopup.GetInstance().InitDrawline(button.Name, point);

                // 打点
                WeldalioBratenor.Current.SendActionNew(DrawLineToolClickActionId,
                    WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown,
                    new string[] { "个股", "图表", "画线工具栏", button.Name });
            }
            else
            {
                // On deselect: the manager goes back to the pointer tool, every tool is unchecked
                // and the hover toolbar is hidden.
                DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                DrawlineManager.GetInstance().UnCheckZiZhuButton("");

                DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
            }
        }

        /// <summary>
        /// Cancels any drawing in progress: removes the unfinished line, sets every chart function
        /// to DrawLineState.None, restores the pointer tool and unchecks all custom tools. Used
        /// before hiding all and before sharing.
        /// </summary>
        private static void ResetDrawlineToolBar()
        {
            DrawlineAllToolPopup.GetInstance().RemoveUnfinishLine();

            DrawlineManager.GetInstance().DrawLineChartFunctions.ForEach(fun =>
            {
                fun.CurrentState = DrawLineState.None;
            });
            DrawlineManager.GetInstance().ToolType = ToolType.Pointer;

            DrawlineManager.GetInstance().UnCheckZiZhuButton("");
        }

        /// <summary>
        /// 按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ToolButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SimpleSvgButton btn = sender as SimpleSvgButton;
            // A disabled button is ignored entirely, before its check state is toggled.
            if (!btn.IsEnabled)
            {
                return;
            }
            // The toggle happens before the Tag is parsed, so a button whose Tag is not a
            // DrawlineOperation name still flips its check state and then returns.
            btn.IsChecked = !btn.IsChecked;
            // This Enum.TryParse overload is case-sensitive, so a Tag must spell a member name
            // exactly, for example "SnapToNodes".
            if (!Enum.TryParse(typeof(DrawlineOperation), (string)btn.Tag, out var operation)) { return; }
            // Unboxes the parsed object into the enum for the switch.
            if (operation is DrawlineOperation operationEnum)
            {
                switch (operationEnum)
                {
                    // 更多画线
                    case DrawlineOperation.MoreDrawlines:

                        // Only opening counts: when the toggle leaves the button unchecked,
                        // nothing more happens here.
                        if (btn.IsChecked)
                        {
                            DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                            DrawlineManager.GetInstance().UnCheckZiZhuButton("");
                            DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                            AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                            // 显示自定义选择画线工具窗口
                            DrawlineAllToolPopup.GetInstance().ShowAllDrawlineWindow(btn);
                        }

                        break;

                    // 连续画线
                    case DrawlineOperation.ContinuousDrawLines:
                        // The toggle is kept in the manager and persisted as bool.ToString(), that
                        // is "True" or "False".
                        DrawlineManager.GetInstance().SetDrawlineContinue(btn.IsChecked);
                        DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.lianxu.ToString(), btn.IsChecked.ToString());
                        break;

                    // 画线节点自动吸附
                    case DrawlineOperation.SnapToNodes:
                        // The snap state is set on the manager, broadcast to charts as a Selected
                        // event naming this button, then persisted.
                        DrawlineManager.GetInstance().IsCixiState = btn.IsChecked;
                        DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(this, DrawlineControlStateType.Selected)
                        {
                            IsChecked = btn.IsChecked,
                            SelectedButtonName = btn.Name
                        });
                        DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.cixi.ToString(), btn.IsChecked.ToString());
                        break;

                    // 跨周期画线
                    case DrawlineOperation.DrawlineCrossPeriods:
                        DrawlineManager.GetInstance().EnableCrossPeriodDrawline = btn.IsChecked;
                        DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(this, DrawlineControlStateType.Selected)
                        {
                            IsChecked = btn.IsChecked,
                            SelectedButtonName = btn.Name
                        });
                        DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.crossperioddrawline.ToString(), btn.IsChecked.ToString());
                        break;

                    // 全部隐藏画线
                    case DrawlineOperation.HideAllDrawline:
                        // Drawing is reset first, so no tool stays active while lines are hidden;
                        // the button then unchecks itself and acts as a momentary action, and
                        // "hide" is persisted.
                        ResetDrawlineToolBar();
                        DrawlineManager.GetInstance().HideAllDrawlines();
                        DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(this, DrawlineControlStateType.Visible)
                        {
                            IsVisible = false
                        });
                        DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                        AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                        btn.IsChecked = false;
                        DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.visible.ToString(), "hide");
                        break;

                    // 全部显示画线
                    case DrawlineOperation.ShowAllDrawline:
                        // Mirrors the hide case without the reset, persisting "visible".
                        DrawlineManager.GetInstance().ShowAllDrawlines();
                        DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(this, DrawlineControlStateType.Visible)
                        {
                            IsVisible = true
                        });
                        DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                        AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                        btn.IsChecked = false;
                        DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.visible.ToString(), "visible");
                        break;

                    // 删除全部画线
                    case DrawlineOperation.DeleteAllDrawline:
                        // Nothing is broadcast or persisted here; the button just unchecks itself.
                        DrawlineManager.GetInstance().DeleteAllDrawline();
                        btn.IsChecked = false;
                        break;

                    case DrawlineOperation.ShareDrawline:
                        // Drawing is reset before the share starts; the button is unchecked only
                        // after the awaited share completes.
                        ResetDrawlineToolBar();
                        // 画线分享
                        await DrawlineManager.GetInstance().ShareDrawline(Parent as FrameworkElement);
                        btn.IsChecked = false;
                        break;

                    // 锁定(画线是否自动消失)
                    case DrawlineOperation.Location:
                        // Flips the fixed state and notifies any OnAutoCheckBoxChecked subscriber;
                        // the button keeps the check state set by the toggle above.
                        DrawlineStateManager.GetInstance().IsFixed = !DrawlineStateManager.GetInstance().IsFixed;
                        DrawlineManager.GetInstance().OnAutoCheckBoxChecked?.Invoke(DrawlineStateManager.GetInstance().IsFixed);
                        break;

                    default:
                        break;
                }


                // 其他按钮点击打点
                if (operation.Equals(DrawlineOperation.Location))
                {
                    WeldalioBratenor.Current.SendActionNew(DrawLineToolClickActionId,
                        WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown,
                        new string[] { "个股", "图表", "画线工具栏", "锁定" });
                }
                else
                {
                    WeldalioBratenor.Current.SendActionNew(DrawLineToolClickActionId,
                        WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown,
                        new string[] { "个股", "图表", "画线工具栏", btn.Name });
                }
            }
        }

        /// <summary>
        /// 控件销毁
        /// </summary>
        public void Dispose()
        {
            // Unregisters this control from the manager.
            DrawlineManager.GetInstance().RemoveDrawlineControl(this);
        }

        private void CreateXmlFile()
        {
            var account = NewProtocol.CurrentToken.Info.Account;
            var filePath = AppDomain.CurrentDomain.BaseDirectory + "users\\" + account + "\\DrawLine_New\\config.ini";
            var dirPath = AppDomain.CurrentDomain.BaseDirectory + "users\\" + account + "\\DrawLine_New\\";
            if (!System.IO.Directory.Exists(dirPath))
            {
                System.IO.Directory.CreateDirectory(dirPath);
            }
            if (!System.IO.File.Exists(filePath))
            {
                // File.Create returns an open stream, which is disposed at once so the file is not
                // held open.
                System.IO.File.Create(filePath).Dispose();
            }
        }

        /// <summary>
        /// Rebuilds the full key-to-button map from AllZiZhuDic. A key with no geometry gets no
        /// button; for a repeated key the first button is kept in the map, although every created
        /// button still gets the mouse-down handler.
        /// </summary>
        private void LoadAllDrawlineButtons()
        {
            AllZiZhuButtonDic.Clear();
            // Panel children are not cleared here; ReLoadLineBtnGroup clears them before
            // refilling.
            BtnZiZhuList.Clear();
            foreach (var item in DrawlineConfigSetting.AllZiZhuDic)
            {
                var button = CreateSimpleSvgButton(item.Key, item.Value);
                if (button != null)
                {
                    if (!AllZiZhuButtonDic.ContainsKey(item.Key))
                    {
                        AllZiZhuButtonDic.Add(item.Key, button);
                    }
                    button.MouseDown += ZiZhuButton_MouseDown;
                    button.Focusable = true;
                }
            }
        }

        /// <summary>
        /// The display name becomes both the button Name and its tooltip. The method returns null
        /// when AllNameGeometryDic has no icon for the key, so callers must check.
        /// </summary>
        private SimpleSvgButton CreateSimpleSvgButton(string key, string name)
        {
            var button = new SimpleSvgButton()
            {
                Name = name,
                Margin = new Thickness(2),
                CornerRadius = _cornerRadius,
                MainBorderWidth = _buttonWidth,
                MainBorderHeight = _buttonHeight,
                MainBorderBackgroudKey = _buttonBackgroundBrushKey,
                MainBorderMouseEnterBackgroundBrushKey = _buttonMouseEnterBackgroundBrushKey,
                ToolTip = name,
            };
            if (key == DrawLineKey.CHENGYA)
            {
                // CHENGYA keys are drawn with the STRAIGHTLINE icon.
                key = DrawLineKey.STRAIGHTLINE;  // 对旧版本的兼容  承压线逻辑改为直线逻辑
            }
            if (DrawlineConfigSetting.AllNameGeometryDic.TryGetValue(key, out var geometryKey))
            {
                button.MainIconGeometryKey = geometryKey;
                return button;
            }
            return null;
        }

        /// <summary>
        /// 切换不同的用户
        /// </summary>
        public void ReLoadLineBtnGroup(List<string> linesKey)
        {
            // An empty key list returns early and leaves the current buttons and panel as they
            // are.
            if (linesKey.Count <= 0)
            {
                return;
            }
            //清理子类内容
            ZiZhuButtonsPanel.Children.Clear();
            BtnZiZhuList.Clear();
            for (int i = 0; i < linesKey.Count; i++)
            {
                // Keys with no built button are skipped; the rest keep the order of linesKey.
                if (AllZiZhuButtonDic.TryGetValue(linesKey[i], out var button))
                {
                    BtnZiZhuList.Add(button);
                    ZiZhuButtonsPanel.Children.Add(button);
                }
            }
            if (BtnZiZhuList.Count > 0)
            {
                // Uses the control's ActualHeight; while it is still 0, showMaxHeight comes out
                // negative and nothing is changed.
                HandleControlSizeChanged(ActualHeight);
            }
        }

        /// <summary>
        /// 重新加载自助插入的选线工具
        /// </summary>
        public void LoadCutsomSelectedLineButton()
        {
            // Reloads the panel from the current CustomDrawlinesKeys, as on Loaded.
            ReLoadLineBtnGroup(DrawlineConfigSetting.CustomDrawlinesKeys);
        }

        public void UnCheckZiZhuButton(string exceptBtnName)
        {
            foreach (var item in BtnZiZhuList)
            {
                // Stops after the first checked button whose name differs, so at most one button
                // is unchecked per call.
                if (item.IsChecked && item.Name != exceptBtnName)
                {
                    item.IsChecked = false;
                    break;
                }
            }
        }

        private void ZiZhuButtonsPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (BtnZiZhuList.Count <= 0)
            {
                return;
            }
            // Here the panel's new height is passed, while ReLoadLineBtnGroup passes the whole
            // control's height.
            HandleControlSizeChanged(e.NewSize.Height);
        }

        private void HandleControlSizeChanged(double height)
        {
            // Space left for custom buttons after the GludeTools area and fixed offsets; for
            // example a height of 300 with GludeTools at 100 leaves 156.
            var showMaxHeight = height - GludeTools.ActualHeight - 40 - 4;
            if (showMaxHeight <= 0)
            {
                return;
            }
            //求出单个按钮的实际的高度
            double singleLineHeight = BtnZiZhuList.FirstOrDefault().MainBorderHeight + BtnZiZhuList.FirstOrDefault().Margin.Top + BtnZiZhuList.FirstOrDefault().Margin.Bottom;

            //求出所有按钮实际需要的总高度
            var totalBtnHeight = BtnZiZhuList.Count * singleLineHeight;
            // When everything fits, all buttons are made visible again, undoing any earlier hiding
            // after a shrink.
            if (totalBtnHeight <= showMaxHeight)
            {
                for (int i = 0; i < BtnZiZhuList.Count; i++)
                {
                    BtnZiZhuList[i].Visibility = Visibility.Visible;
                }
                return;
            }
            // With 10 buttons, the total is 10 × 24 = 240. Against 156 available, count = ceil(84
            // / 24) = 4. Any overflow of less than one button still gives at least 1.
            var count = (int)Math.Ceiling((totalBtnHeight - showMaxHeight) / singleLineHeight);
            count = Math.Max(count, 1);

            //总高度大于可设置的显示的高度, 需要隐藏显示一部分设置按钮
            if (count > BtnZiZhuList.Count)
            {
                for (int i = 0; i < BtnZiZhuList.Count; i++)
                {

                    BtnZiZhuList[i].Visibility = Visibility.Visible;
                }
                return;
            }
            // Hiding walks from the end of the list, so the buttons placed first stay visible.
            // With count = 4, indices i = 0..3 hide the last four buttons.
            for (int i = 0; i < BtnZiZhuList.Count; i++)
            {
                // 隐藏数量，设置逆序隐藏按钮
                if (i >= count)
                {
                    // Earlier buttons are set Visible again, so growing the panel restores buttons
                    // hidden at a smaller size; Hidden rather than Collapsed keeps each slot's
                    // space.
                    BtnZiZhuList[BtnZiZhuList.Count - i - 1].Visibility = Visibility.Visible;
                }
                else
                {
                    BtnZiZhuList[BtnZiZhuList.Count - i - 1].Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Member names must match the Tag strings of the toolbar buttons, because
        /// ToolButton_MouseLeftButtonUp parses Tag by name.
        /// </summary>
        enum DrawlineOperation
        {
            /// <summary>
            /// 更多画线
            /// </summary>
            MoreDrawlines,

            /// <summary>
            /// 连续画线
            /// </summary>
            ContinuousDrawLines,

            /// <summary>
            /// 画线节点自动吸附
            /// </summary>
            SnapToNodes,

            /// <summary>
            /// 跨周期画线
            /// </summary>
            DrawlineCrossPeriods,

            /// <summary>
            /// 全部隐藏画线
            /// </summary>
            HideAllDrawline,

            /// <summary>
            /// 全部显示画线
            /// </summary>
            ShowAllDrawline,

            /// <summary>
            /// 删除全部画线
            /// </summary>
            DeleteAllDrawline,

            /// <summary>
            /// 画线分享
            /// </summary>
            ShareDrawline,

            /// <summary>
            /// 锁定
            /// </summary>
            Location,
        }
    }
}
