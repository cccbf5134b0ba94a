/*
 * Renders a mini chart's header as a row of name/value label pairs for high, low, rise percentage,
 * turnover rate and transaction amount, and builds the indicator-selection popups.
 * ChartBarBase_PropertyChanged chooses which fields to track from the period. UpdateHeader turns
 * either a float-window data set or a data-center field dictionary into a field-to-value map, and
 * DoneUI passes each field to UpdateField, which shows or collapses its label pair. GetIndicators
 * and GetRealIndicator collect configured indicator names for the security's page, normalize them
 * and split them into main and other sets, which MakeBlurryControl hands to IndexBoxControl
 * popups. List-setting events restart the feed only while the bar is visible.
 */
using System;
using PrefabComponent.UI;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Table.BaseModel;
using static Weldalio.UI.Theme;
using Weldalio.Sdk.ModuleModel;
using System.Collections.Generic;
using Weldalio.DataVisualization.Interface;
using System.Windows;
using Weldalio.Common;
using Weldalio.DataModel.Business;
using Weldalio.Context;
using static Weldalio.Sdk.Loader;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins
{
    public partial class MultiPeriodMiniBar : ChartBarBase, IFieldsSettable
    {
        /// <summary>
        /// Holds the label pairs in the order CreateMiniBar adds them. It sits in the title bar's
        /// head, and HideHeader and ShowHeader toggle it.
        /// </summary>
        readonly StackPanel dock;
        /// <summary>
        /// Each quote field has a value label and a name label, and UpdateField always shows or
        /// collapses both together.
        /// </summary>
        readonly Label _highestPriceValue;
        readonly Label _highestPriceName;
        readonly Label _lowestPriceValue;
        readonly Label _lowestPriceName;
        readonly Label _risePriceValue;
        readonly Label _risePriceName;
        readonly Label _turnoverValue;
        readonly Label _turnoverName;
        readonly Label _amountValue;
        readonly Label _amountName;


        /// <summary>
        /// Replaced whenever module_period changes. UpdateHeader copies only these fields out of
        /// dictionary data.
        /// </summary>
        public ICollection<Field> Fields { get; set; }
        public override ChartBarBase CreateMiniBar(PluginTitleBar pluginTitleBar)
        {
            // The plugin menu and title label are removed, so the dock of quote labels takes the
            // title's place in the head.
            pluginTitleBar.PluginMenu = null;
            pluginTitleBar.AddTailElements(periodsLabel, indexLabel, LockZoomBtn);
            pluginTitleBar.TitleLabel.Visibility = Visibility.Collapsed;
            pluginTitleBar.AddHeadElements(dock);
            Child = pluginTitleBar;
            SizeChanged += MultiPeriodMiniBar_SizeChanged;
            // Each field adds its name label and then its value label, which fixes the display
            // order of the pairs.
            dock.Children.Add(_highestPriceName);
            dock.Children.Add(_highestPriceValue);
            dock.Children.Add(_lowestPriceName);
            dock.Children.Add(_lowestPriceValue);
            dock.Children.Add(_risePriceName);
            dock.Children.Add(_risePriceValue);
            dock.Children.Add(_turnoverName);
            dock.Children.Add(_turnoverValue);
            dock.Children.Add(_amountName);
            dock.Children.Add(_amountValue);
            return this;
        }

        public override void SubscribeWhenVisible()
        {
            // Pairs with UnSubscribeWhenDisvisible, so list-setting events are handled only
            // between those two calls.
            AggregatorInstance.EventAggregator.Subscribe<Sdk.Config.ListSettingEvent>(ListConfigChanged);
        }
        public override void UnSubscribeWhenDisvisible()
        {
            AggregatorInstance.EventAggregator.Unsubscribe<Sdk.Config.ListSettingEvent>(ListConfigChanged);
        }
        private void ListConfigChanged(ListSettingEvent argEvent)
        {
            // An event that arrives while the bar is hidden is ignored and causes no restart.
            if (IsVisible)
            {
                RestartDataFeed();
            }
        }

        /// <summary>
        /// Rise percentage and turnover rate get a percent sign. Transaction amount takes the
        /// converter path, which supplies its own text and color.
        /// </summary>
        private void DoneUI(Dictionary<Field, object> dic)
        {
            UpdateField(dic, QuoteFields.high, _highestPriceValue, _highestPriceName, FieldValueColor.RedOrBlack);
            UpdateField(dic, QuoteFields.low, _lowestPriceValue, _lowestPriceName, FieldValueColor.RedOrBlack);
            UpdateField(dic, QuoteFields.rise_percentage, _risePriceValue, _risePriceName, FieldValueColor.RedOrBlackNotZero, false, true);
            UpdateField(dic, QuoteFields.turnover_rate, _turnoverValue, _turnoverName, FieldValueColor.Yellow, false, true);
            UpdateField(dic, QuoteFields.transaction_amount, _amountValue, _amountName, FieldValueColor.Yellow, true);
        }

        private void UpdateField(Dictionary<Field, object> dic, QuoteField field, Label valueLabel, Label nameLabel, FieldValueColor colorKey, bool isSpecial = false, bool isPercentage = false)
        {
            // A field missing from the map collapses both of its labels. Example: trend data
            // carries only rise percentage and amount, so the high, low and turnover pairs
            // disappear.
            if (dic.ContainsKey(field))
            {
                if (isSpecial)
                {
                    // The tuple's Key is the display text and its Value is the foreground brush
                    // key.
                    var tuple = CandleDataConverter.GetDisplayTextAndForegroundKey(security, field, dic);
                    valueLabel.SetForegroundKey(tuple.Value);
                    valueLabel.Content = tuple.Key;
                }
                else
                {
                    var value = dic[field].ValueAsDouble();
                    string valueString = FieldConvertToString(security, value, isPercentage);   // 涨跌幅添加上百分号
                    if (isPercentage)
                    {
                        // The "--" placeholder is left without a suffix. Example: "1.23" becomes
                        // "1.23%".
                        valueString = valueString == "--" ? valueString : valueString + "%";
                    }
                    valueLabel.Content = valueString;
                    // The whole map goes to the color converter, so extra entries such as
                    // prev_close are available to it.
                    valueLabel.SetForegroundKey(FieldColorKeyCoverter.Convert(security, field, dic, colorKey, FieldColorKeyCoverter.ConvertStatus.OnlyTextColor));
                }
                nameLabel.Content = Languages.GetCurrentLanguageText(field.DisplayName);
                valueLabel.Visibility = Visibility.Visible;
                nameLabel.Visibility = Visibility.Visible;
            }
            else
            {
                valueLabel.Visibility = Visibility.Collapsed;
                nameLabel.Visibility = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// No feed of its own. Values reach this bar only through UpdateHeader.
        /// </summary>
        public override void StartDataFeed()
        {
        }

        /// <summary>
        /// Read live from ViewDataContext, so formatting and indicator lookups always use the
        /// current security.
        /// </summary>
        public Security security => ViewDataContext.Security;

        public override void StopDataFeed()
        {
        }

        public override void MarketChanged(string market)
        {

        }

        internal override void ChartBarBase_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ViewDataContext.module_period))
            {
                // The trend period tracks rise percentage and amount. Every other period tracks
                // high, low, rise percentage and turnover, and leaves out amount.
                if (ViewDataContext.module_period.Equals(Periods.trend))
                {
                    Fields = new List<Field>
                    {
                        QuoteFields.rise_percentage,
                        QuoteFields.transaction_amount
                    };
                }
                else
                {
                    Fields = new List<Field>
                    {
                        QuoteFields.high,
                        QuoteFields.low,
                        QuoteFields.rise_percentage,
                        QuoteFields.turnover_rate,
                    };
                }
            }
        }


        public override void UpdateHeader<T>(T headerData)
        {
            // Null data returns early and leaves the labels as they were.
            if (headerData == null) return;
            var dic = new Dictionary<Field, object>();

            if (headerData is FloatWindowDataSet chartContainerData)
            {
                // The ratio is scaled to percent. Example: 0.0123 becomes 1.23. This branch fills
                // only these two fields, whatever Fields holds.
                dic.Add(QuoteFields.rise_percentage, chartContainerData.rise_precent * 100);
                dic.Add(QuoteFields.transaction_amount, chartContainerData.transaction_amount);

            }
            else if (headerData is Dictionary<Field, FieldValue> dataCenterData)
            {
                // Only the fields in Fields are copied. Any other field is absent from the map, so
                // its labels are collapsed.
                foreach (var item in Fields)
                {
                    if (item.FieldID == QuoteFields.rise_percentage.FieldID)
                    {

                        //因为实时数据接口，不能实时返回涨跌幅，所以自己计算
                        dataCenterData.TryGetValue(QuoteFields.prev_close, out var prev_close);
                        dataCenterData.TryGetValue(QuoteFields.FXJ, out var FXJ);
                        // The previous close falls back to FXJ when the previous-close value is
                        // NaN.
                        var pc = double.IsNaN(prev_close.ValueAsDouble()) ? FXJ.ValueAsDouble() : prev_close.ValueAsDouble();
                        var cur = dataCenterData.ContainsKey(QuoteFields.close) ? dataCenterData[QuoteFields.close].ValueAsDouble() : double.NaN;
                        // Example: close 10.5 and base 10 give (10.5 - 10) / 10 * 100 = 5. A
                        // missing close yields NaN.
                        dic[item] = (cur - pc) / pc * 100;
                        // The base used is kept in the map so the color converter in UpdateField
                        // can see it.
                        dic[QuoteFields.prev_close] = pc;

                    }
                    else if (dataCenterData.ContainsKey(item))
                    {
                        dic[item] = dataCenterData[item].ValueAsDouble();
                    }
                }
            }


            // Runs even when the map is empty, for example with an unrecognized data type, and
            // then collapses every pair.
            DoneUI(dic);

        }



        public override void HideHeader()
        {
            // Hidden keeps the dock's layout space, so the tail controls do not shift.
            dock.Visibility = Visibility.Hidden;
        }

        public override void ShowHeader()
        {
            dock.Visibility = Visibility.Visible;
        }

        public override HashSet<string> GetIndicators(IndicatorType type)
        {

            // The page name derived from the security selects which indicator configuration is
            // read.
            var pagename = FutureHelper.GetPageNameBySecury(security);
            if (type == IndicatorType.Trend)
            {
                return new HashSet<string>(IndicatorConfigManager.Instance.GetTrendIndicators(pagename));
            }
            else
            {
                var indicators = IndicatorConfigManager.Instance.GetCandleIndicators(pagename);
                // When the configuration lists no candle indicators, the per-page default from the
                // system variables is used.
                if (indicators.Count == 0 && system_variable_instance.instance.DicPageNameToIndicator.ContainsKey(pagename))
                {
                    indicators = system_variable_instance.instance.DicPageNameToIndicator[pagename];
                }

                var ret = new HashSet<string>();
                foreach (string indicator in indicators)
                {
                    // These two pack keys are never offered for selection.
                    if (indicator.Equals(indictorskeys.CandlePack) || indicator.Equals(indictorskeys.CandleCFQSet))
                    {
                        continue;
                    }

                    // The normalized name is computed before the prefix checks below, which test
                    // the raw name.
                    string realindicator = GetRealIndicator(indicator);
                    {
                        // Strategy, pattern and PineScript entries are dropped from every candle
                        // set.
                        if (indicator.StartsWith("StrategyMain_"))
                        {
                            continue;
                        }
                        if (indicator.StartsWith("PatternMain_"))
                        {
                            continue;
                        }
                        //PineScript 用户指标不在主图显示
                        if (indicator.StartsWith("PineScriptMain_"))
                        {
                            continue;
                        }
                        if (indicator.StartsWith("PineScript_"))
                        {
                            continue;
                        }
                    }
                    // CandleMain keeps names found in DicKeyToMainPackName, and CandleMelvinex
                    // keeps all others. Any other type returns an empty set. Because the result is
                    // a HashSet, names that normalize to the same string appear once.
                    if (type == IndicatorType.CandleMain && system_variable_instance.instance.DicKeyToMainPackName.ContainsKey(realindicator))
                    {
                        ret.Add(realindicator);
                    }
                    else if (type == IndicatorType.CandleMelvinex && !system_variable_instance.instance.DicKeyToMainPackName.ContainsKey(realindicator))
                    {
                        ret.Add(realindicator);
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// The two QZX packs are kept only when the security is a QZX future.
        /// </summary>
        public HashSet<string> GetIndicatorsWithoutQZX(IndicatorType type)
        {
            var ret = GetIndicators(type);

            if (!Helpers.IsQzxFuture(security))
            {
                ret.Remove(indictorskeys.FutureQZXVolumePack);
                ret.Remove(indictorskeys.CandleFutureQZXPack);
            }

            return ret;
        }

        /// <summary>
        /// Strips at most one prefix and then at most one suffix, taking the first match in each
        /// list. Example: "UMAIN_ABC.py" becomes "ABC".
        /// </summary>
        public static string GetRealIndicator(string indicator)
        {
            string ret = indicator;
            foreach (string prefix in new string[] { "MAIN_", "UMAIN_", "UFUTU_", "MLMAIN_", "MLFUTU_", "StrategyMain_", "PatternMain_", "PineScriptMain_", "PineScript_" })
            {
                if (ret.StartsWith(prefix))
                {
                    ret = ret.Substring(prefix.Length);
                    break;
                }
            }
            foreach (string suffix in new string[] { ".py", ".yhb", ".txt" })
            {
                if (ret.EndsWith(suffix))
                {
                    ret = ret.Substring(0, ret.Length - suffix.Length);
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Builds the indicator popup for trend or candlestick charts. Any other family builds
        /// nothing.
        /// </summary>
        protected override void MakeBlurryControl(chart_family chart_Family)
        {
            switch (chart_Family)
            {
                case chart_family.trend:
                    {
                        var indexBoxControl = new IndexBoxControl(chart_Family, true)
                        {
                            DefaultSelectedIndicators = MiniTrendIndicator ?? ChartGroupFactory.GetIntance().MiniTrendIndicator,
                            MainChartIndicators = GetIndicatorsWithoutQZX(IndicatorType.Trend)
                        };
                        // Selection changes in the popup are routed to indicatorSelectionChanged.
                        indexBoxControl.OnSelectionChanged += indicatorSelectionChanged;
                        var popup = MakePopup(indexBoxControl);
                        TrendBlurry = popup;
                        (TrendBlurry.Child as IndexBoxControl).DefaultSelectedIndicators = MiniTrendIndicator ?? ChartGroupFactory.GetIntance().MiniTrendIndicator;
                    }
                    break;
                case chart_family.candlestick:
                    {
                        var indexBoxControl = new IndexBoxControl(chart_Family, true)
                        {
                            DefaultSelectedIndicators = MiniCandleIndicator ?? ChartGroupFactory.GetIntance().MiniCandleIndicator,
                            MainChartIndicators = GetIndicatorsWithoutQZX(IndicatorType.CandleMain),
                            MelvinexChartIndicators = GetIndicatorsWithoutQZX(IndicatorType.CandleMelvinex)
                        };
                        indexBoxControl.OnSelectionChanged += indicatorSelectionChanged;
                        var popup = MakePopup(indexBoxControl);
                        CandleBlurry = popup;
                        (CandleBlurry.Child as IndexBoxControl).DefaultSelectedIndicators = MiniCandleIndicator ?? ChartGroupFactory.GetIntance().MiniCandleIndicator;


                    }
                    break;
            }

        }



        /// <summary>
        /// StaysOpen false closes the popup on an outside click. AllowsTransparency lets the
        /// semi-opaque background show through.
        /// </summary>
        private System.Windows.Controls.Primitives.Popup MakePopup(IndexBoxControl element)
        {
            var popup = new System.Windows.Controls.Primitives.Popup()
            {
                Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom,
                StaysOpen = false,
                PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.Fade,
                Margin = new Thickness(4),
                AllowsTransparency = true,
            };

            // Background is the F3 brush at the Opacity9 level, with an L3 border one pixel wide.
            element.SetBackgroundKey(Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrushKey(Weldalio.UI.BrushKeys.F3,
                            Weldalio.UI.OpacityKeys.Opacity9));
            element.BorderThickness = new Thickness(1);
            element.BorderBrush = Weldalio.UI.Theme.SolidColorBrushes[Weldalio.UI.BrushKeys.L3];
            popup.PlacementTarget = element;
            popup.Child = element;
            // This last assignment wins, so the popup opens below indexLabel.
            popup.PlacementTarget = indexLabel;
            return popup;
        }



    }
}
