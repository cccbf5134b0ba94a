/*
 * A settings panel for the big-order display of the trend delegate indicator, for one scheme
 * chosen by OrderDisplayType (money or lots). It loads that scheme from the
 * IndicatorParamterManager singleton, builds one color-and-opacity button per line plus a
 * threshold box inside a "show" checkbox, and keeps each source settings object in the control's
 * Tag. Restore reloads the values into the existing controls, and Save writes the Tag objects
 * back, records the selected scheme, flags the configuration as changed and publishes a replot
 * event.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    internal class SettingForm : UserControl
    {
        /// <summary>
        /// Unit suffix for the threshold box; a type missing from this map gets null from
        /// GetValueOrDefault.
        /// </summary>
        static readonly Dictionary<OrderDisplayType, string> displayDic = new Dictionary<OrderDisplayType, string>()
        {
            { OrderDisplayType.Money,"万"},
            { OrderDisplayType.Lot,"手"}
        };
        private IndicatorConfigParamters _parameters;
        private readonly List<ColorAndOpacityButton> _colorBtns;
        private readonly WeldalioNumberUnitTextBox _tbAmount;
        /// <summary>
        /// Its content becomes the whole "greater than [amount]" row, so the threshold box sits
        /// inside the checkbox label.
        /// </summary>
        private CheckBox _inputChk = new CheckBox();
        private readonly OrderDisplayType _type;
        public SettingForm(OrderDisplayType type = OrderDisplayType.Money, double leftMargin = 15)
        {
            _colorBtns = new List<ColorAndOpacityButton>();
            _tbAmount = new WeldalioNumberUnitTextBox() { Size = WidgetSize.Small, Width = 115.0, DecimalPlaces = 0 };
            _type = type;
            var border = new Border()
            {
                BorderThickness = new Thickness(1),
                Margin = new Thickness(leftMargin, 18, leftMargin, 0)
            };
            border.SetBorderBrushKey("TextBox.Static.Border");
            //大单监控
            var grid = new Grid();
            // The label column takes the remaining width, then two 60-pixel columns; row 0 holds
            // the checkboxes and rows 1 and 2 hold the buy and sell rows.
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(60) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(60) });

            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            var dock = new DockPanel() { LastChildFill = false };
            var tb = new TextBlock() { VerticalAlignment = VerticalAlignment.Center };
            tb.set_ui_text("Delegate.Greater");
            dock.AddChild(tb, Dock.Left);
            _inputChk.Content = dock;
            _tbAmount.Unit = displayDic.GetValueOrDefault(type);
            dock.AddChild(_tbAmount, Dock.Left);
            var txt1 = new TextBlock();
            txt1.set_ui_text("Delegate.BuyOrder");
            txt1.SetForegroundKey(BrushKeys.C2);
            grid.AddChild(txt1, 1, 0);
            var txt2 = new TextBlock();
            txt2.set_ui_text("Delegate.SellOrder");
            txt2.SetForegroundKey(BrushKeys.C2);
            grid.AddChild(txt2, 2, 0);
            // Always checked and disabled; Save never reads it.
            var chkAll = new CheckBox() { IsEnabled = false,IsChecked = true };
            chkAll.set_ui_text("Delegate.AllOrders");
            grid.AddChild(chkAll, 0, 1);
            grid.AddChild(_inputChk, 0, 2);

            //初始化UI
            if (Singleton<IndicatorParamterManager>.GetInstance().GetIndicatorConfigParamtersByKey(IndicatorKeys.TrendDelegatePack, Periods.trend, out var parameter, false))
            {
                // The scheme is matched by casting the display type to int; with no match, no
                // buttons or threshold are wired and Save has nothing in Tag to write.
                var scheme = parameter.GetIndicatorConfigParamter(Periods.trend).IndicatorSchemeCollections.FirstOrDefault(it => it.SchemeId == (int)type);
                _parameters = parameter;
                if (scheme != null)
                {
                    var count = 0;
                    foreach (var lineInfo in scheme.IndicatorParamter.LineInfoList)
                    {
                        var colorBtn = Helpers.CreateColorAndOpacityButton(IndexedPalette.IndexToBrushKey(lineInfo.ColorIndex), lineInfo.Opacity, out var cb);
                        colorBtn.Tag = lineInfo;
                        // Buttons fill column by column: count 0 goes to row 1, column 1; 1 to row
                        // 2, column 1; 2 to row 1, column 2; 3 to row 2, column 2.
                        grid.AddChild(cb, count % 2 + 1, count / 2 + 1);
                        _colorBtns.Add(colorBtn);
                        count++;
                    }
                    // 阈值
                    var indicatorParams = scheme.IndicatorParamter.ParamList.FirstOrDefault();
                    if (indicatorParams != null)
                    {
                        _tbAmount.Tag = indicatorParams;
                        _tbAmount.Maximum = (decimal)indicatorParams.Max;
                        _tbAmount.Minimum = (decimal)indicatorParams.Min;
                        // Double settings are cast to decimal for the box, and the range is set
                        // before the value.
                        _tbAmount.UpdateValue((decimal)indicatorParams.ParamValue);
                        // Subscribed only here and not in Restore, so the handler is attached once
                        // per form.
                        _tbAmount.TextChanged += _tbAmount_TextChanged;
                        _inputChk.IsChecked = indicatorParams.IsShow;
                    }
                }

            }
            border.Child = grid;
            Content = border;
        }

        private void _tbAmount_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text that does not parse is ignored, and the box keeps its previous value.
            if (decimal.TryParse(_tbAmount.Text, out var result))
            {
                _tbAmount.UpdateValue(result);
            }
        }

        public void Restore()
        {
            if (Singleton<IndicatorParamterManager>.GetInstance().GetIndicatorConfigParamtersByKey(IndicatorKeys.TrendDelegatePack, Periods.trend, out var parameter, false))
            {
                // Uses the type stored at construction and indexes _colorBtns by position, so the
                // scheme must have no more lines than buttons were built; otherwise the index
                // throws.
                var scheme = parameter.GetIndicatorConfigParamter(Periods.trend).IndicatorSchemeCollections.FirstOrDefault(it => it.SchemeId == (int)_type);
                _parameters = parameter;
                if (scheme != null)
                {
                    var count = 0;
                    foreach (var lineInfo in scheme.IndicatorParamter.LineInfoList)
                    {
                        var colorBtn = _colorBtns[count];
                        colorBtn.Opacity = lineInfo.Opacity;
                        colorBtn.BrushKey = lineInfo.ColorIndex;
                        colorBtn.Tag = lineInfo;
                        count++;
                    }
                    // 阈值
                    var indicatorParams = scheme.IndicatorParamter.ParamList.FirstOrDefault();
                    if (indicatorParams != null)
                    {
                        _tbAmount.Tag = indicatorParams;
                        _tbAmount.Maximum = (decimal)indicatorParams.Max;
                        _tbAmount.Minimum = (decimal)indicatorParams.Min;
                        _tbAmount.UpdateValue((decimal)indicatorParams.ParamValue);
                        _inputChk.IsChecked = indicatorParams.IsShow;
                    }
                }
            }

        }
        public void Save()
        {
            // Values go back into the line objects held in Tag, which belong to the loaded
            // parameters, so no lookup is needed here.
            foreach (var btn in _colorBtns)
            {
                if (btn.Tag is IndicatorLineInfo lineInfo)
                {
                    lineInfo.ColorIndex = btn.BrushKey;
                    lineInfo.Opacity = btn.Opacity;
                }
            }

            // The text must parse as int: text such as "12.5" leaves both the threshold and the
            // show flag unchanged.
            if (_tbAmount.Tag is IndicatorParamsInfo paramInfo && int.TryParse(_tbAmount.Text, out var result))
            {
                paramInfo.ParamValue = result;
                paramInfo.IsShow = _inputChk.IsChecked.GetValueOrDefault();
            }

            // Requires _parameters from a successful lookup in the constructor or in Restore; only
            // the first config collection records the chosen scheme.
            var item = _parameters.IndicatorConfigCollections.FirstOrDefault();
            if (item != null)
            {
                // 记录当前方案
                item.SelectedSchemeID = (int)_type;
            }

            // The change flag is set before the manager's Dispose and the replot notice, which is
            // published as a DelegateReplotCurrentEvent under the DelegateReplotEvent type.
            _parameters.IsChanged = true;
            Singleton<IndicatorParamterManager>.GetInstance().Dispose();
            // 改变配置，发布通知
            AggregatorInstance.EventAggregator.Publisher<DelegateReplotEvent>(new DelegateReplotCurrentEvent());
        }
    }
}
