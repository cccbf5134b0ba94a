/*
 * Builds, shows and configures the indicator panes of a candlestick chart group. A checked toggle
 * button goes to ShowDeputyChart, which reuses a cached deputy chart or creates one by language
 * type (Python, MyLanguage, PineScript or built-in). DeputyChartShowHelper then places that chart
 * in a ChartGrid row and merges its extra quote fields into the shared candle data handler. Other
 * methods create the main-chart data handlers, each fed by the candle data handler. The rest check
 * whether custom indicator files exist, re-initialise indicator visuals and raise the event that
 * opens the indicator settings dialog. A MyLanguage indicator needs a named parser instance,
 * created and given its callbacks before its pack or handler is built.
 */
using IronPython.Runtime;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Api.Quotes;
using Weldalio.Context.Interface;
using Weldalio.Context.Interface.MCP;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Tip;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using Weldalio.DataVisualization.Interface;
using Weldalio.DataVisualization.Component;
using Weldalio.DataVisualization.DataHandler;
using Weldalio.Core;
using Weldalio.Context;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.Util;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using BratenorKeyInput = Weldalio.Sdk.BratenorKeyInput;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using BratenorBurying = Weldalio.Sdk.BratenorBurying;


namespace Weldalio.DataVisualization
{
    /// <summary>
    /// 主图
    /// </summary>
    public partial class CandleChartGroup : BaseChartGroup, ICandleChartGroupGettable, IIndicatorManage,
        ICandleAxisSettable, ICandleBTSDateReplyed, IMcpGetDataInterface, Sdk.IChartGroupDataInterface
    {
        /// <summary>
        /// 显示副图指标
        /// </summary>
        /// <param name="chart">指标图表，已经创建好的实例</param>
        /// <param name="isreapeat">指标是否已经在副图中显示</param>
        private void DeputyChartShowHelper(string packKey,bool isreapeat,IChart chart)
        {
            // Made visible before the duplicate check, so a chart already in the grid but hidden
            // is shown again by the early return below.
            chart.AsFrameworkElement().Visibility = Visibility.Visible;
            if (isreapeat)
            {
                // The size handler is attached only when the caller is replacing an indicator,
                // which ShowDeputyChart passes from IsReplaceIndicator.
                chart.AsFrameworkElement().SizeChanged += indicator_SizeChanged;
            }
            // A chart already in the grid keeps its row and leaves the request fields untouched,
            // so all the steps below run only when the chart is first placed.
            if (ChartGrid.Children.Contains(chart.AsFrameworkElement()))
            {
                return;
            }

            // The volume pane always sits directly under the main chart at row 1, while every
            // other indicator is appended at the bottom.
            if (packKey.Equals(IndicatorKeys.candle_volume_pack))
            {
                ChartGrid.Children.Add(chart.AsFrameworkElement());
                // RowDefinitionVolume is inserted at index 1 where the chart is placed; the shift
                // below is what keeps the indexes and the rows in step.
                ChartGrid.RowDefinitions.Insert(1, RowDefinitionVolume);
                // The volume chart is not recorded in RowDefinitions, so the loop below shifts
                // only the other indicator charts and leaves volume at row 1.
                Grid.SetRow(chart.AsFrameworkElement(), 1);
                foreach (var i in RowDefinitions.Keys)
                {
                    // Each recorded chart moves down one row to make room, e.g. a chart at row 1
                    // moves to row 2 and one at row 2 moves to row 3.
                    Grid.SetRow(i.AsFrameworkElement(), Grid.GetRow(i.AsFrameworkElement()) + 1);
                }
            }
            else
            {
                ChartGrid.Children.Add(chart.AsFrameworkElement());
                // A 3-star height lets each appended indicator share the leftover height with the
                // other star-sized rows.
                var rd = new RowDefinition
                {
                    Height = new GridLength(3, GridUnitType.Star)
                };
                ChartGrid.RowDefinitions.Add(rd);
                // Recording the chart with its row lets a later volume insert shift it down one
                // row.
                RowDefinitions.Add(chart, rd);
                Grid.SetRow(chart.AsFrameworkElement(), ChartGrid.RowDefinitions.Count - 1);
            }
            // Called after any row change, so the x axis is shown on whichever pane is now at the
            // bottom.
            ResetXAxisVisiblity();

            // Some indicators need quote fields that the candle history request does not fetch by
            // default, so they are merged into the shared candle handler here.
            List<QuoteField> dep_chart_add_fields = chart.bussinessPack.AdditionFieldList;
            if (dep_chart_add_fields.Count > 0)
            {
                List<QuoteField> pack_request_fields = (candlePack.DataHandler as CandleDataHandler).get_request_fields();
                // Only fields missing from the current request are added, so a field needed by
                // several indicators is requested once; the flag marks that the request set has
                // grown.
                foreach (var field in dep_chart_add_fields)
                    if (!pack_request_fields.Contains(field))
                    {
                        candlePack.DataHandler.AdditionFieldList.Add(field);
                        isAddAdditionRequestField = true;
                    }
            }

            // 实时数据额外字段
            List<QuoteField> dep_chart_add_reltime_fields = chart.bussinessPack.AdditionRealtimeFieldList;
            // Extra realtime fields follow the same rule as the history fields: append when
            // missing and set the flag.
            if (dep_chart_add_reltime_fields.Count > 0) {
                foreach (var field in dep_chart_add_reltime_fields)
                    if (!candlePack.DataHandler.AdditionRealtimeFieldList.Contains(field))
                    {
                        candlePack.DataHandler.AdditionRealtimeFieldList.Add(field);
                        isAddAdditionRequestField = true;
                    }
            }

            //用户脚本指标类型需要计算主图扩展数据
            if (chart.bussinessPack is CandleMyLanguagePack)
            {
                var myLanguageDataHandler = (chart.bussinessPack as CandleMyLanguagePack).DataHandler;
                if (myLanguageDataHandler is CandleIndicatorsBaseDataHandler)
                {
                    // The script's extra bar count is raised to at least the default addition
                    // count.
                    var scriptExtraCount = Math.Max(
                        (myLanguageDataHandler as CandleIndicatorsBaseDataHandler).ExtraRequestCount,
                        ChartHelpers.KDefaultAdditionCount);
                    //两者取最大值
                    (candlePack.DataHandler as CandleDataHandler).additional_request_count =
                        Math.Max(scriptExtraCount,
                            (candlePack.DataHandler as CandleDataHandler).additional_request_count);
                }
            }

            isAddDeputyIndicator = true;
        }
        

        //读取指标 获取子图 new
        private void ShowDeputyChart(ToggleButton btn, bool isPython, bool isMyLanguage, bool isPineScript)
        {
            // The button's Tag must be an IndicatorInfo; its PackKey picks the cached chart or the
            // creation path.
            var info = btn.Tag as IndicatorInfo;
            var packKey = info.PackKey;
            if (is_expanding_indicator)
            {
                // An expanded indicator pane has its heights restored first, so the new pane gets
                // a normal share of the grid.
                RusumeDeputyHeght();
            }
            isRemoveDeputyIndicator = false;
            if (!IsReplaceIndicator)
            {
                // When not replacing, the checked deputy buttons are counted, and the click is
                // undone with a tip once the count passes _maxOpenDeputyBtnCount.
                var omall_btn_list = AllDeputyToggleBtnList.FindAll(x => x.IsChecked == true);
                if (omall_btn_list != null && omall_btn_list.Count > _maxOpenDeputyBtnCount)
                {
                    btn.IsChecked = false;
                    TippBox.Show("Common.TipBox.ReachMaxIndexNum", this, PlacementMode.Center, 1);
                    return;
                }
            }
            // The chart is built and shown only while the indicator control reports an index as
            // selected; the click logging below runs either way.
            if (IndicatorControl.IsIndexSelected)
            {
                ShowDeputyChart(packKey, isPython, isMyLanguage, isPineScript);
            }

            //记录指标副图点击
            if (!firstShowIndicators && !IsMiniChart)
            {
                string indicatorname = GetTurnBtnContent(packKey);
                WeldalioBratenor.Current.SendActionInPage(24874, BratenorInputDevice.System,
                    BratenorUserInput.System, BratenorBurying.Args,
                    new[] { indicatorname, "指标" });


                // The layout entry is keyed by display name, except for CandleBollMelviNexPack,
                // which is stored under its pack key.
                string new_pack_key = packKey == IndicatorKeys.CandleBollMelviNexPack ? IndicatorKeys.CandleBollMelviNexPack : indicatorname;
                // Marks this indicator as open in the saved layout for this indicator group, so
                // the layout can restore it.
                personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + IndicatorGroupName + "/candle_index", new_pack_key, "true");
                Logger.Info("K线副图添加指标:" + indicatorname + "， 并且已经写入配置文件");

                OnUserActionHandler?.Invoke(string.Format("{0} 添加副图指标 {1}", module_period, (btn.Tag as IndicatorInfo).PackName));
            }
        }

