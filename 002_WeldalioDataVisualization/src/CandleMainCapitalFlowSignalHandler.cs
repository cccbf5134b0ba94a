/*
 * Draws a main-capital signal for day-line candle charts of Shanghai/Shenzhen A-shares in its own
 * sub-chart. RequestOtherData fetches per-day records over HTTP, and ParseReplyData stores them in
 * a date-keyed dictionary. CalcPlotData then turns each candle date that has a record into a
 * polyline point and, for clear buy or sell intentions, an arrow. InitVisualParameter binds those
 * data sets and the two dashed threshold lines to the visuals. Title text, crosshair movement and
 * the purchase mask read from the same dictionary. The mask also depends on whether the passport
 * grants the right, and the dictionary is emptied by ClearData whenever the period is not daily.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.DataModel.Business;
using GalvoLin.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using Newtonsoft.Json.Linq;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk.Controls;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.Util;
using static Weldalio.Sdk.NewProtocol;
using Weldalio.Core.Protocols;
using IndexedPalette = Weldalio.Sdk.Controls.IndexedPalette;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// Indicator handler layered on the candle chart. Besides drawing the series, it switches the
    /// mask cursor and opens the purchase window on clicks, and it redraws the mask when buy or
    /// close events arrive.
    /// </summary>
    public class CandleMainCapitalFlowSignalHandler : CandleChargetIndicatorHandler
    {
        /// <summary>
        /// One day's record as returned by the server; the JSON names match the property names
        /// exactly, so the case-sensitive System.Text.Json defaults bind them.
        /// </summary>
        private class MainCapitalDataInDay
        {
            public string code { get; set; } = string.Empty;
            public string date { get; set; } = string.Empty;
            [JsonPropertyName("volumePriceDeviationLevel")]
            public int volumePriceDeviationLevel { get; set; }
            [JsonPropertyName("mainHoldCostProfitLevel")]
            public int mainHoldCostProfitLevel { get; set; }
            [JsonPropertyName("mainNetInflowLevel")]
            public int mainNetInflowLevel { get; set; }
            [JsonPropertyName("mainIntention")]
            public string mainIntention { get; set; } = string.Empty;

            /// <summary>
            /// Maps the record to a sub-chart value. Intentions "1" and "2" pin it to -3, and "-1"
            /// to "-4" pin it to 3, which are the levels of the two dashed lines. Every other
            /// intention, including "0", falls back to the MapValues lookup.
            /// </summary>
            public double YAxisValue
            {
                get
                {
                    if (mainIntention == "1" || mainIntention == "2")
                    {
                        return -3;
                    }

                    if (mainIntention == "-1" || mainIntention == "-2" || mainIntention == "-3" || mainIntention == "-4")
                    {
                        return 3;
                    }

                    // Key is the three levels concatenated in the order profit, inflow, deviation,
                    // e.g. 2,1,4 gives "214" and so 0.5; a level outside 1–4 produces a key absent
                    // from the table.
                    string key = $"{mainHoldCostProfitLevel}{mainNetInflowLevel}{volumePriceDeviationLevel}";

                    // A missed lookup leaves value at its default, so unknown combinations plot at
                    // 0.
                    MapValues.TryGetValue(key, out double value);

                    return value;
                }
            }
        }

        /// <summary>
        /// Response envelope: a non-zero code means failure and message carries the reason.
        /// </summary>
        private class MainCapitalReplyData
        {
            [JsonPropertyName("code")]
            public int code { get; set; }
            [JsonPropertyName("message")]
            public string message { get; set; } = string.Empty;
            [JsonPropertyName("data")]
            public MainCapitalDataInDay[] data { get; set; }
        }

        /// <summary>
        /// Dashed line at value -3, rebuilt on each CalcPlotData and handed to _downLineVisual in
        /// InitVisualParameter.
        /// </summary>
        private LineParameter _downLineParam;
        /// <summary>
        /// Dashed line at value 3, built and consumed the same way as _downLineParam.
        /// </summary>
        private LineParameter _upLineParam;
        /// <summary>
        /// Reused buffer returned by GetTitleInfoDataSet; it is cleared at the start of every call,
        /// so callers must not keep it across calls.
        /// </summary>
        private readonly List<MainTitleArgs> _titleArgsList = new List<MainTitleArgs>();
        IPolyLineVisual _polyLineVisual = new PolyLineVisual();
        StraightLineVisual _downLineVisual = new StraightLineVisual();
        StraightLineVisual _upLineVisual = new StraightLineVisual();
        IArrowVisual _arrowVisual = new ArrowVisual();
        /// <summary>
        /// Polyline points, one per candle date with a record; also searched by GetMoveNextPoint.
        /// </summary>
        PolyLineDataSet _mainCapitalSeriesData = new PolyLineDataSet();
        ArrowDataSet _arrowDataSet = new ArrowDataSet();
        /// <summary>
        /// Records keyed by the parsed calendar date, looked up with candle date_time values, so a
        /// candle time carrying a time-of-day part would not match.
        /// </summary>
        private readonly Dictionary<DateTime, MainCapitalDataInDay> _dicMainCapitalData = new Dictionary<DateTime, MainCapitalDataInDay>();
        /// <summary>
        /// Last request URL, used to skip re-sending an identical request.
        /// </summary>
        private string _prevUrl;
        /// <summary>
        /// Text and geometry resource key passed to HandleMaskData when the purchase mask is built.
        /// </summary>
        private string _maskTipText = "点击解锁主力密码";
        private string maskGeoemetryKey = "DrawingGroup.MainCapitalLogo";
        private MainCapitalBuyEvent _mainCapitalBuyEvent;
        private CloseMainCapitalEvent _mainCapitalCloseEvent;
        /// <summary>
        /// Last cursor set by SetCursor, so the element's Cursor is only assigned when it changes.
        /// </summary>
        private Cursor _prevCurosr;

        /// <summary>
        /// Nullable result: callers test "== true", so null counts as unsupported.
        /// </summary>
        public override bool? IsSupported
        {
            get
            {
                return _candleDataHandler.curSecurity.Market.IsOneOfShanghaiShenzhenStockA();
            }
        }

        public override bool HasRight
        {
            get
            {
                return NewProtocol.CurrentToken.AuthPassport.IsMainCapital();
            }
        }

        private bool IsNewStock
        {
            get;
            set;
        }

        /// <summary>
        /// Three-digit keys cover every combination of three levels in 1–4, which gives 64 entries.
        /// Values lie between -2 and 2 in steps of 0.5, so GetDuoKongLiLiang's times-ten cast
        /// always yields an exact integer.
        /// </summary>
        private static readonly Dictionary<string, double> MapValues = new Dictionary<string, double> {
            { "111", 0.5 }, { "112", 0.5 }, { "113", 1 }, { "114", -1 },
            { "121", -1.5 }, { "122", -1 }, { "123", -1.5 }, { "124", -2 },
            { "131", -2 }, { "132", -1.5 }, { "133", -2 }, { "134", -2 },
            { "141", -1.5 }, { "142", -1.5 }, { "143", -1.5 }, { "144", -2 },
            { "211", 2 }, { "212", 1.5 }, { "213", 1.5 }, { "214", 0.5 },
            { "221", 1 }, { "222", -0.5 }, { "223", -0.5 }, { "224", -1 },
            { "231", -1 }, { "232", -1 }, { "233", -1.5 }, { "234", -1.5 },
            { "241", 0.5 }, { "242", -1 }, { "243", -1 }, { "244", -1.5 },
            { "311", 2 }, { "312", 2 }, { "313", 1.5 }, { "314", 1 },
            { "321", 2 }, { "322", 1 }, { "323", -0.5 }, { "324", -0.5 },
            { "331", -0.5 }, { "332", -0.5 }, { "333", -1 }, { "334", -1.5 },
            { "341", 1 }, { "342", -0.5 }, { "343", -1 }, { "344", -1 },
            { "411", 2 }, { "412", 1.5 }, { "413", 1.5 }, { "414", 1.5 },
            { "421", 1.5 }, { "422", 1.5 }, { "423", 1 }, { "424", 0.5 },
            { "431", 1 }, { "432", 1 }, { "433", 0.5 }, { "434", 1 },
            { "441", 1.5 }, { "442", 1.5 }, { "443", 1 }, { "444", 0.5 },
        };

        /// <summary>
        /// Registers every visual, including the mask pieces, so they are all adjusted and drawn
        /// with this indicator, and subscribes to the purchase events once per instance.
        /// </summary>
        public CandleMainCapitalFlowSignalHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            visualList.Add(_polyLineVisual);
            visualList.Add(_downLineVisual);
            visualList.Add(_upLineVisual);
            visualList.Add(_arrowVisual);
            visualList.Add(_maskRect);
            visualList.Add(_maskLogo);
            visualList.Add(_maskText);
            visualList.Add(_maskNotSupportedText);
            IsNeedRequestOtherData = true;

            RegisterEvents();
        }

        /// <summary>
        /// Attaches each visual to the chart and keeps the chart, which later provides the mask
        /// canvas for mouse hooks and invalidation.
        /// </summary>
        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(_polyLineVisual);
            chart.AdjustVisuals(_downLineVisual);
            chart.AdjustVisuals(_upLineVisual);
            chart.AdjustVisuals(_arrowVisual);
            chart.AdjustVisuals(_maskRect);
            chart.AdjustVisuals(_maskLogo);
            chart.AdjustVisuals(_maskText);
            chart.AdjustVisuals(_maskNotSupportedText);
            MasterChart = chart;
        }

        /// <summary>
        /// Rebuilds the visual parameters from the current plot area and candle geometry, so it
        /// must run after CalcPlotData has refreshed the line parameters and data sets.
        /// </summary>
        public override void InitVisualParameter()
        {
            _polyLineVisual.listParameter.Clear();
            _downLineVisual.ListLineParameter.Clear();
            _upLineVisual.ListLineParameter.Clear();
            if (MasterChart != null)
            {
                // Detaching before attaching keeps each handler attached once, however often this
                // method runs.
                MasterChart.GetElementMask().AsCanvas().MouseMove -= OnMasterChartMouseMove;
                MasterChart.GetElementMask().AsCanvas().MouseLeftButtonDown -= OnMasterChartMouseDown;

                MasterChart.GetElementMask().AsCanvas().MouseMove += OnMasterChartMouseMove;
                MasterChart.GetElementMask().AsCanvas().MouseLeftButtonDown += OnMasterChartMouseDown;
            }

            // For intraday periods or unsupported securities the lists stay cleared, so nothing
            // but the mask is drawn.
            if (!(IsDayLine && IsSupported == true))
            {
                return;
            }

            PolylineParameter polylineParameter = new PolylineParameter()
            {
                isCandle = true
            };
            // The series pen takes palette index 4, looked up through the theme.
            string brushKey = IndexedPalette.IndexToBrushKey(4);
            Pen pen = Theme.Pens.MakePen(brushKey);
            polylineParameter.series_pen = pen;

            polylineParameter.plot_area = plotAreaData.GetPlotArea();
            polylineParameter.series_data = _mainCapitalSeriesData;
            polylineParameter.axis_x = BaseXAxisHandler.GetXAxis();
            polylineParameter.axis_y = BaseYAxisHandler.GetYAxis();

            // Stick width, interval and margin are copied from the candle series so that each
            // point lines up with its candle.
            polylineParameter.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            polylineParameter.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            polylineParameter.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;

            _polyLineVisual.listParameter.Add(polylineParameter);

            if (_downLineParam != null)
            {
                _downLineVisual.ListLineParameter.Add(_downLineParam);
            }

            if (_upLineParam != null)
            {
                _upLineVisual.ListLineParameter.Add(_upLineParam);
            }

            // Arrows share the candle geometry and axes; each arrow's line width equals the stick
            // width.
            _arrowDataSet.plot_area = plotAreaData.GetPlotArea();
            _arrowDataSet.axis_x = BaseXAxisHandler.GetXAxis();
            _arrowDataSet.axis_y = BaseYAxisHandler.GetYAxis();
            _arrowDataSet.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            _arrowDataSet.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            _arrowDataSet.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            _arrowDataSet.LineWidth = _arrowDataSet.stickWidth;

            _arrowVisual.DataParameter = _arrowDataSet;
        }

        /// <summary>
        /// Order matters: the line parameters and plot data are rebuilt before the mask and non-day
        /// handling. The y range is then fixed to -4..4 so that the ±3 lines and every value from
        /// YAxisValue fit inside it.
        /// </summary>
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            InitLineParam();

            HandlePlotData();

            HandleMaskData(_maskTipText, maskGeoemetryKey);

            HandleNotDayLineData();

            double y = 4d;
            BaseYAxisHandler.SetYSingleRange(-y, y);
            BaseYAxisHandler.SetYaSingleRange(-y, y);

            // On non-daily periods everything, including the fetched records, is dropped after
            // plotting, so returning to the day line requests the data afresh.
            if (_candleDataHandler.KlinePeriod != Periods.day)
            {
                ClearData();
            }
        }

        /// <summary>
        /// Empties every data set and the record cache, and unhooks the mouse handlers so the mask
        /// no longer reacts.
        /// </summary>
        public override void ClearData()
        {
            _polyLineVisual.listParameter.Clear();
            _downLineVisual.ListLineParameter.Clear();
            _upLineVisual.ListLineParameter.Clear();
            _arrowDataSet.datas.Clear();
            _dicMainCapitalData.Clear();
            if (MasterChart != null)
            {
                MasterChart.GetElementMask().AsCanvas().MouseMove -= OnMasterChartMouseMove;
                MasterChart.GetElementMask().AsCanvas().MouseLeftButtonDown -= OnMasterChartMouseDown;
            }
        }

        /// <summary>
        /// Builds the two dashed threshold lines spanning the full plot width, converting the
        /// values -3 and 3 into pixels through the y axis. The red pen goes at -3 and the green pen
        /// at 3.
        /// </summary>
        private void InitLineParam()
        {
            Rect plotArea = plotAreaData.GetPlotArea();
            double w = plotArea.Width;
            double h = plotArea.Height;
            var yAxis = BaseYAxisHandler.GetYAxis();

            // Dash pattern of 3 units on and 3 units off, starting at offset 0.
            DashStyle dashStyle = new DashStyle();
            dashStyle.Offset = 0;
            dashStyle.Dashes = new DoubleCollection();
            dashStyle.Dashes.Add(3);
            dashStyle.Dashes.Add(3);
            Pen redPen = Theme.Pens.MakePen(BrushKeys.Red5, 1, dashStyle);
            Pen greenPen = Theme.Pens.MakePen(BrushKeys.Green5, 1, dashStyle);

            double valueUp = -3;
            double valueDown = 3;

            _downLineParam = new LineParameter();
            _downLineParam.IsDash = true;
            _downLineParam.LinePen = redPen;
            double leftDown = plotArea.Left;
            // Pixel y = height × (1 − ratio) + top; for example, height 200, top 10 and ratio 0.75
            // give 60.
            double yVisavalUp = h * (1 - yAxis.ConvertValueToRatio(valueUp)) + plotArea.Top;
            _downLineParam.Point1 = new Point(leftDown, yVisavalUp);
            _downLineParam.Point2 = new Point(plotArea.Left + w, yVisavalUp);

            _upLineParam = new LineParameter();
            _upLineParam.IsDash = true;
            _upLineParam.LinePen = greenPen;
            double yRange = h * (1 - yAxis.ConvertValueToRatio(valueDown)) + plotArea.Top;
            _upLineParam.Point1 = new Point(leftDown, yRange);
            _upLineParam.Point2 = new Point(plotArea.Left + w, yRange);
        }

        /// <summary>
        /// Walks the candles in order and emits one point per candle date with a record. A candle
        /// without a record leaves no point, so the polyline joins the nearest dates that have
        /// data.
        /// </summary>
        private void HandlePlotData()
        {
            _mainCapitalSeriesData.Points.Clear();
            _arrowDataSet.datas.Clear();

            CandleLineDataSet candleSeriesData = _candleDataHandler.GetCandleSeriesData();
            // With no candles both data sets stay empty after the clears above.
            if (candleSeriesData == null || candleSeriesData.points == null || candleSeriesData.points.Count == 0)
            {
                return;
            }

            foreach (CandlePoint point in candleSeriesData.points)
            {
                _dicMainCapitalData.TryGetValue(point.date_time, out MainCapitalDataInDay mainCapitalDataInDay);

                if (mainCapitalDataInDay != null)
                {
                    // The same value serves as the polyline y and the arrow's Price, so each arrow
                    // sits on the line.
                    double yVisavalUp = mainCapitalDataInDay.YAxisValue;
                    _mainCapitalSeriesData.Points.Add(new PolyLinePoint(yVisavalUp, point.date_time));

                    ArrowParameter arrowParameter = GetArrowParameter(point.date_time, yVisavalUp, mainCapitalDataInDay);

                    if (arrowParameter != null)
                    {
                        _arrowDataSet.datas.Add(arrowParameter);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for intention "0" and for any unknown code. Codes "1" and "2" point up, and
        /// "-1" to "-4" point down, each with its own drawing resource.
        /// </summary>
        private ArrowParameter GetArrowParameter(DateTime dateTime, double price, MainCapitalDataInDay mainCapitalDataInDay)
        {
            if (mainCapitalDataInDay.mainIntention == "0")
            {
                return null;
            }

            ArrowParameter arrowParameter = new ArrowParameter
            {
                Time = dateTime,
                Price = price,
                ArrowSize = new Size(9, 12),
            };

            switch (mainCapitalDataInDay.mainIntention)
            {
                case "1":
                    arrowParameter.ArrowDirection = ArrowDirection.Up;
                    arrowParameter.ArrowResource = "DrawingGroup.MainCapitalJinChang";
                    break;
                case "2":
                    arrowParameter.ArrowDirection = ArrowDirection.Up;
                    arrowParameter.ArrowResource = "DrawingGroup.MainCapitalJiaCang";
                    break;
                case "-1":
                case "-2":
                case "-3":
                    arrowParameter.ArrowDirection = ArrowDirection.Down;
                    arrowParameter.ArrowResource = "DrawingGroup.MainCapitalChuChang";
                    break;
                case "-4":
                    arrowParameter.ArrowDirection = ArrowDirection.Down;
                    arrowParameter.ArrowResource = "DrawingGroup.MainCapitalQingCang";
                    break;
                default:
                    return null;
            }
            return arrowParameter;
        }

        /// <summary>
        /// Resolves a keyboard move to a series point. It first looks for the exact date offset by
        /// offest, but the end keys take the first or last point instead. If no point is found, it
        /// falls back to the last point for positive moves and the first otherwise.
        /// </summary>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            PolyLinePoint polyLinePoint = _mainCapitalSeriesData.Points.Find(p => p.DateTime == offestDate);
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                polyLinePoint = offest == CandleConfig.KeyRightEnd ? _mainCapitalSeriesData.Points.LastOrDefault() : _mainCapitalSeriesData.Points.FirstOrDefault();
            }

            if (polyLinePoint == null)
            {
                polyLinePoint = offest > 0 ? _mainCapitalSeriesData.Points.LastOrDefault() : _mainCapitalSeriesData.Points.FirstOrDefault();
                if (polyLinePoint == null)
                {
                    // With no points at all, the origin is returned together with the unchanged
                    // input date.
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
                }
            }

            Point topLeft = plotAreaData.GetPlotArea().TopLeft;
            var xAxis = BaseXAxisHandler.GetXAxis();
            int indexCandle = xAxis.value_to_index(polyLinePoint.DateTime);
            CandleLineDataSet candleSeriesData = _candleDataHandler.GetCandleSeriesData();
            // Centre of the candle: index × (width + interval) + left + margin + (width − 1)/2;
            // index 5, width 7, interval 2, left 10 and margin 3 give 45 + 10 + 3 + 3 = 61.
            double x = indexCandle * (candleSeriesData.stickWidth + candleSeriesData.stickInterval) + topLeft.X + candleSeriesData.leftDefaultMargin + (candleSeriesData.stickWidth - 1) / 2d;
            double y = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(polyLinePoint.Value)) + topLeft.Y;

            // Without the right, a point under the mask is snapped to the plot's vertical middle,
            // so the crosshair does not reveal the hidden value.
            if (HasRight == false)
            {
                if (_rcMask.Contains(new Point(x, (plotAreaData.GetPlotArea().BottomLeft.Y + topLeft.Y) / 2d)))
                {
                    y = (plotAreaData.GetPlotArea().BottomLeft.Y + topLeft.Y) / 2d;
                }
            }

            return new Tuple<Point, DateTime>(new Point(x, y), polyLinePoint.DateTime);
        }

        /// <summary>
        /// Builds the title segments for the given date. A supported new stock always shows
        /// placeholders, before any right check. With the right, data is shown only on the day line
        /// when a record exists. Unsupported securities show the not-supported text whether or not
        /// the right is held.
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime date)
        {
            _titleArgsList.Clear();
            _dicMainCapitalData.TryGetValue(date, out MainCapitalDataInDay mainCapitalDataInDay);

            if (IsNewStock && IsSupported == true)
            {
                SetTitleNoData();
                return _titleArgsList;
            }

            if (HasRight)
            {
                if (IsSupported == true)
                {
                    if (IsDayLine && mainCapitalDataInDay != null)
                    {
                        SetTitleWithData(mainCapitalDataInDay);
                    }
                    else
                    {
                        SetTitleNoData();
                    }
                }
                else
                {
                    SetTitleNotSupported();
                }
            }
            else
            {
                if (IsSupported == true)
                {
                    SetTitleNoData();
                }
                else
                {
                    SetTitleNotSupported();
                }
            }

            return _titleArgsList;
        }

        private void SetTitleNotSupported()
        {
            MainTitleArgs item = new MainTitleArgs("主力密码暂不支持该标的", BrushKeys.Cyan6, null, ChartHelpers.DefaultZeroThickness);
            _titleArgsList.Add(item);
        }

        /// <summary>
        /// Two placeholder segments: intention, then strength with the parameter spacing.
        /// </summary>
        private void SetTitleNoData()
        {
            MainTitleArgs intentionArgs = new MainTitleArgs("AI主力意图：--", BrushKeys.Red6, null, ChartHelpers.DefaultZeroThickness);
            _titleArgsList.Add(intentionArgs);
            MainTitleArgs strengthArgs = new MainTitleArgs("主力多空力量：--", BrushKeys.Yellow6, null, ChartHelpers.DefaultParamThickness);
            _titleArgsList.Add(strengthArgs);
        }

        /// <summary>
        /// Intention text and colour come from GetMainIntention; the strength text comes from
        /// GetDuoKongLiLiang and is always shown in Yellow6.
        /// </summary>
        private void SetTitleWithData(MainCapitalDataInDay mainCapitalDataInDay)
        {
            GetMainIntention(mainCapitalDataInDay, out string intention, out string colorKey);
            MainTitleArgs intentionArgs = new MainTitleArgs("AI主力意图：" + intention, colorKey, null, ChartHelpers.DefaultZeroThickness);
            _titleArgsList.Add(intentionArgs);

            GetDuoKongLiLiang(mainCapitalDataInDay, out string duoKong);
            MainTitleArgs strengthArgs = new MainTitleArgs("主力多空力量：" + duoKong, BrushKeys.Yellow6, null, ChartHelpers.DefaultParamThickness);
            _titleArgsList.Add(strengthArgs);
        }

        /// <summary>
        /// Maps the intention code to a label and colour key. "-2" and "-3" share a label, and
        /// unknown codes yield empty strings for both.
        /// </summary>
        private void GetMainIntention(MainCapitalDataInDay mainCapitalDataInDay, out string intention, out string colorKey)
        {
            switch (mainCapitalDataInDay.mainIntention)
            {
                case "0":
                    intention = "不明确";
                    colorKey = BrushKeys.C2;
                    break;
                case "1":
                    intention = "进场";
                    colorKey = BrushKeys.Red6;
                    break;
                case "2":
                    intention = "加仓";
                    colorKey = BrushKeys.Orange7;
                    break;
                case "-1":
                    intention = "出场";
                    colorKey = BrushKeys.Green4;
                    break;
                case "-2":
                case "-3":
                    intention = "减仓";
                    colorKey = BrushKeys.Green4;
                    break;
                case "-4":
                    intention = "清仓";
                    colorKey = BrushKeys.Green6;
                    break;
                default:
                    intention = string.Empty;
                    colorKey = string.Empty;
                    break;
            }
        }

        private void GetDuoKongLiLiang(MainCapitalDataInDay mainCapitalDataInDay, out string duoKong)
        {
            // Scaling by ten turns the half-step values into integer cases, e.g. -1.5 gives -15
            // and 0.5 gives 5. The ±3 intention values become ±30, and anything else yields an
            // empty string.
            int yAxisValue = (int)(mainCapitalDataInDay.YAxisValue * 10);
            switch (yAxisValue)
            {
                case -30:
                    duoKong = "大幅看多";
                    break;

                case -20:
                case -15:
                case -10:
                    duoKong = "偏多";
                    break;

                case -5:
                case 0:
                case 5:
                    duoKong = "势均力敌";
                    break;

                case 10:
                case 15:
                case 20:
                    duoKong = "偏空";
                    break;

                case 30:
                    duoKong = "大幅看空";
                    break;

                default:
                    duoKong = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Reads the cached candle range, refreshes the new-stock flag and requests records on the
        /// day line only. An empty cache requests from the first to the last cached candle and
        /// clears old records. Otherwise the request ends at the dictionary's first key and keeps
        /// the existing records.
        /// </summary>
        public override async Task RequestOtherData()
        {
            var allCandleCacheData = _candleDataHandler.GetAllCandleCacheData();
            if (allCandleCacheData == null || allCandleCacheData.Count == 0)
            {
                return;
            }

            IsNewStock = await NewStockManager.IsNewStock(_candleDataHandler.curSecurity);

            if (IsDayLine)
            {
                bool clearCache = true;
                var startDate = allCandleCacheData.First().Key;
                DateTime endDate;
                if (_dicMainCapitalData.Count == 0)
                {
                    endDate = allCandleCacheData.Last().Key;
                }
                else
                {
                    endDate = _dicMainCapitalData.First().Key;
                    clearCache = false;
                }

                await RequestMainCapitalData(startDate, endDate, clearCache);
            }
        }

        /// <summary>
        /// Unsupported, bad or new-stock securities drop all records and reset _prevUrl, so a later
        /// valid request is always sent.
        /// </summary>
        private async Task RequestMainCapitalData(DateTime startDate, DateTime endDate, bool clearCache)
        {
            if (Security.IsNullOrBad(_candleDataHandler.curSecurity) || IsSupported != true || IsNewStock)
            {
                _dicMainCapitalData.Clear();
                _prevUrl = null;
                return;
            }

            var url = $"http://l2.quotes-data.example/eachtradedata/intention/period?stock={_candleDataHandler.curSecurity.Code}&id=3&startdate={startDate.ToString("yyyyMMdd")}&enddate={endDate.ToString("yyyyMMdd")}";
            // An identical URL to the previous request is skipped, so repeated calls over the same
            // range do not refetch.
            if (_prevUrl == url)
            {
                return;
            }
            _prevUrl = url;

            // When clearing, _prevUrl is reset as well, so the next identical full request is not
            // skipped.
            if (clearCache)
            {
                _dicMainCapitalData.Clear();
                _prevUrl = null;
            }

            // An empty response is only logged, and the existing records stay as they were.
            string text = await Globals.HttpGetStringAsync(url);
            if (!string.IsNullOrEmpty(text))
            {
                ParseReplyData(text);
            }
            else
            {
                Logger.Info("[MainCapital] RequestMainCapitalData Error.No Data Returned");
            }
        }

        /// <summary>
        /// Deserializes the envelope and stores each record under its yyyy-MM-dd date, parsed with
        /// the invariant culture. Unparseable dates are skipped and repeated dates overwrite
        /// earlier ones. A non-zero code aborts with a log entry, and any exception, such as a null
        /// data array, is caught and logged with the raw text.
        /// </summary>
        void ParseReplyData(string strReplyData)
        {
            try
            {
                MainCapitalReplyData replyData = System.Text.Json.JsonSerializer.Deserialize<MainCapitalReplyData>(strReplyData);
                if (replyData.code != 0)
                {
                    Logger.Error($"[MainCapital] Response Data Error, code={replyData.code} message={replyData.message}");
                    return;
                }

                foreach (var item in replyData.data)
                {
                    if (DateTime.TryParseExact(item.date, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime date))
                    {
                        _dicMainCapitalData[date] = item;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error($"[MainCapital] ParseReplyData Error, {e} strReplyData={strReplyData}");
            }
        }

        /// <summary>
        /// Shows a hand cursor over the mask rectangle and an arrow elsewhere, in the sender's
        /// coordinates.
        /// </summary>
        private void OnMasterChartMouseMove(object sender, MouseEventArgs e)
        {
            if (sender is FrameworkElement frameworkElement)
            {
                Point sourcePoint = e.GetPosition(frameworkElement);
                if (_rcMask.Contains(sourcePoint))
                {
                    SetCursor(frameworkElement, Cursors.Hand);
                }
                else
                {
                    SetCursor(frameworkElement, Cursors.Arrow);
                }
            }
        }

        void SetCursor(FrameworkElement element, Cursor cursor)
        {
            if (_prevCurosr != cursor)
            {
                element.Cursor = cursor;
                _prevCurosr = cursor;
            }
        }

        /// <summary>
        /// A left click inside the mask opens the purchase window and reports the action with its
        /// fixed path labels.
        /// </summary>
        private void OnMasterChartMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement frameworkElement)
            {
                Point sourcePoint = e.GetPosition(frameworkElement);
                if (_rcMask.Contains(sourcePoint))
                {
                    MainCapital.ShowPurchaseWindow(false);
                    WeldalioBratenor.Current.SendActionNew(24998, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "K线", "指标", "主力密码", "购买遮罩" });
                }
            }
        }


        /// <summary>
        /// Both subscriptions run on the UI thread; a buy event and a close event each trigger a
        /// mask refresh.
        /// </summary>
        private void RegisterEvents()
        {
            _mainCapitalBuyEvent = AggregatorInstance.EventAggregator.GetEvent<MainCapitalBuyEvent>();
            _mainCapitalBuyEvent.Subscribe(() =>
            {
                UpdateRight(true);
            }, ThreadOption.UIThread, false);

            _mainCapitalCloseEvent = AggregatorInstance.EventAggregator.GetEvent<CloseMainCapitalEvent>();
            _mainCapitalCloseEvent.Subscribe(() =>
            {
                UpdateRight(false);
            }, ThreadOption.UIThread, false);
        }

        /// <summary>
        /// Rebuilds the mask from the current passport right, replots its three visuals and
        /// invalidates the mask canvas so the change appears at once.
        /// </summary>
        private void UpdateRight(bool hasRight)
        {
            Logger.Info($"[MainCapital] UpdateRight，hasRight={hasRight}, PassportRight={HasRight}");
            HandleMaskData(_maskTipText, maskGeoemetryKey);
            RefreshMask();
            MasterChart?.GetElementMask().AsCanvas().InvalidateVisual();
        }

        private void RefreshMask()
        {
            _maskRect.DoPlot();
            _maskLogo.DoPlot();
            _maskText.DoPlot();
        }

        /// <summary>
        /// Cache of new stocks shared by every handler instance. It is refreshed at most once per
        /// 120 seconds, and the first call always refreshes because _prevTime starts at DateTime's
        /// default.
        /// </summary>
        private static class NewStockManager
        {
            static List<Security> _securities = new List<Security>();
            static DateTime _prevTime = new DateTime();

            public static async Task<bool> IsNewStock(Security security)
            {
                if (security == null)
                {
                    return false;
                }

                if ((DateTime.Now - _prevTime).TotalSeconds >= 120)
                {
                    _prevTime = DateTime.Now;
                    await QueryNewStock();
                }

                // Match on code text and parent market id, so the same code in different markets
                // is not confused.
                return _securities.Exists(sec => sec.Code.ToString() == security.Code.ToString() && sec.Market.ParentOldId == security.Market.ParentOldId);
            }

            static async Task QueryNewStock()
            {
                // Replaces the whole list on each refresh rather than merging.
                _securities = new List<Security>(await Singleton<WenCaiHttpQuery>.GetInstance().GetNewStocks(40));
            }
        }
    }
}
