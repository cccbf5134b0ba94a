/*
 * Builds a bordered WPF panel of indicator check boxes and turns each tick into an
 * OnSelectionChanged call. The constructor lays out a one-column grid with the left caption and a
 * scrollable left list. Assigning MainChartIndicators fills that list, and assigning
 * MelvinexChartIndicators adds a separator and a right column and fills it.
 * DefaultSelectedIndicators is read while boxes are built, and when it is reassigned it re-ticks
 * the existing boxes. Checked handlers enforce per-column limits from IndicatorParamterManager,
 * plus a guest access policy on the main column, before reporting; the chart family and guest flag
 * fixed at construction steer those checks.
 */
using Weldalio.Context;
using Weldalio.ContextImpl;
using Weldalio.Sdk.Common;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using Weldalio.Core.DataModel.Enums;
using IronPython.Compiler.Ast;
using Weldalio.Indicator;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Panel of indicator check boxes: a left column for main-chart indicators and, once
    /// MelvinexChartIndicators is set, a right column for sub-chart indicators. Each tick or untick is
    /// reported through OnSelectionChanged, whose last argument is true for the main chart and
    /// false for the sub-chart.
    /// </summary>
    public class IndexBoxControl : Border
    {
        /// <summary>
        /// Root layout: column 0 holds the left caption and list, and AddRightPanel appends a
        /// separator column and the right column.
        /// </summary>
        private readonly Grid grid;
        private readonly StackPanel _leftPanel;
        private readonly StackPanel _rightPanel;

        private TextBlock _txtLeftTitle;
        /// <summary>
        /// Resource keys passed to set_ui_text for the captions: maindesc and trenddesc for the
        /// left caption, futudesc for the right one.
        /// </summary>
        private readonly string maindesc = "SecurityGrid.MultiStockPage.MainChartIndex";

        private readonly string futudesc = "SecurityGrid.MultiStockPage.MelvinexIndex";
        private readonly string trenddesc = "SecurityGrid.MultiStockPage.TrendIndex";


        public event IndicatorSelectionChanged OnSelectionChanged;

        /// <summary>
        /// Indicator keys that start ticked; they are read as boxes are created, so this must be
        /// assigned before the indicator sets for the initial ticks to apply.
        /// </summary>
        private HashSet<string> _defaultSelectedIndicators = new HashSet<string>();

        public HashSet<string> DefaultSelectedIndicators
        {
            get
            {
                return _defaultSelectedIndicators;
            }
            set
            {   
                // Reassigning sets every existing box from its Tag; since the Checked and
                // Unchecked handlers are already attached, newly ticked boxes go through the limit
                // and guest checks and cleared ones report an unselect.
                _defaultSelectedIndicators = value;
                foreach (var child in _leftPanel.Children)
                {
                    if (child is CheckBox btn)
                    {
                        btn.IsChecked = value.Contains(btn.Tag.ToString());
                    }
                }
                foreach (var child in _rightPanel.Children)
                {
                    if (child is CheckBox btn)
                    {
                        btn.IsChecked = value.Contains(btn.Tag.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Main-chart boxes are kept apart from _leftPanel.Children so the Checked handler can
        /// count how many are ticked.
        /// </summary>
        private List<CheckBox> _mainChartCheckBoxList = new List<CheckBox>();

        private HashSet<string> _mainChartIndicators = new HashSet<string>();

        /// <summary>
        /// Chart family given to the constructor; it picks the candle or trend limit and enables
        /// the candle-only guest rule.
        /// </summary>
        private chart_family _chartFamily;
        public HashSet<string> MainChartIndicators
        {
            get
            {
                return _mainChartIndicators;
            }
            set
            {
                _mainChartIndicators = value;
                // Old boxes are removed from both the panel and the list, so reassigning rebuilds
                // the left column from scratch.
                this._leftPanel.Children.Clear();
                // The title set here is overwritten with maindesc when MelvinexChartIndicators is
                // assigned later, so the left caption depends on the assignment order.
                _txtLeftTitle.set_ui_text(trenddesc);
                _mainChartCheckBoxList.Clear();
                foreach (string item in _mainChartIndicators)
                {
                    // TrendAndMaPack gets no box, so it cannot be selected from this panel.
                    if (!item.Equals(indictorskeys.TrendAndMaPack))
                    {
                        CheckBox checkBox = new CheckBox
                        {
                            Margin = new System.Windows.Thickness(0, 2, 0, 2),
                            Content = GetIndicatorName(item),
                            Tag = item,
                        };
                        checkBox.VerticalContentAlignment = VerticalAlignment.Center;
                        checkBox.SetFontSizeKey(FontKeys.Smaller);
                        // IsChecked is set before the handlers are attached, so default ticks skip
                        // the limit checks and raise no OnSelectionChanged.
                        if (this.DefaultSelectedIndicators.Contains(item))
                        {
                            checkBox.IsChecked = true;
                        }
                        checkBox.Checked += (sender, e) =>
                        {
                            var item_checkbox = sender as CheckBox;
                            // The count already includes this box: with a limit of 3 and three
                            // boxes ticked, a fourth tick gives 4 > 3 and is reverted, while the
                            // third tick gives 3 and passes.
                            var total_checkedcount = this._mainChartCheckBoxList.Count(x => x.IsChecked.GetValueOrDefault());
                            var maxcount = _chartFamily == chart_family.candle ? IndicatorParamterManager.GetInstance().CandleIndicatorsLimit : IndicatorParamterManager.GetInstance().TrendIndicatorsLimit;
                            if (total_checkedcount > maxcount)
                            {
                                // Clearing the box here runs the Unchecked handler below, so
                                // subscribers also receive a false call for this key.
                                item_checkbox.IsChecked = false;
                                TippBox.Show("Common.TipBox.ReachMaxIndexNum", this);

                                return;
                            }

                            if (_guestMode)
                            {
                                // For guests on a candle chart Trend9ZhuanPack is always rejected,
                                // and in any family keys that GuestIndicatorPolicy disallows are
                                // rejected; the limit check has already passed by this point.
                                if ((_chartFamily == chart_family.candle && (item_checkbox.Tag as string) == indictorskeys.Trend9ZhuanPack) | !GuestIndicatorPolicy.IsAllowOpenIndicator(item_checkbox.Tag as string))
                                {
                                    item_checkbox.IsChecked = false;
                                    Helpers.ShowGuestUserMessageBox();
                                    return;
                                }
                            }

                            // item is the per-iteration loop variable captured by each handler, so
                            // every box reports its own key; the final true marks the main chart.
                            OnSelectionChanged?.Invoke(true, item, GetIndicatorName(item), true);
                        };
                        checkBox.Unchecked += (sender, e) =>
                        {
                            OnSelectionChanged?.Invoke(false, item, GetIndicatorName(item), true);
                        };

                        this._mainChartCheckBoxList.Add(checkBox);
                        this._leftPanel.Children.Add(checkBox);

                    }
                }
            }
        }

        /// <summary>
        /// Right-column boxes, counted against DeputyIndicatorsLimit in their Checked handler.
        /// </summary>
        private List<CheckBox> _melvinexChartCheckBoxList = new List<CheckBox>();

        private HashSet<string> _melvinexChartIndicators = new HashSet<string>();
        public HashSet<string> MelvinexChartIndicators
        {
            get
            {
                return _melvinexChartIndicators;
            }
            set
            {
                _melvinexChartIndicators = value;
                // The right column exists only from here on; the constructor builds just the left
                // one.
                AddRightPanel();
                _txtLeftTitle.set_ui_text(maindesc);
                _melvinexChartCheckBoxList.Clear();
                foreach (string item in _melvinexChartIndicators)
                {
                    CheckBox checkBox = new CheckBox
                    {
                        Margin = new System.Windows.Thickness(0, 2, 0, 2),
                        Content = GetIndicatorName(item),
                        Tag = item,
                    };
                    checkBox.VerticalContentAlignment = VerticalAlignment.Center;
                    checkBox.SetFontSizeKey(FontKeys.Smaller);
                    if (this.DefaultSelectedIndicators.Contains(item))
                    {
                        checkBox.IsChecked = true;
                    }
                    checkBox.Checked += (sender, e) =>
                    {
                        var total_checkedcount = this._melvinexChartCheckBoxList.Count(x => x.IsChecked.GetValueOrDefault());
                        // Same rule as the main column, with DeputyIndicatorsLimit as the cap and
                        // no guest check for sub-chart keys.
                        if (sender is CheckBox item_checkbox && total_checkedcount > IndicatorParamterManager.GetInstance().DeputyIndicatorsLimit)
                        {
                            item_checkbox.IsChecked = false;
                            TippBox.Show("Common.TipBox.ReachMaxIndexNum", this);
                            return;
                        }
                        OnSelectionChanged?.Invoke(true, item, GetIndicatorName(item), false);
                    };
                    checkBox.Unchecked += (sender, e) =>
                    {
                        OnSelectionChanged?.Invoke(false, item, GetIndicatorName(item), false);
                    };

                    this._melvinexChartCheckBoxList.Add(checkBox);
                    this._rightPanel.Children.Add(checkBox);

                    // Unsupported keys still get a box in the list, only hidden, so a hidden box
                    // ticked by default still counts toward the limit.
                    if (this._notSupportIndicator.Contains(item))
                    {
                        checkBox.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Keys whose right-column boxes are collapsed after creation.
        /// </summary>
        private IReadOnlyList<string> _notSupportIndicator = new List<string>  
        {  
            indictorskeys.CandleMainCapitalPack, indictorskeys.CandleMagicWavePack 
        };  

        public IndexBoxControl(chart_family chartFamily,bool needBorder = true)
        {
            _chartFamily = chartFamily;
            // Guest mode is fixed here: it needs the special config flag for that function to be
            // on and the current token to be a guest.
            _guestMode = Helpers.GetSpecialConfig(Functions.Disable_Guest_Use_Jalsavan_Candle_Target, true) && NewProtocol.CurrentToken.IsGuest;
            DockPanel dock = new DockPanel();
            dock.Margin = new Thickness(4);

            // The list scrolls vertically beyond 220 pixels; horizontal scrolling is disabled so
            // the 100-pixel panel width holds.
            ScrollViewer viewer = new ScrollViewerNonSpace();
            viewer.MaxHeight = 220;
            viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            viewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

            Border borderWrap = new Border();
            borderWrap.Margin = new Thickness(4);
            borderWrap.BorderThickness = new Thickness(1);
            if (needBorder)
            {
                borderWrap.SetBorderBrushKey(BrushKeys.L2);
            }

            grid = new Grid();
            // Alone this column takes the full width; once AddRightPanel adds the 1-pixel
            // separator and the 618-star column, the left side gets 382 of every 1000 remaining
            // pixels.
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(382, GridUnitType.Star) });

            _leftPanel = new StackPanel() { Width = 100 };
            viewer.Content = _leftPanel;

            _rightPanel = new StackPanel() { Width = 100 };


            _txtLeftTitle = new TextBlock();
            _txtLeftTitle.SetForegroundKey(BrushKeys.C2);
            _txtLeftTitle.SetFontSizeKey(FontKeys.Smaller);
            _txtLeftTitle.Margin = new Thickness(0, 0, 0, 2);
            dock.AddChild(_txtLeftTitle, Dock.Top); // 指标
            dock.AddChild(viewer, Dock.Top);    


            grid.Children.Add(dock);
            Grid.SetColumn(dock, 0);

            borderWrap.Child = grid;
            this.Child = borderWrap;
        }
        private void AddRightPanel()
        {
            DockPanel dockRight = new DockPanel();
            var viewerRight = new ScrollViewerNonSpace();
            viewerRight.MaxHeight = 220;
            viewerRight.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            viewerRight.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            viewerRight.Content = _rightPanel;

            dockRight.Margin = new Thickness(4);
            // The grid had no explicit rows before; this single star row fills the available
            // height.
            grid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            var _txtRightTitle = new TextBlock();

            _txtRightTitle.Margin = new Thickness(0, 0, 0, 2);
            _txtRightTitle.set_ui_text(futudesc);
            _txtRightTitle.SetForegroundKey(BrushKeys.C2);
            _txtRightTitle.SetFontSizeKey(FontKeys.Smaller);

            dockRight.AddChild(_txtRightTitle, Dock.Top); // 指标
            dockRight.AddChild(viewerRight, Dock.Top);

            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Pixel) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(618, GridUnitType.Star) });
        
            // The separator is a 1-pixel right border inset 4 pixels top and bottom.
            Border line = new Border() { BorderThickness = new System.Windows.Thickness(0, 0, 1, 0) };
            line.Margin = new System.Windows.Thickness(0, 4, 0, 4);
            line.SetBorderBrushKey( BrushKeys.L2);
            grid.AddElement(line, 1, 0, 1, 1);
            grid.AddElement(dockRight, 2, 0, 1, 1);

        }


        /// <summary>
        /// Display text for a key: strip one known prefix, then try the system display-name table,
        /// then a Pine script with that ID by its processed name, else the stripped key; for
        /// example "MAIN_X" with no table entry and no script shows as "X".
        /// </summary>
        private string GetIndicatorName(string inputIndicator)
        {
            string result = inputIndicator;
            string indicator = RemoveIndicatorPrefix(inputIndicator);
            if (system_variable_instance.instance.key_to_display_name.TryGetValue(indicator, out var name))
            {
                result = name;
            }
            else
            {
                var user_script = Singleton<PineScriptManagerImpl>.GetInstance()?.GetScriptByID(indicator);
                if (user_script != null && !string.IsNullOrEmpty(user_script.Name))
                {
                    result = DisplayUtils.ProcessIndexNameForDisplay(user_script.Name);
                }
                else
                {
                    result = indicator;
                }
            }
            return result;
        }
        private string RemoveIndicatorPrefix(string indicatorName)
        {
            if (string.IsNullOrEmpty(indicatorName)) return indicatorName;

            // Only the first matching prefix is removed, once; none of these is a prefix of
            // another, so their order does not change the result.
            string[] prefixes = { "MAIN_", "UMAIN_", "UFUTU_", "MLMAIN_", "MLFUTU_", "StrategyMain_", "PatternMain_", "PineScriptMain_" , "PineScript_" };

            foreach (var prefix in prefixes)
            {
                if (indicatorName.StartsWith(prefix))
                {
                    return indicatorName.Substring(prefix.Length);
                }
            }
            return indicatorName;
        }

        /// <summary>
        /// Set once in the constructor and read by the main-column Checked handler.
        /// </summary>
        private readonly bool _guestMode;
    }
}