        /// <summary>
        /// Creates at most one chart per pack key. A cached chart from DeputyIndicatorBtnChartDic
        /// is reused and only its indicator combo box is refreshed.
        /// </summary>
        private void ShowDeputyChart(string packKey, bool isPython, bool isMyLanguage, bool isPineScript)
        {
            IChart chart = null;
            DeputyIndicatorBtnChartDic.TryGetValue(packKey, out chart);
            var name = GetTurnBtnContent(packKey);
            if (chart == null)
            {
                // The flags are tested in a fixed order (Python, MyLanguage, PineScript), so if
                // several are true the first one picks the creator; with none set the built-in
                // creator is used.
                if (isPython)
                {
                    chart = CreatePythonDeputyChart(packKey, name);
                }
                else if (isMyLanguage)
                {
                    chart = CreateMyLanguageDeputyChart(packKey, name);
                }
                else if (isPineScript)
                {
                    chart = CreatePineScriptDeputyChart(packKey, name);
                }
                else
                {
                    chart = CreateDeputyChartAndDataHandler(packKey, name);
                }
                
                // A null chart, from an unsupported key or a failure caught in
                // CreateDeputyChartAndDataHandler, ends the call without changing the grid or the
                // flags.
                if (chart != null)
                {
                    BindingEventsToDeputyChart(chart, packKey);
                }
                else
                {
                    return;
                }
            }
            else
            {
                NoBorderComboBox cmb;
                if (DeputyIndicatorComboBoxDic.TryGetValue(packKey, out cmb))
                {
                    // A reused chart keeps its panel, so only the combo box indicator list for the
                    // key is added again.
                    AddIndicators(cmb,packKey);
                }
            }
            // IsReplaceIndicator is passed as isreapeat, so the size handler is attached only on a
            // replacement.
            DeputyChartShowHelper(packKey, IsReplaceIndicator, chart);

            isAddDeputyIndicator = true;
        }

