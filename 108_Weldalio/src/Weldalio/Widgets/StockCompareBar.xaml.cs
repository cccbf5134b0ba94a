/*
 * A header bar for a multi-stock comparison view: it builds a docked row of controls and pushes
 * each user choice into the shared CompareManager singleton. The controls are a return icon, a
 * title, a grid-layout picker, an indicator button, a period combo, two check boxes, shortcut
 * hints and a popup button. Check-box clicks set the matching property, which re-syncs the box and
 * writes to CompareManager. Setting CurPeriod selects a combo item, whose SelectionChanged handler
 * writes the period back. The layout and indicator popups are built on first click and then
 * reused. The combo and check boxes only exist after CreateDefaultLayout, so the property setters
 * and the F8 handler depend on it having run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Exposes period, check-box state, indicator choices and title through ICompareBar and
    /// IChartGroupDataViewModel, while the controls themselves are laid out in the ModuleBlock
    /// header dock.
    /// </summary>
    public class StockCompareBar : ModuleBlock, ICompareBar,IChartGroupDataViewModel
    {
        private readonly string head_name;

        readonly TextBlock label;

        WeldalioBorderComboBox comboBox;

        WeldalioBorderComboBox candle_combo;

        CheckBox watchtool;

        CheckBox liandong;

        Period _CurPeriod;

        /// <summary>
        /// Periods offered by the combo, in display order; F8 cycles through them in this same
        /// order.
        /// </summary>
        private readonly List<Period> perod_list;

        public Period CurPeriod
        {
            get { return _CurPeriod; }
            // Compares each item's Tag with Equals and selects the first match; if none matches,
            // the stored value changes but the combo keeps its old selection. Selecting an item
            // raises SelectionChanged, which sets CompareManager.CurPeriod.
            set
            {
                _CurPeriod = value;
                foreach (object item in comboBox.Items)
                {
                    if (((item as ComboBoxItem).Tag as Period).Equals(value))
                    {
                        comboBox.SelectedItem = item;
                        break;

                    }
                }
            }
        }


        bool _IsShowWatchTools;

        public bool IsShowWatchTools
        {
            get { return _IsShowWatchTools; }
            set
            {
                // Skipping unchanged values keeps CompareManager from being written again when the
                // check box click and the property report the same state.
                if (value == _IsShowWatchTools) return;
                _IsShowWatchTools=value;

                watchtool.IsChecked = value;

                CompareManager.Instance.IsShowWatchTools = value;
            }
        }

        bool _IsLinkageCrossLine;

        public bool IsLinkageCrossLine
        {
            get { return _IsLinkageCrossLine; }
            set
            {
                if (value == _IsLinkageCrossLine) return;
                _IsLinkageCrossLine= value;

                liandong.IsChecked = value;

                CompareManager.Instance.IsLinkageCrossLine = value;
            }
        }

        bool _IsShowFloatWindow;

        public bool IsShowFloatWindow
        {
            get { return _IsShowFloatWindow; }
            // No check box is bound to this flag; it is only stored and forwarded to
            // CompareManager.
            set
            {
                if (value == _IsShowFloatWindow) return;
                _IsShowFloatWindow = value;


                CompareManager.Instance.IsShowFloatWindow = value;
            }
        }

        private WeldalioIcon QuitImage;
        private TextBlock PageTurningDesc;//翻页快捷键描述
        /// <summary>
        /// Both hints are refreshed each time the bar is loaded, so a changed wheel-shortcut
        /// setting shows up on the next load.
        /// </summary>
        private void StockCompareBar_Loaded(object sender, RoutedEventArgs e)
        {
            SetTurningDesc();
            SetGoToPageDesc();
        }

        private void SetTurningDesc()
        {
            // The setting is stored as text, so it is compared with the enum member's name; any
            // other value hides the page-turning hint.
            if (personal_center.instance.GetValue("function_set/wheelShortCut/chartZoomShortCut") == WheelOperation.转页.ToString())
            {
                PageTurningDesc.SetForegroundKey(BrushKeys.Gray8);
                PageTurningDesc.SetFontSizeKey(FontKeys.Small);
                PageTurningDesc.set_ui_text("StockCompareWidget.RollerFilpping");
                PageTurningDesc.Visibility = Visibility.Visible;
                PageTurningDesc.VerticalAlignment = VerticalAlignment.Center;
            }
            else
            {
                PageTurningDesc.Visibility = Visibility.Collapsed;
            }
        }

        private TextBlock GoToPageDesc;//翻页快捷键描述

        private void SetGoToPageDesc()
        {
            GoToPageDesc.SetForegroundKey(BrushKeys.Gray8);
            GoToPageDesc.SetFontSizeKey(FontKeys.Small);
            GoToPageDesc.set_ui_text("StockCompareWidget.SkipPage");
            GoToPageDesc.Visibility = Visibility.Visible;
            GoToPageDesc.VerticalAlignment = VerticalAlignment.Center;
        }

        /// <summary>
        /// F8 steps to the next period and wraps after the last one. With 5 items, index 4 goes to
        /// 0 and index 2 goes to 3. With no selection, index -1 becomes 0.
        /// </summary>
        public void StockCompareBar_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F8)
            {
                if (comboBox.SelectedIndex == comboBox.Items.Count - 1)
                {
                    comboBox.SelectedIndex = 0;
                }
                else
                {
                    comboBox.SelectedIndex += 1;
                }
            }
        }




        public void SetName(string name)
        {

            // The name is wrapped in full-width parentheses after head_name, and the same
            // translated text is used for the tooltip.
            label.Text = Languages.GetCurrentLanguageText(head_name + " （" + name + "）");
            label.ToolTip = Languages.GetCurrentLanguageText(head_name + " （" + name + "）");
        }

        public void SetLanguage()
        {

        }


        private readonly Label ReturnButton;

        /// <summary>
        /// Each Dock.Left child is placed to the right of the previous one, so the order of the
        /// AddChild calls is the on-screen order. LastChildFill is false so the right-docked popup
        /// button keeps its own width.
        /// </summary>
        private void CreateDefaultLayout()
        {
            this.BorderThickness = new Thickness(0, 1, 0, 1);
            this.SetBorderBrushKey(BrushKeys.L2);
            this.VerticalAlignment = VerticalAlignment.Center;

            dock_header.VerticalAlignment = VerticalAlignment.Center;
            dock_header.LastChildFill = false;


            // QuitImage is kept so SetBarReturn can later change its hover fill.
            ReturnButton.Content = QuitImage = new WeldalioIcon("DrawingGroup.Quit");
            dock_header.AddChild(ReturnButton, Dock.Left);
            ReturnButton.MouseDown += ReturnButton_MouseDown;


            label.SetForegroundKey(BrushKeys.Blue10);
            label.SetFontSizeKey(FontKeys.Smaller);
            dock_header.AddChild(label, Dock.Left);

            var sss = new WeldalioSecondaryBorderButton() { Margin = new Thickness(8, 0, 8, 0), ContentKey = "SecurityGrid.MultiStockPage.Couple", Size = WidgetSize.Small1, };
            // Only the selector content is created here; its popup host is built on the first
            // click of the layout button.
            layout = new Weldalio.Common.layoutSelector(true, 4);
            sss.Click += CombBtn_Click;
            dock_header.AddChild(sss, Dock.Left);

            IndexBtn = new WeldalioSecondaryBorderButton() { Margin = new Thickness(8, 0, 8, 0), ContentKey = "SecurityGrid.MultiStockPage.Index", Size = WidgetSize.Small1 };
            IndexBtn.Click += IndexBtn_Click;
            dock_header.AddChild(IndexBtn, Dock.Left);

            // MakeComboContext also assigns the comboBox field, so candle_combo and comboBox are
            // the same instance.
            candle_combo = MakeComboContext();

            dock_header.AddChild(candle_combo, Dock.Left);


            watchtool = make_check_box("SecurityGrid.MultiStockPage.WatchTools");
            watchtool.Click += Watchtool_Checked;
            dock_header.AddChild(watchtool, Dock.Left);

            liandong = make_check_box("SecurityGrid.MultiStockPage.LinkCross");
            liandong.Click += Liandong_Checked;
            dock_header.AddChild(liandong, Dock.Left);

            dock_header.AddChild(PageTurningDesc, Dock.Left);
            dock_header.AddChild(GoToPageDesc, Dock.Left);

            

            PopUpWidgetBtn.set_ui_text( CompareManager.Instance.PopupButtonContent);
            // ClickHandler is read at this moment, so it must be assigned beforehand; assigning
            // the property later does not change the button's handler.
            PopUpWidgetBtn.Click += ClickHandler;

            dock_header.AddChild(PopUpWidgetBtn, Dock.Right);
        }
        public RoutedEventHandler ClickHandler { get; set; }

        private readonly WeldalioSecondaryBorderButton PopUpWidgetBtn = new WeldalioSecondaryBorderButton { Size = WidgetSize.Small1 };

        private void Liandong_Checked(object sender, RoutedEventArgs e)
        {
            // GetValueOrDefault maps an indeterminate (null) check state to false.
            this.IsLinkageCrossLine =(e.Source as CheckBox).IsChecked.GetValueOrDefault();
        }

        private void Watchtool_Checked(object sender, RoutedEventArgs e)
        {
            this.IsShowWatchTools = (e.Source as CheckBox).IsChecked.GetValueOrDefault();
        }

        Popup GridSelector;


        /// <summary>
        /// The first click creates the popup and subscribes to layoutchanged once. Later clicks
        /// reuse both and only reset the selector to the current rows and columns.
        /// </summary>
        private void CombBtn_Click(object sender, RoutedEventArgs e)
        {
            if (GridSelector == null)
            {
                GridSelector = new Popup() { StaysOpen = false };
                // Picking a layout applies it to CompareManager and closes the popup right away.
                layout.layoutchanged += (o, e2) =>
                {
                    CompareManager.Instance.SetColumnAndRow(layout.layout.col, layout.layout.row);
                    GridSelector.IsOpen = false;
                };
                GridSelector.Child = layout;
                GridSelector.VerticalOffset += 2;
                // The popup stays anchored to the button that was clicked first.
                GridSelector.PlacementTarget = sender as Button;
                GridSelector.Placement = PlacementMode.Bottom;
            }
            layout.layout = new Weldalio.Common.layoutInfo(CompareManager.Instance.Rows, CompareManager.Instance.Columns);
            GridSelector.IsOpen = true;
        }

        /// <summary>
        /// The trend indicator box is used only when the shared period equals Periods.trend; every
        /// other period uses the candle box.
        /// </summary>
        private void IndexBtn_Click(object sender, RoutedEventArgs e)
        {
            if(CompareManager.Instance.CurPeriod== Periods.trend)
            {
                MakeBlurryControl(chart_family.trend);
                TrendIndictorsSelector.IsOpen = true;
            }
            else
            {
                MakeBlurryControl(chart_family.candle);
                CandleIndictorsSelector.IsOpen = true;
            }
            
        }


        Popup TrendIndictorsSelector;//指标叠加框
        Popup CandleIndictorsSelector;


        private WeldalioSecondaryBorderButton IndexBtn;

        Weldalio.Common.layoutSelector layout;

        /// <summary>
        /// These names are the main-chart choices for the trend box. The Get methods below remove
        /// excluded names from these sets in place.
        /// </summary>
        readonly HashSet<string> trendIndicators = new HashSet<string>() { "均线","场景","支撑压力","布林","主力成本",
            "日K盘口异动", "指数", "3D盘面异动", "行情异动", "个股信号", "AI幻象", "事件照明", "趋势线段","节气", "未来线","方程对","逆时钟","艾略特波浪"};

        readonly HashSet<string> candleMainIndicators = new HashSet<string>() { "均线", "支撑压力","布林","蜡烛支撑压力" , "日K盘口异动", "指数", "3D盘面异动","行情异动", "个股信号",
                       "AI幻象", "夜情可鉴","庄家建仓","趋势线段","手仙","艾略特波浪" ,"潮夕"};

        readonly HashSet<string> candleMelvinexIndicators = new HashSet<string>() { "指数", "日K盘口异动", 
            "3D盘面异动", "夜情可鉴"};

        HashSet<string> _TrendHasSetUpIndicator;
        HashSet<string> _CandleHasSetUpIndicator;

        /// <summary>
        /// Removes each excluded name from the field itself and returns that same set, so removals
        /// persist between calls and repeated calls change nothing further.
        /// </summary>
        public HashSet<string> GetTrendIndicators()
        {
            var exclude = Helpers.GetSpecialConfigSet(Functions.SubscribeIndicatorWithoutIcon);
            foreach (var item in exclude)
            {
                if (trendIndicators.Contains(item))
                    trendIndicators.Remove(item);
            }
            return trendIndicators;
        }

        /// <summary>
        /// Uses ExceptWith on the field, so like the trend list the exclusions are applied
        /// permanently to this instance.
        /// </summary>
        public HashSet<string> GetCandleMainIndicators()
        {
            var exclude = Helpers.GetSpecialConfigSet(Functions.SubscribeIndicatorWithoutIcon);
            candleMainIndicators.ExceptWith(exclude);
            return candleMainIndicators;
        }

        public HashSet<string> GetCandleMelvinexIndicators()
        {
            var exclude = Helpers.GetSpecialConfigSet(Functions.SubscribeIndicatorWithoutIcon);
            candleMelvinexIndicators.ExceptWith(exclude);
            return candleMelvinexIndicators;
        }

        public HashSet<string> TrendHasSetUpIndicator 
        {
            // Before the popup exists the value is only stored, and MakeBlurryControl passes it on
            // at creation. Afterwards it is pushed into the live IndexBoxControl, found through
            // the BlurryUserControl that MakeBluryPopUp puts in the popup.
            get => _TrendHasSetUpIndicator; set
            {
                _TrendHasSetUpIndicator = value;
                if (TrendIndictorsSelector != null)
                    ((TrendIndictorsSelector.Child as BlurryUserControl).Content as IndexBoxControl).DefaultSelectedIndicators = value;
            }
        }
        public HashSet<string> CandleHasSetUpIndicator 
        {
            get => _CandleHasSetUpIndicator; set
            {
                _CandleHasSetUpIndicator = value;
                if (CandleIndictorsSelector != null)
                    ((CandleIndictorsSelector.Child as BlurryUserControl).Content as IndexBoxControl).DefaultSelectedIndicators = value;
            }
        }

        /// <summary>
        /// Each family's popup is built at most once, so its indicator lists are taken at creation
        /// and later config changes are not re-read. Selection changes go straight to
        /// CompareManager.indicatorSelectionChanged.
        /// </summary>
        private void MakeBlurryControl(chart_family chart_Family)
        {
            switch (chart_Family)
            {
                case chart_family.trend:
                    if (TrendIndictorsSelector == null)
                    {
                        IndexBoxControl indexBoxControl = new IndexBoxControl(chart_Family);
                        indexBoxControl.DefaultSelectedIndicators = TrendHasSetUpIndicator;
                        indexBoxControl.MainChartIndicators = GetTrendIndicators();
                        indexBoxControl.OnSelectionChanged += CompareManager.Instance.indicatorSelectionChanged;
                        var p = MakeBluryPopUp(indexBoxControl);
                        TrendIndictorsSelector = p;
                    }
                    break;
                case chart_family.candle:
                    if (CandleIndictorsSelector == null)
                    {
                        IndexBoxControl indexBoxControl = new IndexBoxControl(chart_Family);
                        indexBoxControl.DefaultSelectedIndicators = CandleHasSetUpIndicator;
                        indexBoxControl.MainChartIndicators = GetCandleMainIndicators();
                        indexBoxControl.MelvinexChartIndicators = GetCandleMelvinexIndicators();
                        indexBoxControl.OnSelectionChanged += CompareManager.Instance.indicatorSelectionChanged;
                        var p = MakeBluryPopUp(indexBoxControl);
                        CandleIndictorsSelector = p;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The popup opens below IndexBtn and closes when focus leaves it. The blur wrapper samples
        /// the main window's content, so the main window must be a Window whose Content is a
        /// UIElement.
        /// </summary>
        private Popup MakeBluryPopUp(FrameworkElement child)
        {
            var _hostPopup = new Popup
            {
                Placement = PlacementMode.Bottom,
                StaysOpen = false,
                PopupAnimation = PopupAnimation.Fade,
                Margin = new Thickness(4),
            };
            var blurWrap = new BlurryUserControl()
            {
                BorderThickness = new Thickness(0),
                Magnification = 0.25,
                BlurRadius = 5,
                Content = child,
                BlurContainer = (Application.Current.MainWindow as Window).Content as UIElement,
            };
            blurWrap.SetBackgroundKey(SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F3, OpacityKeys.Opacity7));
            _hostPopup.Child = blurWrap;
            _hostPopup.PlacementTarget = IndexBtn;
            return _hostPopup;
        }

        /// <summary>
        /// Adds one item per period, with the Period object in Tag and its ToString as the text. No
        /// item is selected initially.
        /// </summary>
        private WeldalioBorderComboBox MakeComboContext()
        {
            comboBox = new WeldalioBorderComboBox { Margin = new Thickness(8, 0, 8, 0) };
            ComboBoxItem item;
            foreach (Period perod in perod_list)
            {
                item = new ComboBoxItem { Tag = perod, Content = perod.ToString(), };
                comboBox.Items.Add(item);
            }
            comboBox.SelectionChanged += ComboBox_SelectionChanged;
            return comboBox;
        }


        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Expects the selected item to be one of the ComboBoxItems built in MakeComboContext,
            // since the period is read from its Tag.
            var combo = sender as ComboBox; ;
            CompareManager.Instance.CurPeriod = ((combo.SelectedItem as ComboBoxItem).Tag as Period);
        }

        private CheckBox make_check_box(string text)
        {
            // Focusable is false, so clicking a box does not take keyboard focus.
            var checkBox = new CheckBox
            {
                Focusable = false,
                Padding = new Thickness(0, 0, 0, 2),
                Margin = new Thickness(8, 0, 0, 0),
                VerticalContentAlignment = VerticalAlignment.Center,
            };
            checkBox.set_ui_text(text);
            return checkBox;
        }

        /// <summary>
        /// Uses the static fill key as the hover fill. QuitImage is only set in
        /// CreateDefaultLayout, so that must have run first.
        /// </summary>
        public void SetBarReturn()
        {
            QuitImage.IconFillHoverKey = "WeldalioIcon.Static.Fill";
        }

        private void ReturnButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Walks up the visual parents to the nearest ProductWidget and asks it to return; if
            // there is none, nothing happens.
            var parent = Helpers.get_nearest_parent_with_type<ProductWidget>(this);
            if (parent != null) parent.CallReturnBack();

        }
    }
}
