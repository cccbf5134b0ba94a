/*
 * Builds the header strip for the block-same-column view: a drop-down button that opens a
 * MultiPeriodLayoutSelector in a popup, then one exposed radio button for each entry in the static
 * layout list. A choice made in the popup, and a layout key applied from code through
 * SetSelectedBtn, both reach LayoutChanged. LayoutChanged unchecks the previously checked exposed
 * button, checks the one whose LayoutConfig has the same Key, and raises RadioChanged with the
 * config. A click on an exposed button marks that layout in the selector through SetLayoutSelected
 * and reports the click with a label for its key.
 */
using Weldalio.DataVisualization;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using Block = Weldalio.Core.Block;
using Window = System.Windows.Window;
using ComboBox = System.Windows.Controls.ComboBox;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.DataModel.Business;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls.Windows;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Widgets;
using Weldalio.Sdk.Config;
using WeldalioContextHelper = Weldalio.Sdk.WeldalioContextHelper;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using BratenorBurying = Weldalio.Sdk.BratenorBurying;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using Weldalio.DataVisualization.Interface;
using static OxyPlot.Axes.CategoryAxis;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using VerticalAlignment = System.Windows.VerticalAlignment;
using Weldalio.Context;
using Point = System.Windows.Point;

namespace Weldalio.Plugins
{
    public class BlockSameBar : WeakEventUserControl
    {
        /// <summary>
        /// Static, so every bar instance shares the same layout list; each entry becomes an exposed
        /// button whose Tag is the LayoutConfig itself. Only two entries set LayoutModelType, which
        /// BlockSameColPage uses to name the config folder after the enum value instead of rows X
        /// columns.
        /// </summary>
        private static List<LayoutConfig> _layoutConfigs = new List<LayoutConfig>
        {
            new LayoutConfig("DrawingGroup.MutilPeriod.OneRowTwoCol", "MutilPeriod.Tip.OneRowTwoCol", "-1,5", 1, 2, LayoutType.Rank, 2, "OneRowTwoCol", 0),
            new LayoutConfig("DrawingGroup.MutilPeriod.TwoLeftOneRight", "MutilPeriod.Tip.TwoLeftOneRight", "-1,5,11", 2, 1, LayoutType.LeftRight, 3, "TwoLeftOneRight", 6)
            { 
                LayoutModelType = (int)LayoutModelType.TwoLeftOneRight
            },
            new LayoutConfig("DrawingGroup.MutilPeriod.TwoRowTwoCol", "MutilPeriod.Tip.TwoRowTwoCol", "-1,5,11,12", 2, 2, LayoutType.Rank, 4, "TwoRowTwoCol", 9),
            new LayoutConfig("DrawingGroup.MutilPeriod.TwoUpThreeDown", "MutilPeriod.Tip.TwoUpThreeDown", "-1,5,11,12,13", 2, 3, LayoutType.UpDown, 5, "TwoUpThreeDown", 0)
            {
                LayoutModelType = (int)LayoutModelType.TwoUpThreeDown
            },
            new LayoutConfig("DrawingGroup.MutilPeriod.TwoRowThreeCol", "MutilPeriod.Tip.TwoRowThreeCol", "-1,5,11,12,13,14", 2, 3, LayoutType.Rank, 6, "TwoRowThreeCol", 19),

        };

        #region

        /// <summary>
        /// Hosts the selector below the drop-down button; StaysOpen is false, so a click outside
        /// the popup closes it.
        /// </summary>
        Popup _dropDownMenu = null;
        /// <summary>
        /// LastChildFill is false, so the last layout button keeps its own width instead of
        /// stretching over the rest of the strip.
        /// </summary>
        DockPanel panel = new DockPanel() { LastChildFill = false };
        /// <summary>
        /// The exposed button checked by the last LayoutChanged call, kept so the next call can
        /// uncheck it.
        /// </summary>
        WeldalioSvgRadioButton _preSelectedBtn = null;
        #endregion

        #region

        /// <summary>
        /// Created on the first InitLayoutMenu call and reused after that; its Layoutchanged event
        /// is handled by HandleDropLayoutChanged.
        /// </summary>
        public MultiPeriodLayoutSelector layout;

        /// <summary>
        /// 内存中的切换控件 key表示是第几个控件
        /// </summary>
        public Dictionary<int, FrameworkElement> memeoryDataGrid;
        public Button block_same_button;
        /// <summary>
        /// Raised by LayoutChanged with the chosen config; BlockSameMTPlugin attaches to it only
        /// while its data feed runs.
        /// </summary>
        public Action<LayoutConfig> RadioChanged;
        /// <summary>
        /// 行列变化时保留之前的板块设置
        /// </summary>
        public int row_count = 2;
        /// <summary>
        /// 行列变化时保留之前的板块设置
        /// </summary>
        public int col_count = 2;
        /// <summary>
        /// 位置和板块信息的字典
        /// </summary>
        public Dictionary<int, Block> PositionSameCol = new Dictionary<int, Block>();
        /// <summary>
        ///位置和颜色信息的字典
        /// </summary>
        public Dictionary<int, string> PositionSameColColor = new Dictionary<int, string>();

        public List<Tuple<int, int>> GroupList = new List<Tuple<int, int>>();

        public delegate void BarEventHandler(object sender, FavoriteEventArgs e);

        #endregion

        /// <summary>
        /// Exposed buttons in the same order as _layoutConfigs; LayoutChanged searches this list by
        /// each button's Tag key.
        /// </summary>
        private List<WeldalioSvgRadioButton> _layoutBtns = new List<WeldalioSvgRadioButton>();