        /// <summary>
        /// Builds the chart and business pack for a deputy indicator and wires its panel buttons.
        /// It returns null when the key is neither supported nor found among the known indicator
        /// infos, and when any step throws.
        /// </summary>
        private IChart CreateDeputyChartAndDataHandler(string key,string name)
        {
            try
            {
                IChart myChart = null;
                var isNetPack = false;
                IndicatorLanguageType pack_type = IndicatorLanguageType.System; // 指标类型，默认是通用公式类型指标
                // A match on key or display name takes the first match's language type; with no
                // match the type stays System.
                foreach (var packinfo in AllIndicatorInfos)
                {
                    if (packinfo.PackKey == key || packinfo.PackName == name)
                    {
                        isNetPack = true;
                        pack_type = packinfo.PackType;
                        break;
                    }
                }
                // With no index selected, an unmatched key is still treated as a known pack, so
                // restored indicators are created even when they are missing from
                // AllIndicatorInfos.
                if (!isNetPack && !IndicatorControl.IsIndexSelected)
                {
                    isNetPack = true;
                }
                if (SupportIndicators.Contains(key) | isNetPack)
                {
                    myChart = new Chart();
                    CandleBasePack indexbll = null;

                    if (pack_type == IndicatorLanguageType.Python)
                    {
                        // 动态公式类型指标
                        var is_system_pack = system_variable_instance.instance.IsSystemPack(key);
                        indexbll = new CandleFormulaPack(key, name, candlePack.DataHandler, is_system_pack, IndicatorLanguageType.Python);
                    }
                    else if (pack_type == IndicatorLanguageType.MyLanguage)
                    {
                        // The parser instance name joins the new chart's hash code and the
                        // indicator name, e.g. hash 4711 and name X give "4711_X", so two charts
                        // of the same indicator get separate parsers.
                        var parserInstanceName = GetParserInstanceUniqueName(myChart.GetHashCode().ToString(), name);
                        // The instance must exist and have both callbacks set before
                        // CandleMyLanguagePack is built with its name.
                        MyScriptParserDllImport.CreateParserInstance(parserInstanceName);//产生ParserInstance的实例
                        MyScriptParserDllImport.SetTradeTimeCallback(parserInstanceName);
                        MyScriptParserDllImport.SetExtraCallback(parserInstanceName);

                        indexbll = new CandleMyLanguagePack(key, name, candlePack.DataHandler, false,
                            parserInstanceName);
                    }
                    else if (pack_type == IndicatorLanguageType.PineScript)
                    {
                        indexbll = new CandlePineScriptPack(key, name, candlePack.DataHandler, false);
                        // Records the display name for the key so other code can look it up by
                        // key.
                        system_variable_instance.instance.key_to_display_name[key] = name;
                    }
                    else
                    {
                        indexbll = new CandleIndicatorsPack(key, name, candlePack.DataHandler);
                    }


                    // The pack, chart and ChartBussinessDic are linked before any buttons are
                    // made, because the button factories take the pack or its key.
                    indexbll.SetContainer(myChart);
                    myChart.GetPlotAreaData().RightTagWidth = 10;
                    myChart.bussinessPack = indexbll;
                    ChartBussinessDic.Add(myChart, indexbll);

                    var settingButton = MakeSettingButton(indexbll);
                    // Both buttons report their click with the pack name; the two numbers only
                    // tell the settings click apart from the close click.
                    settingButton.MouseDown += (sender, e) => { WeldalioBratenor.Current.SendActionNew(25201, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "K线", "指标", indexbll.PackName, "设置"); };
                    var delBtn = MakeDelButton(key);
                    delBtn.MouseDown += (sender, e) => { WeldalioBratenor.Current.SendActionNew(25203, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "K线", "指标", indexbll.PackName, "关闭"); };

                    //迷你富图的时候隐藏
                    if (!IsMiniChart)
                    {
                        myChart.GetElementMask().AddTopControl(delBtn, Dock.Right, false);
                    }

                    if (!IsMiniChart)
                    {
                        myChart.GetElementMask().AddTopControl(settingButton, Dock.Right, false);
                    }

                    // Only keys listed in _detailsBtnIndicatorKeys get a detail button, mini chart
                    // or not.
                    if (_detailsBtnIndicatorKeys.Contains(key))
                    {
                        var detailBtn = MakeDetailButton(indexbll);
                        myChart.GetElementMask().AddTopControl(detailBtn, Dock.Right, false);
                    }

                    //成交量是特殊按钮，需要屏蔽按钮控制列表
                    if (key != IndicatorKeys.candle_volume_pack)
                    {
                        // The lookup reads each button's Tag as IndicatorInfo and compares its
                        // PackKey with the key.
                        if (AllToggleBtnList.FirstOrDefault(it => (it.Tag as IndicatorInfo).PackKey == key) == null)
                        {
                            var btn = new WeldalioTextToggleButton();
                            btn.Tag = key;
                            btn.Size = WidgetSize.minisize;
                            btn.Content = new TextBlock
                            {
                                Text = name,
                                TextTrimming = TextTrimming.CharacterEllipsis, 
                                VerticalAlignment = VerticalAlignment.Center
                            };

                            // Measuring with infinite space gives the text's full width. The
                            // tooltip is set only when that width passes the 113 cap, which is
                            // when the text is trimmed with an ellipsis.
                            btn.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                            btn.ToolTip = btn.DesiredSize.Width > 113 ? name : null; 

                            btn.MaxWidth = 113;
                            // The button name prefers the pack name mapped from the key and falls
                            // back to the display name.
                            btn.Name = system_variable_instance.instance.DicKeyToPackName.TryGetValue(key, out var pack_name) ? pack_name : name;

                        }

                        myChart.GetElementMask().AddTopControl(MakeIndicatorListButton(key), Dock.Left, true);
                    }

                    // Registers the indicator's cross-line drawing function with both the candle
                    // handler and the indicator's own handler.
                    RegisterIndicatorDrawlineFuntion(indexbll.PackKey, indexbll.PackName, myChart, candlePack.DataHandler,
                        indexbll.DataHandler);
                }

                return myChart;
            } catch (Exception error) {
                Logger.Error("创建副图指标Chart时发生异常: packKey=" + key + ", packName=" + name);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = "CandleChartGroup", Business = "CreateDeputyChartAndDataHandler" },
                    error);
                return null;
            }
        }

        /// <summary>
        /// Python deputy charts always get a delete button and an indicator list button, with no
        /// ShowIndicatorPanel or mini chart check.
        /// </summary>
        private IChart CreatePythonDeputyChart(string packKey,string packName)
        {
            IChart myChart = new Chart();
            // Whether the key is a system pack is passed into CandleFormulaPack along with the
            // Python language type.
            var is_system_pack = system_variable_instance.instance.IsSystemPack(packKey);
            var pythonPack = new CandleFormulaPack(packKey, packName, candlePack.DataHandler, is_system_pack,
                IndicatorLanguageType.Python);
            pythonPack.SetContainer(myChart);
            myChart.GetPlotAreaData().RightTagWidth = 10;
            myChart.bussinessPack = pythonPack;
            ChartBussinessDic.Add(myChart, pythonPack);
            var delBtn = MakeDelButton(packKey);
            delBtn.MouseDown += (sender, e) => { WeldalioBratenor.Current.SendActionNew(25203, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "K线", "指标", pythonPack.PackName, "关闭"); };
            myChart.GetElementMask().AddTopControl(delBtn, Dock.Right, false);
            myChart.GetElementMask().AddTopControl(MakeIndicatorListButton(packKey), Dock.Left, true);
            RegisterIndicatorDrawlineFuntion(pythonPack.PackKey, pythonPack.PackKey, myChart, candlePack.DataHandler,
                pythonPack.DataHandler);
            return myChart;
        }

        /// <summary>
        /// Builds a PineScript deputy chart; the delete, edit and list buttons are added only when
        /// ShowIndicatorPanel is set.
        /// </summary>
        private IChart CreatePineScriptDeputyChart(string packKey, string packName)
        {
            IChart myChart = new Chart();
            var pineScriptPack = new CandlePineScriptPack(packKey, packName, candlePack.DataHandler, false);
            pineScriptPack.SetContainer(myChart);
            myChart.GetPlotAreaData().RightTagWidth = 10;
            myChart.bussinessPack = pineScriptPack;
            ChartBussinessDic.Add(myChart, pineScriptPack);

            if (ShowIndicatorPanel)
            {
                myChart.GetElementMask().AddTopControl(MakeDelButton(packKey), Dock.Right, false);
                myChart.GetElementMask().AddTopControl(MakeEditButton(packKey), Dock.Right, false);
                myChart.GetElementMask().AddTopControl(MakeIndicatorListButton(packKey), Dock.Left, true);
            }

            //脚本指标跨线
            if (pineScriptPack.PackKey != IndicatorKeys.CandleMyLanguagePack)
            {
                RegisterIndicatorDrawlineFuntion(pineScriptPack.PackKey, pineScriptPack.PackName,
                    myChart, candlePack.DataHandler, pineScriptPack.DataHandler);
            }

            return myChart;
        }

        /// <summary>
        /// Builds a MyLanguage deputy chart with its own parser instance, named from this chart's
        /// hash code, before creating the pack that uses it.
        /// </summary>
        private IChart CreateMyLanguageDeputyChart(string packKey, string packName)
        {
            IChart myChart = new Chart();
            var parserInstanceName = GetParserInstanceUniqueName(myChart.GetHashCode().ToString(), packName);
            MyScriptParserDllImport.CreateParserInstance(parserInstanceName);//产生ParserInstance的实例
            MyScriptParserDllImport.SetTradeTimeCallback(parserInstanceName);
            MyScriptParserDllImport.SetExtraCallback(parserInstanceName);

            // The extra true argument is what this path passes to CandleMyLanguagePack and
            // CreateDeputyChartAndDataHandler does not.
            var myLanguagePack = new CandleMyLanguagePack(packKey, packName, candlePack.DataHandler, false,
                parserInstanceName, true);
            myLanguagePack.SetContainer(myChart);
            myChart.GetPlotAreaData().RightTagWidth = 10;
            myChart.bussinessPack = myLanguagePack;
            ChartBussinessDic.Add(myChart, myLanguagePack);

            // Only the delete button is offered here, and only when ShowIndicatorPanel is set.
            if (ShowIndicatorPanel)
            {
                myChart.GetElementMask().AddTopControl(MakeDelButton(packKey), Dock.Right, false);
            }

            //脚本指标跨线
            if (myLanguagePack.PackKey != IndicatorKeys.CandleMyLanguagePack)
            {
                RegisterIndicatorDrawlineFuntion(myLanguagePack.PackKey, myLanguagePack.PackName,
                    myChart, candlePack.DataHandler, myLanguagePack.DataHandler);
            }

            return myChart;
        }

        /// <summary>
        /// 主图指标计算器，根据 key 创建
        /// </summary>
        /// <param name="key"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public CandleIndicatorsBaseDataHandler CreateMainDataHandler(string key, string name)
        {
            // Maps eight built-in main-chart keys to their handlers, each fed by the candle data
            // handler.
            CandleIndicatorsBaseDataHandler handler = null;
            if (key == IndicatorKeys.CandleMaPack)
            {
                handler = new CandleMaDataHandler(candlePack.DataHandler);
            }
            else if (key == IndicatorKeys.CandleBollPack)
            {
                handler = new CandleBollDataHandler(candlePack.DataHandler);
            }
            else if (key == IndicatorKeys.CandleExpmaPack)
            {
                handler = new CandleExpmaHandler(candlePack.DataHandler);
            }
            else if (key == IndicatorKeys.CandleBbiPack)
            {
                handler = new CandleBbiHandler(candlePack.DataHandler);
            }
            else if (key == IndicatorKeys.CandleDkxPack)
            {
                handler = new CandleDkxHandler(candlePack.DataHandler);
            }
            else if (key == IndicatorKeys.CandleEnePack)
            {
                handler = new CandleEneHandler(candlePack.DataHandler);
            }
            else if (key == IndicatorKeys.CandleWuXianPu)
            {
                handler = new CandleWuXianPuHandler(candlePack.DataHandler);
            }
            else if (key == IndicatorKeys.Candle9ZhuanPack)
            {
                handler = new Candle9ZhuanHandler(candlePack.DataHandler);
            }
            //None Main
            if (handler == null)
            {
                return null;
            }

            // Key and name are set only on a handler that was created.
            handler.PackKey = key;
            handler.PackName = name;
            return handler;
        }

        /// <summary>
        /// The Python, PineScript, Pattern and Strategy creators all return
        /// CandleMainFormulaDataHandler and differ only in the language type passed.
        /// </summary>
        private CandleIndicatorsBaseDataHandler CreateMainPythonDataHandler(string key, string name)
        {
            return new CandleMainFormulaDataHandler(candlePack.DataHandler, key, name, IndicatorLanguageType.Python);
        }

        private CandleIndicatorsBaseDataHandler CreateMainPineScriptDataHandler(string key, string name)
        {
            return new CandleMainFormulaDataHandler(candlePack.DataHandler, key, name, IndicatorLanguageType.PineScript);
        }

        private CandleIndicatorsBaseDataHandler CreateMainPatternScriptDataHandler(string key, string name)
        {
            return new CandleMainFormulaDataHandler(candlePack.DataHandler, key, name, IndicatorLanguageType.Pattern);
        }

        private CandleIndicatorsBaseDataHandler CreateMainStrategyScriptDataHandler(string key, string name)
        {
            return new CandleMainFormulaDataHandler(candlePack.DataHandler, key, name, IndicatorLanguageType.Strategy);
        }

        private CandleIndicatorsBaseDataHandler CreateMainMyLanguageDataHandler(string key, string name)
        {
            // Unlike the deputy path, the name uses this chart group's hash code, so one group
            // gets one parser per indicator name.
            var parserInstanceName = GetParserInstanceUniqueName(GetHashCode().ToString(), name);
            MyScriptParserDllImport.CreateParserInstance(parserInstanceName);//产生ParserInstance的实例
            MyScriptParserDllImport.SetTradeTimeCallback(parserInstanceName);
            MyScriptParserDllImport.SetExtraCallback(parserInstanceName);
            return new CandleMainFormulaDataHandler(candlePack.DataHandler, key, name, IndicatorLanguageType.MyLanguage, parserInstanceName);
        }

        /// <summary>
        /// Joins the two parts with an underscore, e.g. "4711" and "KDJ" give "4711_KDJ".
        /// </summary>
        private static string GetParserInstanceUniqueName(string hashCode, string indicatorName)
        {
            return hashCode + "_" + indicatorName;
        }

        /// <summary>
        /// 手动添加的自定义副图脚本指标是否存在
        /// </summary>
        /// <param name="packName"></param>
        /// <returns></returns>
        private bool CheckManulAddPythonIndicatorsExist(string packName)
        {
            // A null or empty name is reported as missing without reading any files.
            if (string.IsNullOrEmpty(packName))
            {
                return false;
            }
            // A name counts as present when it appears in the Python files (by creation time) or
            // in the formula files with the .py suffix.
            List<PackInfo> packInfosList = IndicatorFileHelper.GetPythonPathFilesByCreatedTime().Values.ToList(); ;
            var yhbFileList = IndicatorFileHelper.GetFormulaPathFileListWithSuffix(false, ".py");
            return packInfosList.Any(f => f.PackName.Equals(packName)) || yhbFileList.Any(f => f.PackName.Equals(packName));
        }

        private bool CheckCustomIndicatorIsExist(string indicatorName,bool isMain,bool isPython,bool isMyLanguage = false)
        {
            // The flags are tested in order, so a Python check wins even when isMyLanguage is also
            // true; isMyLanguage is still passed through to the path lookup.
            if (isPython)
            {
                // Two candidate paths are built that differ only in one flag argument, and either
                // file existing counts as found.
                var reultYhbFile = File.Exists(IndicatorFileHelper.GetFormulaIndicatorPath(
                    indicatorName, true, false, isMain, false, isMyLanguage));
                var resultYpyFile = File.Exists(IndicatorFileHelper.GetFormulaIndicatorPath(
                    indicatorName, true,true,isMain, false, isMyLanguage));
                return reultYhbFile || resultYpyFile;
            }else if (isMyLanguage)
            {
                // MyLanguage indicators are looked up by name in the user indicator config instead
                // of on disk.
                return IndicatorConfig.Instance.GetAllUserPackNameToIndicatoModelDic()
                    .ContainsKey(indicatorName);
            }
            else
            {
                var yhbFileList = IndicatorFileHelper.GetFormulaPathFileListWithSuffix(
                    true,
                    ".yhb");
                // Other custom indicators must match both the name and the main or deputy kind
                // among the .yhb files.
                return yhbFileList.Any(f => f.PackName == indicatorName && f.IsMainPack == isMain);
            }
        }

        ///所有指标计算后的初始化 主图和副图，脚本指标
        public void InitIndicatorParameter(CandleIndicatorsBaseDataHandler indicator)
        {
            Logger.Info("InitIndicatorParameter  1");
            // A main-chart formula handler draws on MasterChart, so its old visuals are removed
            // before the parameters are reset and the visuals are built again.
            if (indicator is CandleMainFormulaDataHandler)
            {
                Logger.Info("InitIndicatorParameter  2");
                (indicator as CandleMainFormulaDataHandler).RemoveVisual(MasterChart);
                var handler = (indicator as CandleMainFormulaDataHandler);
                handler.InitVisualParameter();
                handler.InitVisual(MasterChart);
            }
            else
            {
                Logger.Info("InitIndicatorParameter  3");
                // Other handlers only reset their visual parameters.
                indicator.InitVisualParameter();
            }
        }

        /// <summary>
        /// 监控公式编辑的点击事件，打开主图设置
        /// </summary>
        /// <param name="pack"></param>
        protected override void OpenIndicatorSettingWin(BasePack pack)
        {
            ChartEventArgs args = null;
            // The main candle pack opens the main indicator settings and reports its own click.
            if (pack is CandlePack)
            {
                args = MakeMainIndicatorSettingArgs();
                WeldalioBratenor.Current.SendActionNew(25201, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "K线", "主图指标设置");
            }
            else
            {
                // Formula packs return before any event is raised, so no settings dialog opens for
                // them.
                if (pack is CandleFormulaPack) return;
                // Other packs open settings for just this pack, always as a deputy indicator of
                // System type, tied to the current security and period.
                args = new IndicatorInfoCollectionArgs
                {
                    Security = Security,
                    Period = module_period,
                    IndicatorInfos = new List<IndicatorInfo>
                {
                    new IndicatorInfo
                    {
                        PackKey = pack.PackKey,
                        PackName = pack.PackName,
                        IsSelected = true,
                        IsMainPack = false,
                        PackType = IndicatorLanguageType.System
                    }
                }
                };
                WeldalioBratenor.Current.SendActionNew(25201, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "K线", "指标", pack.PackName, "设置");
            }

            // Raised for both branches above, with whichever args they built.
            RaiseNotifyCustomizedEvent(EventType.OpenIndicatorSettingDialog, args);
        }
    }
}
