using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Weldalio.Core;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DataVisualization.Interface;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.DrawLineLib.Graphics;
using Weldalio.DrawLineLib.Models;

namespace Weldalio.DrawLineLib.Interfaces
{
    /// <summary>
    /// 画线库与所在图表之间的接口：画布、坐标换算、K线/分时数据、画线集合与操作记录
    /// </summary>
    public interface IDrawLineChartFunction
    {
        #region 状态与画线集合
        DrawLineState CurrentState { get; set; }
        ToolType CurrentToolType { get; set; }
        Canvas CurrentCanvas { get; }
        Grid ChartGrid { get; }
        List<GraphicsBase> GraphicsList { get; }
        Security CurrentSecurity { get; set; }
        string IndicatorKey { get; set; }
        bool IsDeputyChart { get; }
        double MaxPrice { get; }
        double MinPrice { get; }
        int Decimals { get; }
        bool MetaDataChanged { get; set; }
        bool IsContainerExist { get; }
        bool IsEnableFuquan { get; }
        bool KLineAxisOverTurn { get; }
        DateTime OpenTime { get; }
        DateTime CloseTime { get; }
        List<DateTime> AllDateTimes { get; }
        ConcurrentStack<OperationUnit> OperationRecord { get; }
        Dictionary<long, ConcurrentStack<string>> DrawLineHistoryXml { get; }
        #endregion

        #region 坐标换算
        Rect GetPlotArea();
        IPlotArea PlotAreaData();
        double GetYValueByMouseY(double mouseY);
        double GetMouseYbyYValue(double price);
        double GetMouseXByIndex(int index);
        double GetMouseXByDatetime(DateTime dateTime, bool drawUnvisble = false);
        DateTime GetDatetimeByMouseX(double pt_x);
        DateTime GetDatetimeByIndex(int index);
        DateTime GetDateTimeByIndex(int index);
        int GetIndexByDatetime(DateTime dateTime);
        int GetIndexByMouseX(double mouseX);
        double FixPointX(double x);
        Point GetCixiPoint(Point pt);
        (double, double) GetYAxisRange();
        double GetStickWidth();
        double GetStickInterval();
        int GetXAxisCount();
        int GetXAxisScalesCount();
        #endregion

        #region 行情数据
        bool IsCandle();
        string GetDigit();
        double GetPriceStep();
        Period GetPeriod();
        string GetPeriodID(bool needCompat = false);
        RightArgs GetRightArgs();
        int GetGlobalMultipleTrendCount();
        double getYOpenPriceFromPoint(DateTime date);
        List<DateTime> GetAllCandleDateTimes(out double screenFirstMouseX, out DateTime screenFirstKLineDate, out int screenFirstIndex);
        int GetCandleContainedIndex(List<DateTime> dateTimes, DateTime value);
        int GetTrendIndexOfContainedDatetime(KeyPointData point, DateTime dateTime, List<KeyPointData> points);
        (DateTime?, DateTime?) GetCurrentScreenTimeRanage();
        ICandleCacheData GetAllCandleCacheData();
        ITrendCacheData GetCachedTrendRepliedData();
        IReadOnlyList<Tuple<DateTime, Dictionary<QuoteField, object>>> GetAllTrendCacheData();
        #endregion

        #region 绘制与操作
        void RefreshDrawing();
        void DrawCiXiLine(Point point, bool isMouseDown);
        void SetCursor(Cursor cursor);
        DashStyle GetDashStyle(int dashLineType);
        void NotifyCrossLine();
        void NotifyScreenShot();
        RenderTargetBitmap ScreenShot { get; set; }
        bool DeleteGraphics(bool recordOperte = true);
        void CopyDrawline();
        void HideDrawline();
        void LockDrawline();
        void ShowDrawlineProperty();
        void SetDrawlineProperty(GraphicsBase graphicsBase);
        void UndoDrawlineOperation();
        void RemoveUnfinishedLine();
        void SetCrossPeriodLineVisible();
        void ResetIntelligenceLine(GraphicsBase graphics, ToolType toolType);
        void AddDrawlineOperation(HashSet<long> IDs, OperationType operation);
        void AddDrawLineXmlToStack(long id, string xml);
        bool UpdateDrawLineHistoryXml(long id, string xml);
        Task<bool> ContentSecurityTipAsync(string content, TextBox textBox, (int, int) tipOffset);
        Task<DrawLineResult> AddDrawLineAsync(ToolType type, List<LinePointItem> points, int lineThickness, int dashLineType);
        bool DeleteDrawLineAsync(string name);
        #endregion
    }
}