        public BlockSameBar()
        {
            //设置背景色
            panel.SetBackgroundKey(Weldalio.UI.BrushKeys.F3);
            //板块按Button
            block_same_button = AddStockSameRadioButton();
            // The button and the popup must exist before InitLayoutMenu, which wires the button's
            // Click and sets the popup's Child. The button is added to the panel first, so it sits
            // before the layout buttons.
            _dropDownMenu = new Popup() { StaysOpen = false };
            panel.Children.Add(block_same_button);
            this.InitLayoutMenu();
            this.Child = panel;
        }

        private void InitLayoutMenu()
        {
            if (null == layout)
            {
                layout = new MultiPeriodLayoutSelector(0, true);
                layout.Layoutchanged += this.HandleDropLayoutChanged;
                _dropDownMenu.Child = layout;
            }
            // Each click re-anchors the popup below the drop-down button and opens it.
            block_same_button.Click += (sender, e) =>
            {
                _dropDownMenu.PlacementTarget = block_same_button;
                _dropDownMenu.Placement = PlacementMode.Bottom;
                _dropDownMenu.IsOpen = true;
            };
            _layoutBtns.Clear();
            foreach (var info in _layoutConfigs)
            {
                var radioBtn = new WeldalioSvgRadioButton()
                {
                    Margin = new Thickness(8, 0, 0, 0),
                    Name = "WatchRadio",
                    GeometryKey = info.IconKey,
                    IconWidth = 17,
                    IconHeight = 15,
                    IconStretch = Stretch.Uniform,
                    Tag = info
                };
                // Exposed buttons go through HandlExposedBtnChangeLayout, not through
                // LayoutChanged directly.
                radioBtn.Click += HandlExposedBtnChangeLayout;
                _layoutBtns.Add(radioBtn);
                panel.Children.Add(radioBtn);
            }
        }

        /// <summary>
        /// Looks up the selector icon for the key and highlights it, then applies the icon's Tag as
        /// a LayoutConfig. Passing it to LayoutChanged also checks the matching exposed button and
        /// raises RadioChanged.
        /// </summary>
        public void SetSelectedBtn(string layoutKey)
        {
            var icon = layout.GetLayoutWeldalioIcon(layoutKey);
            //UI
            layout.SetLayoutSelected(icon, null);
            //加载页面
            var layoutConfig = (LayoutConfig)icon.Tag;
            this.LayoutChanged(layoutConfig);
        }

        private void LayoutChanged(LayoutConfig layoutConfig)
        {
            if (_preSelectedBtn != null)
            {
                _preSelectedBtn.IsChecked = false;
            }
            // Matches on Key. If no exposed button has the key, no button stays checked, but
            // RadioChanged is still raised below.
            _preSelectedBtn = _layoutBtns.Find(btn => ((LayoutConfig)btn.Tag).Key == layoutConfig.Key);
            if (_preSelectedBtn != null)
            {
                _preSelectedBtn.IsChecked = true;
            }
            this.RadioChanged?.Invoke(layoutConfig);
        }

        /// <summary>
        /// 切换布局
        /// </summary>
        private void HandleDropLayoutChanged(object sender, EventArgs e2)
        {
            // A sender that is not a FrameworkElement gives a null Tag. The early return then
            // leaves the popup open.
            var tag = (sender as FrameworkElement)?.Tag;
            LayoutConfig? config = (LayoutConfig)tag;
            if (config == null)
            {
                return;
            }

            this.LayoutChanged(config);

            // The popup closes only after the layout has been applied.
            _dropDownMenu.IsOpen = false;
        }

        /// <summary>
        /// 外露按钮切换布局
        /// </summary>
        private void HandlExposedBtnChangeLayout(object obj, EventArgs e)
        {
            // Clicks whose sender has no LayoutConfig in Tag are ignored.
            if (obj is FrameworkElement fe && fe.Tag is LayoutConfig config)
            {
                //UI
                var icon = layout.GetLayoutWeldalioIcon(config.Key);
                layout.SetLayoutSelected(icon, null);
                //加载页面
                var key = config.Key;

                // Turns each of the five known keys into the label text that is sent with the
                // action. Any other key is sent unchanged.
                switch (config.Key)
                {
                    case "OneRowTwoCol":
                    key = "1行2列";
                    break;
                    case "TwoLeftOneRight":
                    key = "左2右1";
                    break;
                    case "TwoRowTwoCol":
                    key = "2行2列";
                    break;
                    case "TwoUpThreeDown":
                    key = "2上3下";
                    break;
                    case "TwoRowThreeCol":
                    key = "2行3列";
                    break;

                }
                WeldalioBratenor.Current.SendActionInPage(25158, BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.show, "板块同列", key);
            }
        }
        #region

        /// <summary>
        /// block_same_button 添加板块Button按钮 2022.11.29
        /// </summary>
        /// <returns></returns>
        public static WeldalioSvgSecondaryBorderButton AddStockSameRadioButton()
        {
            WeldalioSvgSecondaryBorderButton radioBtn = new WeldalioSvgSecondaryBorderButton() ;
            radioBtn.Content = "组合";
            radioBtn.Size = WidgetSize.Normal;
            radioBtn.Margin = new Thickness(8, 0, 0, 0);
            radioBtn.GeometryKey = "DrawingGroup.SimpleDown";
            WeldalioIconElement.SetDock(radioBtn, Dock.Right);
            return radioBtn;
        }
        #endregion
    }
}
