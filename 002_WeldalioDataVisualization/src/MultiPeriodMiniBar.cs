/*
 * Builds and refreshes a mini chart's header strip, which shows title and value label pairs for
 * high, low, rise percentage and transaction amount, and builds the popups used to pick chart
 * indicators. CreateMiniBar builds the header once and hooks resizing. UpdateHeader turns incoming
 * data, either a FloatWindowDataSet or a Field-to-FieldValue dictionary, into a Field-keyed
 * dictionary, and DoneUI rebuilds the labels from it. The shared fields list, swapped on period
 * changes, decides which values the dictionary branch extracts. GetIndicators and GetRealIndicator
 * filter and normalise indicator names that MakeBlurryControl passes into popups anchored to
 * indexLabel.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;

namespace Weldalio.DataVisualization
{
    public class MultiPeriodMiniBar : ChartBarBase, IFieldsSettable
    {


        /// <summary>
        /// Fields read by UpdateHeader's dictionary branch. The default matches the list set for
        /// the trend period.
        /// </summary>
        private ICollection<Field> _req_field = new List<Field>
        {
            QuoteFields.rise_percentage,
            QuoteFields.transaction_amount
        };
        public ICollection<Field> fields
        {
            get { return _req_field; }
            set { _req_field = value; }
        }
        /// <summary>
        /// Horizontal panel holding the title/value label pairs. DoneUI clears and refills it, the
        /// size handler limits its width, and HideHeader/ShowHeader toggle it.
        /// </summary>
        StackPanel dock = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Margin = new Thickness(8, 2, 0, 2),
        };
        /// <summary>
        /// Must run before the header is used, since it places the labels and the dock into the
        /// block and hooks SizeChanged. The lone high title added here is a placeholder that the
        /// first DoneUI call clears. It returns this so callers can chain the result.
        /// </summary>
        public override ChartBarBase CreateMiniBar()
        {
            var block = new ModuleBlock();
            indexLabel.Margin = new Thickness(8, 0, 0, 0);
            periodsLabel.Margin = new Thickness(8, 0, 0, 0);
            block.dock_header.AddChild(periodsLabel, Dock.Right);
            block.dock_header.AddChild(indexLabel, Dock.Right);
            block.dock_header.AddChild(dock);

            var labelHighTitle = new Label
            {
                Content = QuoteFields.high.DisplayName.GetCurrentLanguageText(),
                VerticalContentAlignment = VerticalAlignment.Center
            };
            dock.Children.Add(labelHighTitle);
            labelHighTitle.SetFontSizeKey(FontKeys.Smaller);


            Child = block;

            SizeChanged += MultiPeriodMiniBar_SizeChanged;

            return this;
        }

        private void MultiPeriodMiniBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A zero width occurs before layout has run, when no useful limit can be computed.
            if (e.NewSize.Width == 0) return;

            // Leaves the dock the width not taken by the two side labels, minus fixed gaps of 20
            // and 8. Example: width 400, indexLabel 60, periodsLabel 50 gives 400 - 60 - 50 - 20 -
            // 8 = 262.
            dock.MaxWidth = e.NewSize.Width - indexLabel.ActualWidth - periodsLabel.ActualWidth - 20.0 - 8;
        }

        /// <summary>
        /// Turns a value into display text. NaN, infinities and the double min/max values become
        /// "--". Rise values use two decimals and get an explicit plus only when positive, so 1.234
        /// gives "+1.23" and 0 gives "0.00". Other values use the security's decimal count, so 3
        /// decimals turns 12.5 into "12.500".
        /// </summary>
        private string FieldConvertToString(Security security, double value, bool isRisePerc = false)
        {
            if (double.IsNaN(value) || value == double.MaxValue || value == double.MinValue || double.IsInfinity(value))
                return "--";

            if (isRisePerc)
            {
                if (value > 0)
                    return "+" + value.ToString("F2");
                else
                    return value.ToString("F2");
            }

            var decimals = collection_profile.GetCodeDecimal(security);
            return value.ToString(string.Format("F{0}", decimals));
        }
        private void DoneUI(Dictionary<Field, object> dic)
        {
            // Each update rebuilds the labels from scratch, which also drops the CreateMiniBar
            // placeholder. Pairs always appear in the order high, low, rise, amount, whatever
            // order the dictionary was filled in.
            dock.Children.Clear();
            if (dic.ContainsKey(QuoteFields.high))
            {
                var labelHight = new Label
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(2, 0, 8, 0),
                };

                // The cast needs a boxed double. UpdateHeader's dictionary branch stores
                // ValueAsDouble results for high and low.
                var item_high = (double)dic[QuoteFields.high];
                var item_high_str = FieldConvertToString(security, item_high);
                labelHight.Content = item_high_str == "--" ? item_high_str : item_high_str;
                // The colour key is chosen from the whole dictionary, so the converter can compare
                // against other entries such as prev_close.
                labelHight.SetForegroundKey(FieldColorKeyCoverter.Convert(security, QuoteFields.high, dic,
                        FieldValueColor.high));

                var labelHighTitle = new Label
                {
                    Content = QuoteFields.high.DisplayName.GetCurrentLanguageText(),
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                dock.Children.Add(labelHighTitle);
                dock.Children.Add(labelHight);
                labelHighTitle.SetFontSizeKey(FontKeys.Smaller);
                labelHight.SetFontSizeKey(FontKeys.Smaller);
            }

            if (dic.ContainsKey(QuoteFields.low))
            {
                var labelLow = new Label
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(2, 0, 8, 0),
                };

                var item_low = (double)dic[QuoteFields.low];
                var item_low_str = FieldConvertToString(security, item_low);
                labelLow.Content = item_low_str == "--" ? item_low_str : item_low_str;
                labelLow.SetForegroundKey(FieldColorKeyCoverter.Convert(security, QuoteFields.low, dic,
                        FieldValueColor.high));

                var labelLowTitle = new Label
                {
                    Content = QuoteFields.low.DisplayName.GetCurrentLanguageText(),
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                dock.Children.Add(labelLowTitle);
                dock.Children.Add(labelLow);
                labelLowTitle.SetFontSizeKey(FontKeys.Smaller);
                labelLow.SetFontSizeKey(FontKeys.Smaller);
            }

            if (dic.ContainsKey(QuoteFields.rise_percentage))
            {
                var labelPercent = new Label()
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(2, 0, 8, 0),
                };
                // The rise is stored as a fraction and scaled to percent here. Example: 0.0125
                // becomes 1.25, formatted "+1.25", shown as "+1.25%".
                var item_percent = dic[QuoteFields.rise_percentage].ValueAsDouble() * 100;
                var item_str = FieldConvertToString(security, item_percent, true);
                // The percent sign is only appended to real numbers, never to "--".
                labelPercent.Content = item_str == "--" ? item_str : item_str + "%";
                labelPercent.SetForegroundKey(FieldColorKeyCoverter
                    .Convert(security, QuoteFields.rise_percentage, dic, FieldValueColor.change));

                var labelChangeTitle = new Label
                {
                    Content = QuoteFields.rise_percentage.DisplayName.GetCurrentLanguageText(),
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                dock.Children.Add(labelChangeTitle);
                dock.Children.Add(labelPercent);
                labelChangeTitle.SetFontSizeKey(FontKeys.Smaller);
                labelPercent.SetFontSizeKey(FontKeys.Smaller);
            }
            if (dic.ContainsKey(QuoteFields.transaction_amount))
            {
                var labelValue = new Label()
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(2, 0, 8, 0),
                };

                // The converter returns text and foreground key together: Key is the display text
                // and Value is the brush key.
                var item_str =
                   CandleDataConverter.GetDisplayTextAndForegroundKey(security, QuoteFields.transaction_amount, dic);
                labelValue.SetForegroundKey(item_str.Value);
                labelValue.Content = item_str.Key == "--" ? item_str.Key : item_str.Key;

                var labelChangeTitle = new Label
                {
                    Content = QuoteFields.transaction_amount.DisplayName
                            .GetCurrentLanguageText(),
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                dock.Children.Add(labelChangeTitle);
                dock.Children.Add(labelValue);
                labelChangeTitle.SetFontSizeKey(FontKeys.Smaller);
                labelValue.SetFontSizeKey(FontKeys.Smaller);
            }
        }

        public override void StartDataFeed()
        {
        }

        /// <summary>
        /// Read from ViewDataContext on every access, so formatting and indicator lookups follow
        /// whatever security the context currently holds.
        /// </summary>
        public Security security => ViewDataContext.Security;

        public override void StopDataFeed()
        {
        }

        public override void MarketChanged(string market)
        {
        }

        /// <summary>
        /// Reacts only to module_period changes. It swaps the field list but does not redraw; the
        /// new list takes effect on the next dictionary-based UpdateHeader call.
        /// </summary>
        internal override void ChartBarBase_PropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(ViewDataContext.module_period)) return;

            // The trend period shows rise and amount; every other period shows high, low and rise.
            if (ViewDataContext.module_period.Equals(Periods.trend))
            {
                fields = new List<Field>()
                    {
                        QuoteFields.rise_percentage,
                        QuoteFields.transaction_amount
                    };
            }
            else
            {
                fields = new List<Field>
                    {
                        QuoteFields.high,
                        QuoteFields.low,
                        QuoteFields.rise_percentage,
                    };
            }
        }

        public override void UpdateHeader<T>(T FloatData)
        {
            // A null update leaves the previously built labels in place.
            if (FloatData == null) return;

            var dic = new Dictionary<Field, object>();

            // The float-window branch ignores fields and always fills rise and amount straight
            // from the data set.
            if (FloatData is FloatWindowDataSet floatWindowData)
            {
                dic.Add(QuoteFields.rise_percentage, floatWindowData.rise_precent);
                dic.Add(QuoteFields.transaction_amount, floatWindowData.transaction_amount);
            }
            else if (FloatData is Dictionary<Field, FieldValue> fieldValues)
            {
                foreach (var f in fields)
                {
                    if (f == QuoteFields.rise_percentage)
                    {
                        //涨跌
                        //昨收价不为空，用昨收价；否则用复权价
                        fieldValues.TryGetValue(QuoteFields.prev_close, out var lastclose);
                        fieldValues.TryGetValue(QuoteFields.FXJ, out var fxj);
                        // Chooses the base price for the rise fraction, replacing a NaN previous
                        // close with the FXJ value.
                        var last_close = double.IsNaN(lastclose.ValueAsDouble()) ? fxj.ValueAsDouble() : lastclose.ValueAsDouble();
                        var item_close =
                            fieldValues.ContainsKey(QuoteFields.close)
                                ? fieldValues[QuoteFields.close].ValueAsDouble()
                                : double.NaN;
                        // Example: close 10.5 and base 10 give 0.05, shown as "+5.00%". A missing
                        // close gives NaN, which DoneUI shows as "--".
                        dic[f] = (item_close - last_close) / last_close;
                        // The base price is stored too, so the colour converters that receive the
                        // dictionary can see it.
                        dic[QuoteFields.prev_close] = last_close;
                    }
                    else
                    {
                        // Uses the indexer, so every non-rise field in fields must be present in
                        // fieldValues; otherwise a KeyNotFoundException is thrown. In non-trend
                        // periods this applies to high and low.
                        dic[f] = fieldValues[f].ValueAsDouble();
                    }
                }
            }

            DoneUI(dic);
        }

        public override void HideHeader()
        {
            // Hidden rather than Collapsed, so the dock keeps its layout space and the side labels
            // do not shift.
            dock.Visibility = Visibility.Hidden;
        }

        public override void ShowHeader()
        {
            dock.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Trend lists come from the config as is. Candle lists fall back to the system page map
        /// when the config has none, skip the two pack keys, and are normalised by
        /// GetRealIndicator. A name counts as main when DicKeyToMainPackName has it, and as
        /// melvinex otherwise. Any other type yields an empty set.
        /// </summary>
        public override HashSet<string> GetIndicators(IndicatorType type)
        {
            var pageName = FutureHelper.GetPageNameBySecury(security);
            if (type == IndicatorType.Trend)
            {
                return new HashSet<string>(IndicatorConfigManager.Instance.GetTrendIndicators(pageName));
            }
            var names = IndicatorConfigManager.Instance.GetCandleIndicators(pageName);
            if (names.Count == 0 && system_variable_instance.instance.DicPageNameToIndicator.ContainsKey(pageName))
                names = system_variable_instance.instance.DicPageNameToIndicator[pageName];

            var result = new HashSet<string>();
            foreach (var name in names)
            {
                if (name.Equals(IndicatorKeys.CandlePack) || name.Equals(IndicatorKeys.CandleCFQSet))
                    continue;
                var indicator_name = GetRealIndicator(name);
                if (type == IndicatorType.CandleMain && system_variable_instance.instance.DicKeyToMainPackName.ContainsKey(indicator_name))
                {
                    result.Add(indicator_name);
                }
                else if (type == IndicatorType.CandleMelvinex && !system_variable_instance.instance.DicKeyToMainPackName.ContainsKey(indicator_name))
                {
                    result.Add(indicator_name);
                }
            }

            return result;
        }

        /// <summary>
        /// Removes the two QZX packs unless the security is a QZX future. Removing a name that is
        /// not in the set does nothing.
        /// </summary>
        public HashSet<string> GetIndicatorsWithoutQZX(IndicatorType type)
        {
            var list = GetIndicators(type);
            if (!security.IsQzxFuture())
            {
                list.Remove(IndicatorKeys.FutureQZXVolumePack);
                list.Remove(IndicatorKeys.CandleFutureQZXPack);
            }
            return list;
        }


        /// <summary>
        /// Strips at most one prefix and one suffix, taking the first match in array order.
        /// Example: "UMAIN_MACD.py" becomes "MACD". A name with neither is returned unchanged.
        /// </summary>
        public static string GetRealIndicator(string indicator)
        {
            var str = indicator;
            foreach (var prefix in new[] { "MAIN_", "UMAIN_", "UFUTU_", "MLMAIN_", "MLFUTU_" })
            {
                if (str.StartsWith(prefix))
                {
                    str = str.Substring(prefix.Length);
                    break;
                }
            }
            foreach (var postfix in new[] { ".py", ".ml", ".txt" })
            {
                if (str.EndsWith(postfix))
                {
                    str = str.Substring(0, str.Length - postfix.Length);
                    break;
                }
            }
            return str;
        }

        /// <summary>
        /// Builds the selection popup for trend or candle charts and leaves other families
        /// untouched. The default selection is this bar's own indicator set when it has one, and
        /// otherwise the factory's shared mini default.
        /// </summary>
        protected override void MakeBlurryControl(chart_family chart_Family)
        {
            switch (chart_Family)
            {
                case chart_family.trend:
                    var trendBox = new IndexBoxControl(chart_Family, true)
                    {
                        DefaultSelectedIndicators = MiniTrendIndicator == null
                        ? ChartGroupFactory.GetIntance().MiniTrendIndicator
                        : MiniTrendIndicator,
                        MainChartIndicators = GetIndicatorsWithoutQZX(IndicatorType.Trend)
                    };
                    trendBox.OnSelectionChanged += indicatorSelectionChanged;
                    // The box is subscribed before wrapping, so selection changes reach
                    // indicatorSelectionChanged from inside the popup.
                    var trendPop = MakePopup(trendBox);
                    TrendBlurry = trendPop;
                    (TrendBlurry.Child as IndexBoxControl).DefaultSelectedIndicators = MiniTrendIndicator ?? ChartGroupFactory.GetIntance().MiniTrendIndicator;
                    break;
                case chart_family.candle:
                    var candleBox = new IndexBoxControl(chart_Family, true)
                    {
                        DefaultSelectedIndicators = MiniCandleIndicator == null
                       ? ChartGroupFactory.GetIntance().MiniCandleIndicator
                       : MiniCandleIndicator,
                        MainChartIndicators = GetIndicatorsWithoutQZX(IndicatorType.CandleMain),
                        MelvinexChartIndicators = GetIndicatorsWithoutQZX(IndicatorType.CandleMelvinex)
                    };
                    candleBox.OnSelectionChanged += indicatorSelectionChanged;
                    var candlePop = MakePopup(candleBox);
                    CandleBlurry = candlePop;
                    (CandleBlurry.Child as IndexBoxControl).DefaultSelectedIndicators = MiniCandleIndicator ?? ChartGroupFactory.GetIntance().MiniCandleIndicator;
                    break;
            }
        }

        /// <summary>
        /// The popup closes on an outside click because StaysOpen is false. AllowsTransparency is
        /// required for the fade animation and the semi-transparent background.
        /// </summary>
        private Popup MakePopup(IndexBoxControl element)
        {
            Popup popup = new Popup
            {
                Placement = PlacementMode.Bottom,
                StaysOpen = false,
                PopupAnimation = PopupAnimation.Fade,
                Margin = new Thickness(4),
                AllowsTransparency = true
            };


            element.SetBackgroundKey(
                SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F3, OpacityKeys.Opacity9));
            element.BorderThickness = new Thickness(1);
            element.BorderBrush = SolidColorBrushes[BrushKeys.L3];

            popup.PlacementTarget = element;
            popup.Child = element;
            // The last assignment wins, so the popup opens below indexLabel rather than relative
            // to its own content.
            popup.PlacementTarget = indexLabel;
            return popup;
        }
    }
}
