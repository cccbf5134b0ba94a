/*
 * Provides a WPF drawing toolbar for charts: a panel of line-type buttons built from
 * configuration, plus a row of fixed tool toggles. On construction it makes sure config.ini exists
 * in the user config directory. On Loaded it creates one button per entry of
 * DrawlineConfigSetting.AllZiZhuDic, puts the ones listed in CustomDrawlinesKeys into
 * ZiZhuButtonsPanel, and restores toggle states from the DrawlineManager singleton. Line-type
 * clicks start a drawing through DrawlineAllToolPopup, while tool clicks are dispatched by Tag to
 * DrawlineManager and persisted through DrawlineConfigSetting.SaveInitProfile. When the panel runs
 * short of height, it hides line-type buttons from the bottom up.
 */
using ToolSet = Weldalio.Measurablity.ToolSet;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.DrawLineLib.Define;
using Weldalio.DrawLineLib.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    ///     DrawlineControl.xaml 的交互逻辑
    /// </summary>
    public partial class DrawlineControl : UserControl, IDisposable, IDrawlineControl
    {
        /// <summary>
        /// Tool buttons carry one of these member names as a string Tag, and
        /// ToolButton_MouseLeftButtonUp parses that Tag with Enum.TryParse, so a Tag must match a
        /// name exactly or the click only flips the check state.
        /// </summary>
        private enum DrawlineOperation
        {
            MoreDrawlines,
            ContinuousDrawLines,
            SnapToNodes,
            DrawlineCrossPeriods,
            HideAllDrawline,
            ShowAllDrawline,
            DeleteAllDrawline,
            ShareDrawline,
            Location,
        }

        /// <summary>
        /// Goes true while the pointer is over the control or a line-type button is checked, and
        /// false otherwise, unless the toolbar is fixed, in which case the mouse handlers are never
        /// attached.
        /// </summary>
        public bool IsEndDrawAction
        {
            get { return (bool)GetValue(IsEndDrawActionProperty); }
            set { SetValue(IsEndDrawActionProperty, value); }
        }

        /// <summary>
        /// Holds the subset of AllZiZhuButtonDic currently placed in ZiZhuButtonsPanel, in the
        /// order of the configured keys; the resize logic and UnCheckZiZhuButton work only on this
        /// list.
        /// </summary>
        public List<SimpleSvgButton> BtnZiZhuList { get; set; } = new List<SimpleSvgButton>();

        public List<SimpleSvgButton> BtnToolBarList = new List<SimpleSvgButton>();

        /// <summary>
        /// Registered without metadata, so the property starts at false until the constructor or a
        /// handler sets it.
        /// </summary>
        public static DependencyProperty IsEndDrawActionProperty =
            DependencyProperty.Register("IsEndDrawAction", typeof(bool), typeof(DrawlineControl));

        /// <summary>
        /// Size, brush keys and corner radius are copied onto every generated line-type button;
        /// with a height of 20 and a margin of 2 on each side, one button takes 24 units in the
        /// resize calculation.
        /// </summary>
        private int _buttonWidth = 28;
        private int _buttonHeight = 20;

        private string _buttonBackgroundBrushKey = "Brush.F1";
        private string _buttonMouseEnterBackgroundBrushKey = "Brush.T2";

        private double _cornerRadius = 1;


        public DrawlineControl()
        {
            InitializeComponent();
            // Runs first so the per-account config.ini exists before any configuration is read.
            CreateXmlFile();
            HandleUIInitialized();
            // Only the seven toggle buttons are listed here; LocationBtn and the share button are
            // handled separately.
            BtnToolBarList.Add(moredrawline);
            BtnToolBarList.Add(lianxu);
            BtnToolBarList.Add(cixi);
            BtnToolBarList.Add(crossperioddrawline);
            BtnToolBarList.Add(hide);
            BtnToolBarList.Add(visible);
            BtnToolBarList.Add(delete);

            Loaded += DrawlineToolBar_Loaded;
            // In the unfixed mode, enter and leave events drive IsEndDrawAction; in the fixed mode
            // those handlers are left out and the location icon keeps the T4 brush even when not
            // hovered.
            if (!DrawlineStateManager.GetInstance().IsFixed)
            {
                IsEndDrawAction = false;
                MouseEnter += DrawlineControl_MouseEnter;
                MouseLeave += DrawlineControl_MouseLeave;
                LocationBtn.IconFillHoverBrushKey = "Brush.T4";
            }
            else
            {
                LocationBtn.IconFillHoverBrushKey = "Brush.T4";
                LocationBtn.IconFillBrushKey = "Brush.T4";
            }
        }

        private void DrawlineToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            // The full button dictionary must be built before ReLoadLineBtnGroup, which only looks
            // buttons up in it; both methods clear their collections first, so a repeated Loaded
            // rebuilds the panel instead of appending.
            LoadAllDrawlineButtons();
            ReLoadLineBtnGroup(DrawlineConfigSetting.CustomDrawlinesKeys);

            // The toggle states below are restored from the manager singleton, so several toolbars
            // stay consistent with the shared drawing state.
            DrawlineManager.GetInstance().UnCheckZiZhuButton("");
            if (DrawlineManager.GetInstance().IsCixiState)
            {
                cixi.IsChecked = true;
            }

            if (DrawlineManager.GetInstance().EnableCrossPeriodDrawline)
            {
                crossperioddrawline.IsChecked = true;
            }

            if (DrawlineManager.GetInstance().IsContinueState)
            {
                lianxu.IsChecked = true;
            }

            // Only one of the hide and visible buttons is shown at a time; when lines are
            // currently hidden, the visible button takes the place of hide.
            if (!DrawlineManager.GetInstance().IsVisibleState)
            {
                visible.Visibility = Visibility.Visible;
                hide.Visibility = Visibility.Collapsed;
            }

            if (!DrawlineStateManager.GetInstance().IsFixed)
            {
                // Setting true and then false forces a real value change, so anything watching the
                // property sees a transition even when it was already false; it ends false.
                IsEndDrawAction = true;
                IsEndDrawAction = false;
            }

            // The share button appears only when the Enable_Drawline_Share_Function bit is set in
            // the FunctionTypes flags.
            分享.Visibility = (DrawLineControler.Current.FunctionTypes & DrawLineFunctionType.Enable_Drawline_Share_Function)
                              == DrawLineFunctionType.Enable_Drawline_Share_Function
                ? Visibility.Visible
                : Visibility.Collapsed;
            InitTip();
        }

        private void InitTip()
        {
            // The tooltip is a themed Border with a wrapping TextBlock instead of a plain string,
            // so it picks up the F1 and C2 brushes.
            var content = new Border()
            {
                Background = Theme.Brushes[BrushKeys.F1],
            };

            var tx = new TextBlock()
            {
                FontSize = 12,
                Foreground = Theme.Brushes[BrushKeys.C2],
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(4),
            };
            content.Child = tx;
            tx.Text = "原智能画线：\r\n支撑压力线，可通过键盘精灵70调用\r\n黄金分割线，可通过键盘精灵71调用";

            说明.ToolTip = content;
        }


        private void DrawlineControl_MouseEnter(object sender, MouseEventArgs e)
        {
            IsEndDrawAction = true;
        }

        private void DrawlineControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving keeps the state true while any line-type button is still checked, so an
            // active drawing tool is not ended by moving the mouse away.
            IsEndDrawAction = BtnZiZhuList.Any(it => it.IsChecked) ? true : false;
        }

        private void HandleUIInitialized()
        {
            // LocationBtn is shown only under the Weldalio application style.
            LocationBtn.Visibility = DrawLineControler.Current.Theme.AppStyle == AppStyleFlg.Weldalio ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ZiZhuButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Before the toggle, any half-drawn line and the point value window are cleared, so
            // switching tools never leaves a partial line behind.
            IsEndDrawAction = true;
            AnchorPointValueWindow.GetInstance().HidePointValueWindow();
            var btn = sender as SimpleSvgButton;
            btn.Focus();
            DrawlineAllToolPopup.GetInstance().RemoveUnfinishLine();
            btn.IsChecked = !btn.IsChecked;

            if (btn.IsChecked)
            {
                // The manager unchecks the other line-type buttons by name and then broadcasts the
                // new selection.
                DrawlineManager.GetInstance().UnCheckZiZhuButton(btn.Name);
                DrawlineManager.GetInstance().DrawlineContorlStateSync(DataVisualization.Interface.DrawlineControlStateType.SelectedChanged, false, btn.Name, true, this);

                // The screen position of a point just inside the button's corner tells the popup
                // where the drawing tool was started.
                var point = btn.PointToScreen(new Point(1, 1));

                // Tag keeps the original configuration key, so a chengya button starts a chengya
                // drawing even though it shows the straightline icon.
                DrawlineAllToolPopup.GetInstance().InitDrawline(btn.Tag.ToString(), point);
                Weldalio.Measurablity.ToolSet.Current.BratenorControl?.AddAction(25203, Measurablity.BratenorInputDevice.MouseBtnL, Measurablity.BratenorUserInput.ButtonClick, Measurablity.BratenorBuryingType.Show, "个股", "图表", "画线工具栏", btn.Name);
            }
            else
            {
                // Unchecking returns the chart to the pointer tool and clears every line-type
                // selection.
                DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                DrawlineManager.GetInstance().UnCheckZiZhuButton("");

                DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
            }
        }

        /// <summary>
        /// Clears any unfinished line, sets every chart function back to DrawLineState.None and
        /// switches to the pointer, so no drawing is in progress before lines are hidden or shared.
        /// </summary>
        private static void ResetDrawlineToolBar()
        {
            DrawlineAllToolPopup.GetInstance().RemoveUnfinishLine();
            DrawlineManager.GetInstance().DrawLineChartFunctions.ForEach(
                fun => { fun.CurrentState = DrawLineState.None; });
            DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
            DrawlineManager.GetInstance().UnCheckZiZhuButton("");
        }

        private async void ToolButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var btn = sender as SimpleSvgButton;
            if (!btn.IsEnabled)
                return;

            // The check state is flipped before the Tag is parsed; the Hide, Show, Delete and
            // Share cases set it back to false, so those behave as momentary buttons, while the
            // other cases keep it as a toggle.
            btn.IsChecked = !btn.IsChecked;

            if (!Enum.TryParse<DrawlineOperation>((string)btn.Tag,
                out var operation))
                return;
            if (operation is DrawlineOperation)
                switch ((DrawlineOperation)operation)
                {
                    case DrawlineOperation.MoreDrawlines:
                        if (btn.IsChecked)
                        {
                            DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                            DrawlineManager.GetInstance().UnCheckZiZhuButton("");
                            DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                            AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                            DrawlineAllToolPopup.GetInstance().ShowAllDrawlineWindow(btn);
                        }

                        break;
                    case DrawlineOperation.ContinuousDrawLines:
                        DrawlineManager.GetInstance().SetDrawlineContinue(btn.IsChecked);
                        // The persisted value is the bool's string form, True or False, keyed by
                        // the button's config name, so the state can be read back on the next
                        // start.
                        DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.lianxu.ToString(), btn.IsChecked.ToString());
                        break;
                    case DrawlineOperation.SnapToNodes:
                        DrawlineManager.GetInstance().IsCixiState = btn.IsChecked;
                        DrawlineManager.GetInstance().DrawlineContorlStateSync(DataVisualization.Interface.DrawlineControlStateType.SelectedChanged, false, btn.Name, btn.IsChecked, this);
                        DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.cixi.ToString(), btn.IsChecked.ToString());
                        break;
                    case DrawlineOperation.DrawlineCrossPeriods:
                        DrawlineManager.GetInstance().EnableCrossPeriodDrawline = btn.IsChecked;
                        DrawlineManager.GetInstance().DrawlineContorlStateSync(DataVisualization.Interface.DrawlineControlStateType.SelectedChanged, false, btn.Name, btn.IsChecked, null);
                        DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.crossperioddrawline.ToString(), btn.IsChecked.ToString());
                        break;
                    case DrawlineOperation.HideAllDrawline:
                        ResetDrawlineToolBar();
                        DrawlineManager.GetInstance().HideAllDrawlines();
                        DrawlineManager.GetInstance().DrawlineContorlStateSync(DataVisualization.Interface.DrawlineControlStateType.DrawlineVisibleChanged, false, "", false, null);
                        DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                        AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                        btn.IsChecked = false;
                        // Visibility is persisted as the literal hide or visible instead of a
                        // bool.
                        DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.visible.ToString(), "hide");
                        break;
                    case DrawlineOperation.ShowAllDrawline:
                        DrawlineManager.GetInstance().ShowAllDrawlines();
                        DrawlineManager.GetInstance().DrawlineContorlStateSync(DataVisualization.Interface.DrawlineControlStateType.DrawlineVisibleChanged, true, "", false, null);
                        DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                        AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                        btn.IsChecked = false;
                        DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.visible.ToString(), "visible");
                        break;
                    case DrawlineOperation.DeleteAllDrawline:
                        DrawlineManager.GetInstance().DeleteAllDrawline();
                        btn.IsChecked = false;
                        break;
                    case DrawlineOperation.ShareDrawline:
                        ResetDrawlineToolBar();
                        // The method is async void, so the click handler returns at this await,
                        // and the check reset and the event logged below run only after sharing
                        // completes.
                        await DrawlineManager.GetInstance().ShareDrawline(Parent as FrameworkElement);
                        btn.IsChecked = false;
                        break;
                    case DrawlineOperation.Location:
                        // Flips the fixed mode and reports the new value through
                        // OnAutoCheckBoxChecked; the mouse handlers attached in the constructor
                        // are not changed here.
                        DrawlineStateManager.GetInstance().IsFixed = !DrawlineStateManager.GetInstance().IsFixed;
                        DrawlineManager.GetInstance().OnAutoCheckBoxChecked?.Invoke(DrawlineStateManager.GetInstance().IsFixed);
                        break;
                }


            // Every click logs event 25203; the location button is logged under a fixed label
            // instead of its Name.
            if (operation.Equals(DrawlineOperation.Location))
            {
                Weldalio.Measurablity.ToolSet.Current.BratenorControl?.AddAction(25203, Measurablity.BratenorInputDevice.MouseBtnL, Measurablity.BratenorUserInput.ButtonClick, Measurablity.BratenorBuryingType.Show, "个股", "图表", "画线工具栏", "锁定");
            }
            else
            {
                Weldalio.Measurablity.ToolSet.Current.BratenorControl?.AddAction(25203, Measurablity.BratenorInputDevice.MouseBtnL, Measurablity.BratenorUserInput.ButtonClick, Measurablity.BratenorBuryingType.Show, "个股", "图表", "画线工具栏", btn.Name);
            }
        }

        public void Dispose()
        {
            DrawlineManager.GetInstance().RemoveDrawlineControl(this);
        }

        private void CreateXmlFile()
        {
            // Only the directory and the file are created here; an existing config.ini is left as
            // it is, and a new one is created empty and closed at once.
            var account = DrawLineControler.Current.AccountStorage.Account;
            var filePath = Path.Combine(DrawLineControler.Current.AccountStorage.UserConfigDirectory, "config.ini");
            var directoryPath = DrawLineControler.Current.AccountStorage.UserConfigDirectory;
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            if (!File.Exists(filePath))
            {
                File.Create(filePath).Dispose();
            }

        }
        /// <summary>
        /// Maps every line-type configuration key to its generated button, whether shown or not;
        /// ReLoadLineBtnGroup picks from this map.
        /// </summary>
        public Dictionary<string, SimpleSvgButton> AllZiZhuButtonDic = new Dictionary<string, SimpleSvgButton>();
        private void LoadAllDrawlineButtons()
        {
            AllZiZhuButtonDic.Clear();
            BtnZiZhuList.Clear();

            foreach (var item in DrawlineConfigSetting.AllZiZhuDic)
            {
                var btn = CreateSimpleSvgButton(item.Key, item.Value);
                if (btn != null)
                {
                    // If a key repeats, the first button created for it is kept; every
                    // successfully created button still gets the mouse-down handler.
                    if (!AllZiZhuButtonDic.ContainsKey(item.Key))
                    {
                        AllZiZhuButtonDic.Add(item.Key, btn);
                    }

                    btn.MouseDown += ZiZhuButton_MouseDown;
                    btn.Focusable = true;
                }
            }
        }

        /// <summary>
        /// Builds a line-type button named after nameKey and tagged with key; it returns null when
        /// no icon geometry exists, and LoadAllDrawlineButtons then leaves that entry out.
        /// </summary>
        private SimpleSvgButton CreateSimpleSvgButton(string key, string nameKey)
        {
            var btn = new SimpleSvgButton
            {
                Name = nameKey,
                Margin = new Thickness(2),
                CornerRadius = _cornerRadius,
                MainBorderWidth = _buttonWidth,
                MainBorderHeight = _buttonHeight,
                MainBorderBackgroudKey = _buttonBackgroundBrushKey,
                MainBorderMouseEnterBackgroundBrushKey = _buttonMouseEnterBackgroundBrushKey,
                Tag = key
            };

            // A resource reference keyed by nameKey is used so the tooltip text follows later
            // resource changes.
            btn.SetResourceReference(ToolTipProperty, nameKey);

            // Only the icon lookup uses the remapped key; Tag was already set to the original key
            // above.
            if (key == "chengya")
            {
                key = "straightline";
            }

            if (DrawlineConfigSetting.AllNameGeometryDic.TryGetValue(key, out var nameGeometry))
            {
                btn.MainIconGeometryKey = nameGeometry;
                return btn;
            }
            return null;
        }

        /// <summary>
        ///     更加配置文件中按下画线选择框里对钩选中的线段类型Key，重新加载左侧画线工具栏中的线段类型按钮组
        /// </summary>
        public void ReLoadLineBtnGroup(List<string> linesKey)
        {
            // An empty key list leaves the current panel unchanged instead of clearing it.
            if (linesKey.Count <= 0)
                return;

            ZiZhuButtonsPanel.Children.Clear();
            BtnZiZhuList.Clear();

            foreach (var item in linesKey)
            {
                // Keys without a created button are skipped, so the panel order follows linesKey
                // minus unknown keys.
                if (AllZiZhuButtonDic.TryGetValue(item, out var value))
                {
                    BtnZiZhuList.Add(value);
                    ZiZhuButtonsPanel.Children.Add(value);
                }
            }

            // The control's own ActualHeight is used here, while the SizeChanged handler passes
            // the panel's new height.
            if (BtnZiZhuList.Count > 0)
                HandleControlSizeChanged(ActualHeight);
        }

        public void LoadCutsomSelectedLineButton()
        {
            ReLoadLineBtnGroup(DrawlineConfigSetting.CustomDrawlinesKeys);
        }

        /// <summary>
        /// Unchecks only the first checked button whose Name differs from exceptBtnName and then
        /// stops; an empty name excludes no button.
        /// </summary>
        public void UnCheckZiZhuButton(string exceptBtnName)
        {
            foreach (var btn in BtnZiZhuList)
            {
                if (!btn.IsChecked || btn.Name == exceptBtnName)
                    continue;
                btn.IsChecked = false;
                break;
            }
        }


        private void ZiZhuButtonsPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (BtnZiZhuList.Count <= 0)
                return;
            HandleControlSizeChanged(e.NewSize.Height);
        }

        private void HandleControlSizeChanged(double height)
        {
            // Space left for the line-type buttons is the given height minus the GludeTools height
            // and a further 40 and 4; for example, 400 - 100 - 44 gives 256.
            var conH = height - GludeTools.ActualHeight - 40 - 4;
            if (conH <= 0)
                return;
            var btncount = BtnZiZhuList.Count;

            // The step is taken from the first button, so all buttons are assumed to share its
            // height and margins.
            var step = BtnZiZhuList.FirstOrDefault().MainBorderHeight +
                       BtnZiZhuList.FirstOrDefault().Margin.Top +
                       BtnZiZhuList.FirstOrDefault().Margin.Bottom;
            var totalH = BtnZiZhuList.Count * step;

            // When everything fits, all buttons are made visible again, which undoes any hiding
            // from an earlier, smaller size.
            if (totalH <= conH)
            {
                for (var i = 0; i < BtnZiZhuList.Count; i++)
                {
                    BtnZiZhuList[i].Visibility = Visibility.Visible;
                }

                return;
            }


            // The overflow is rounded up to whole buttons. For example, 12 buttons give a totalH of
            // 288; against a conH of 256 that is (288 - 256) / 24 rounded up = 2.
            int n = (int)Math.Ceiling((totalH - conH) / step);
            // showIndex is how many buttons, counted from the bottom, get hidden; if it ever
            // exceeds the list length, all buttons are shown instead.
            var showIndex = Math.Max(n, 1);

            if (showIndex > BtnZiZhuList.Count)
            {
                for (var i = 0; i < BtnZiZhuList.Count; i++)
                {
                    BtnZiZhuList[i].Visibility = Visibility.Visible;
                }

                return;
            }

            //*************************副容器中的按钮显示逻辑********************///
            for (var i = 0; i < BtnZiZhuList.Count; i++)
            {
                // The loop walks from the last button upward, so i = 0 is the bottom button.
                // Buttons at positions below showIndex are set Hidden, not Collapsed, so they keep
                // their layout slot.
                BtnZiZhuList[BtnZiZhuList.Count - i - 1].Visibility = i >= showIndex ? Visibility.Visible : Visibility.Hidden;
            }
            //*************************副容器中的按钮显示逻辑********************///
        }

        public void SetIsChecked(string exceptBtnName, bool ischecked)
        {

        }

        public void SetVisible(bool isVisible)
        {

        }
    }
}
