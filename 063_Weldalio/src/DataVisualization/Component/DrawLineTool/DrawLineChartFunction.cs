using Flight.Base;
using Weldalio.Core;
using Weldalio.Interface;
using GalvoLin.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Util;
using Weldalio.CompositeControl;
using Weldalio.DrawLineLib;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.DrawLineLib.Graphics;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.DrawLineLib.Models;
using Weldalio.DrawLineLib.UIControl;
using Weldalio.DrawLineLib.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using Jalsavan.Sdk;
using static Jalsavan.Sdk.AppService;
using ToolType = Weldalio.DrawLineLib.ConfigModels.ToolType;
using DrawLineState = Weldalio.DrawLineLib.DrawLineState;
using ChartFunctionManager = Weldalio.DrawLineLib.ChartFunctionManager;
using ChartFunctionName = Weldalio.DrawLineLib.ChartFunctionManager.ChartFunctionName;

#nullable disable
namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
  /// <summary>
  /// Drawing component attached to one chart. Every instance registers itself with DrawlineManager
  /// when it is created and unregisters in RemoveComponent. Whichever instance last took a valid
  /// mouse-down becomes DrawlineManager.CurrentFunc, and hot keys and ESC act on that instance, not
  /// on the one that received the event.
  /// </summary>
  public class DrawLineChartFunction : IChartFunction, IDrawLineChartFunction
  {
    private string _lastSecurityInfo = string.Empty;
    /// <summary>
    /// Single-shot delay used by StartDataFeed when the line metadata for the security is not
    /// cached yet. Timer_Elapsed stops the timer first, so each Start yields at most one load, and
    /// a Stop/Start pair within 300 ms pushes the load back.
    /// </summary>
    private System.Timers.Timer _timer = new System.Timers.Timer(300.0);
    private GraphicsOwnerVisual _drawlineOwnerVisual;
    private GraphicsCixi _ciXiVisual;
#if DRAWLINE_PLAN_SHARE // the shared plans: the plan manager (DrawlinePlanShareManager, ChangeLocalPlanTipBox) needs the share server's addresses and plan models
    private ChangeLocalPlanTipBox _tipBox;
#endif
    private int _tradeMinutes;
    private IGetContainer _containers;
    private Canvas _currentCanvas;
    /// <summary>
    /// -1 means the local plan is applied. Any other value is the ID of an applied shared plan, and
    /// while one is applied, editing events only show ChangeLocalPlanTip.
    /// </summary>
    private long _appliedPlanShareID = -1;
    private DrawLineState _currentState;
    /// <summary>The host's trade data (price steps and trade times of a security).</summary>
    private static readonly ITradeDataProvider TradeData = new Weldalio.DataVisualization.Component.DrawLineTool.DrawLineTradeDataProvider();
    private double _priceStep = 1.0;

    public long AppliedPlanShareID
    {
      get => this._appliedPlanShareID;
      set => this._appliedPlanShareID = value;
    }

    public bool IsAppliedLocalPlan => this.AppliedPlanShareID == -1L;

    public bool MetaDataChanged { get; set; }

    public string IndicatorKey { get; set; } = string.Empty;

    public string IndicatorId { get; set; } = string.Empty;

    public List<GraphicsBase> GraphicsList { get; } = new List<GraphicsBase>();

    public bool IsDeputyChart { get; set; }

    public bool IsNeedReverseNotify { get; set; } = true;

    public bool OnlyDisplay { get; set; }

    public List<EventType> NeededEvents { get; set; } = new List<EventType>()
    {
      EventType.StartDataFeed,
      EventType.SecurityChanged,
      EventType.IndicatorParamChanged,
      EventType.MouseWheel,
      EventType.CrossPeriodLineSettingChanged,
      EventType.MainPack,
      EventType.ThemeChanged
    };

    public TradeTimeSpanCollection TradeTimeSpans { get; set; }

    public DateTime OpenTime { get; set; } = DateTime.MinValue;

    public DateTime CloseTime { get; set; } = DateTime.MinValue;

    /// <summary>
    /// Total trading minutes of all sessions, computed once and cached. SecurityChanged resets the
    /// cache to 0, so the next read recomputes it from the new TradeTimeSpans. Example: sessions
    /// 09:30-11:30 and 13:00-15:00 give 120 + 120 = 240. Fractional minutes are truncated by the
    /// int cast.
    /// </summary>
    public double TradeMinutes
    {
      get
      {
        // While TradeTimeSpans is null this returns 0 and does not cache, so a later read after
        // the spans arrive still computes the total.
        if (this._tradeMinutes <= 0 && this.TradeTimeSpans != null)
        {
          double totalMinutes = 0.0;
          foreach (TradeTimeSpan tradeTimeSpan in this.TradeTimeSpans)
            totalMinutes += (tradeTimeSpan.stop - tradeTimeSpan.start).TotalMinutes;
          this._tradeMinutes = (int) totalMinutes;
        }
        return (double) this._tradeMinutes;
      }
    }

    public IOuterDataProvider DataProvider { get; set; }

    public IGetContainer Containers
    {
      get => this._containers;
      set
      {
        this._containers = value;
        if (this._containers == null)
          return;
        // Each visual is removed before it is added, so assigning Containers again re-registers it
        // on the new chart instead of registering it a second time. The container is the chart
        // itself (104's IGetContainer), which the chart group hands in.
        this._containers.AdjustVisuals(this._drawlineOwnerVisual, VisualType.DrawLineVisual, CurdType.Remove);
        this._containers.AdjustVisuals(this._drawlineOwnerVisual, VisualType.DrawLineVisual, CurdType.Add);
        this._containers.AdjustVisuals(this._ciXiVisual, VisualType.DrawLineVisual, CurdType.Remove);
        this._containers.AdjustVisuals(this._ciXiVisual, VisualType.DrawLineVisual, CurdType.Add);
        // The mask canvas is cached here. CurrentCanvas falls back to asking the chart only while
        // this cache is null.
        this._currentCanvas = this.Containers.GetElementMask().AsCanvas();
      }
    }

    public Canvas CurrentCanvas
    {
      get
      {
        return this._currentCanvas != null ? this._currentCanvas : this.Containers.GetElementMask().AsCanvas();
      }
    }

    public List<QuoteField> GetQuotes(bool isOnlySubQuotes) => new List<QuoteField>();

    public event ChartNotifyHostEventHandler NotifyHostEvent;

    public ToolType CurrentToolType
    {
      get => DrawlineManager.GetInstance().ToolType;
      set
      {
        if (value == ToolType.Pointer)
        {
          this.SetCursor(Cursors.Arrow);
        }
        else
        {
          Weldalio.DrawLineLib.Tool toolByType = HelperFunctions.GetToolByType(value);
          this.SetCursor(toolByType.ToolCursor);
        }
      }
    }

    public DrawLineState CurrentState
    {
      get => this._currentState;
      set => this._currentState = value;
    }

    public ComponentType componentType => ComponentType.DrawLine;

    public Security CurrentSecurity { get; set; }

    public ConcurrentStack<OperationUnit> OperationRecord { get; } = new ConcurrentStack<OperationUnit>();
    public Dictionary<long, ConcurrentStack<string>> DrawLineHistoryXml { get; } = new Dictionary<long, ConcurrentStack<string>>();

    /// <summary>
    /// onlyDisplay charts subscribe only to the base events and never get mouse or key input.
    /// Deputy (indicator) charts listen to the Indicator* variants of the mouse and data events,
    /// and the main chart listens to the Chart* variants.
    /// </summary>
    public DrawLineChartFunction(bool onlyDisplay, bool isDeputyChart) : this()
    {
      this.OnlyDisplay = onlyDisplay;
      this.IsDeputyChart = isDeputyChart;
      if (!onlyDisplay)
      {
        if (isDeputyChart)
          ChartFunctionHelper.WidthDeputChartEvents(this);
        else
          ChartFunctionHelper.WidthMainChartEvents(this);
      }
      DrawlineManager.GetInstance().DrawLineChartFunctions.Add(this);
    }

    /// <summary>
    /// The form the chart groups and the component factory use: they give it its pane's events
    /// (ChartFunctionHelper) and add it to DrawlineManager themselves.
    /// </summary>
    public DrawLineChartFunction()
    {
      this._drawlineOwnerVisual = new GraphicsOwnerVisual(this);
      this._ciXiVisual = new GraphicsCixi(this);
      // Subscribed once here. RemoveComponent disposes the timer, so an instance is not reusable
      // after removal.
      this._timer.Elapsed += new ElapsedEventHandler(this.Timer_Elapsed);
    }

    public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
    {
      switch (type)
      {
        case EventType.MasterChartDataUpdateComplete:
        case EventType.IndicatorDataUpdated:
          this.RemoveUnfinishedLine();
          this.ReDraw();
          break;
        case EventType.StartDataFeed:
          this.StartDataFeed();
          break;
        case EventType.SecurityChanged:
          this.SecurityChanged(e);
          break;
        case EventType.ChartVisibleChanged:
        case EventType.DeputyChartIsVisibleChanged:
          this.VisibleChanged(e);
          break;
        case EventType.MouseWheel:
          AnchorPointValueWindow.GetInstance().HidePointValueWindow();
          break;
        case EventType.MasterChartMouseDown:
        case EventType.DeputyChartMouseDown:
          // Mouse input is handled only while the chart is in crosshair mode or drawing mode, so
          // other chart functions keep their own clicks.
          if (ChartFunctionManager.GetInstance().CurrentChartFuntion != ChartFunctionName.None && ChartFunctionManager.GetInstance().CurrentChartFuntion != ChartFunctionName.Drawline)
            break;
          this.ChartMouseDown(e);
          break;
        case EventType.MasterChartMouseUp:
        case EventType.DeputyChartMouseUp:
          if (ChartFunctionManager.GetInstance().CurrentChartFuntion != ChartFunctionName.None && ChartFunctionManager.GetInstance().CurrentChartFuntion != ChartFunctionName.Drawline)
            break;
          this.ChartMouseUp(e);
          break;
        case EventType.ChartMouseMove:
          if (ChartFunctionManager.GetInstance().CurrentChartFuntion != ChartFunctionName.None && ChartFunctionManager.GetInstance().CurrentChartFuntion != ChartFunctionName.Drawline)
            break;
          this.ChartMouseMove(e);
          break;
        case EventType.MasterChartMouseDoubleClick:
        case EventType.DeputyChartMouseDoubleClick:
          if (ChartFunctionManager.GetInstance().CurrentChartFuntion != ChartFunctionName.None && ChartFunctionManager.GetInstance().CurrentChartFuntion != ChartFunctionName.Drawline)
            break;
          this.ChartDoubleClick(e);
          break;
        case EventType.KeyDown:
          // ESC is ignored while a shared plan is applied. Delete, by contrast, shows the
          // switch-plan tip.
          if (!this.IsAppliedLocalPlan)
            break;
          this.ESCKeyDown(e);
          break;
        case EventType.IndicatorParamChanged:
          this.ReDraw();
          break;
        case EventType.ThemeChanged:
          this.RefreshDrawingWhenChangeColor();
          break;
        case EventType.DeleteKey:
          if (this.IsAppliedLocalPlan)
          {
            this.DeleteKeyDown(e);
            break;
          }
          this.ShowChangeLocalPlanTip();
          break;
        case EventType.MainPack:
          this.SetIndicateInfo(e);
          break;
        case EventType.CrossPeriodLineSettingChanged:
          // Skipped while hidden. VisibleChanged and the next data update will redraw once the
          // chart is visible again.
          if (this.GraphicsList.Count == 0 || !this.CurrentCanvas.IsVisible)
            break;
          this.SetCrossPeriodLineVisible();
          break;
        case EventType.DrawlineUndo:
        case EventType.DrawlineCopy:
        case EventType.DrawlineHide:
        case EventType.DrawlineDelete:
        case EventType.DrawlineLock:
        case EventType.DrawlineShowProperty:
          this.HandleHotKeyDown(type, e);
          break;
        case EventType.DrawlineContinue:
          // "Continue drawing" is not toggled in the middle of creating or dragging a line, so the
          // current gesture keeps its mode.
          if (IsDrawing(this.CurrentState))
            break;
          this.HandleHotKeyDown(type, e);
          break;
      }
    }

    public void RegistComponent()
    {
    }

    /// <summary>
    /// Teardown order: stop the timer, hide the shared popups, detach the visuals, clear the lines,
    /// then unregister. CurrentFunc is cleared only if it points at this instance, so a
    /// still-active sibling chart keeps the focus.
    /// </summary>
    public void RemoveComponent()
    {
      this._timer.Stop();
      this._timer.Dispose();
      DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
      AnchorPointValueWindow.GetInstance().HidePointValueWindow();
      if (this._containers != null)
      {
        this._containers.AdjustVisuals(this._drawlineOwnerVisual, VisualType.DrawLineVisual, CurdType.Remove);
        this._containers.AdjustVisuals(this._ciXiVisual, VisualType.DrawLineVisual, CurdType.Remove);
      }
      this.GraphicsList.Clear();
      DrawlineManager.GetInstance().DrawLineChartFunctions.Remove(this);
      if (DrawlineManager.GetInstance().CurrentFunc != this)
        return;
      DrawlineManager.GetInstance().CurrentFunc = null;
    }

    private void SecurityChanged(EventArgs e)
    {
      if (e == null || !(e is SecurityChangedArgs securityChangedArgs))
        return;
      // Trade-time data belongs to the old security, so the cached minutes and the open and close
      // times are reset before new spans load. The lines are cleared only when visible. A hidden
      // chart keeps its list until StartDataFeed reloads it.
      this._tradeMinutes = 0;
      this.OpenTime = DateTime.MinValue;
      this.CloseTime = DateTime.MinValue;
      this.CurrentSecurity = securityChangedArgs.NewSecurity;
      if (!this.CurrentCanvas.IsVisible)
        return;
      this.GraphicsList.Clear();
      this.RemoveUnfinishedLine();
    }

    /// <summary>
    /// Receiving indicator info always turns this instance into a deputy chart. Any unfinished line
    /// on the active chart is dropped before the feed restarts.
    /// </summary>
    private void SetIndicateInfo(EventArgs e)
    {
      // The chart group sends the pane's indicator as its pack info; the main chart's own pack is
      // no indicator to draw on.
      IndicatorInfo indicatorInfo = (e as IndicatorInfoCollectionArgs)?.IndicatorInfos?.FirstOrDefault(info => !info.IsMainPack);
      if (indicatorInfo == null)
        return;
      this.CurrentSecurity = ((IndicatorInfoCollectionArgs) e).Security;
      this.IndicatorKey = indicatorInfo.PackName.ToLower();
      this.IndicatorId = indicatorInfo.PackKey;
      this.IsDeputyChart = true;
      this.GraphicsList.Clear();
      if (Security.IsNullOrBad(this.CurrentSecurity))
        return;
      DrawlineManager.GetInstance().CurrentFunc?.RemoveUnfinishedLine();
      this.StartDataFeed();
    }

    /// <summary>
    /// async void: exceptions from the awaited trade-info call are not observed by any caller. The
    /// plan ID is read before the trade info is awaited, and the load starts after, so the
    /// projection data is ready before the lines are mapped.
    /// </summary>
    private async void Timer_Elapsed(object sender, ElapsedEventArgs e)
    {
      this._timer.Stop();
      if (this.CurrentSecurity == null || this.Containers == null)
        return;
      this.GetAppliedPlanShareID();
      await this.GetSecurityTradeInfoAsync();
      this.StartLoadDrawlineDataAsync();
    }

    private async void StartDataFeed()
    {
      if (this.CurrentSecurity == null)
        return;
      if (this.Containers != null)
      {
        // Key made of security, period and indicator. The data is reloaded only when the key
        // changes, except for non-candle charts, which reload on every DataLoaded.
        string securityInfo = $"{this.CurrentSecurity.ToString()}_{this.GetPeriodID(false)}_{this.IndicatorKey}";
        if (securityInfo != this._lastSecurityInfo || !this.IsCandle())
        {
          string key = $"{this.CurrentSecurity.Market}_{(object) this.CurrentSecurity.Code}";
          this._lastSecurityInfo = securityInfo;
          this.GraphicsList.Clear();
          this.CurrentState = DrawLineState.None;
          DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
          this.HideDrawlineLineTipPopup();
          DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
          AnchorPointValueWindow.GetInstance().HidePointValueWindow();
          DrawlineManager.GetInstance().UnCheckZiZhuButton();
          // If the metadata for market_code is already cached, the lines load at once. Otherwise
          // the chart is redrawn empty and the load is retried after the timer delay.
          if (DrawlineCloudStorageManager.GetInstance().AllLinesMateDataDic.ContainsKey(key))
          {
            this.GetAppliedPlanShareID();
            await this.GetSecurityTradeInfoAsync();
            this.StartLoadDrawlineDataAsync();
          }
          else
          {
            this.RefreshDrawing();
            this._timer.Stop();
            this._timer.Start();
          }
        }
      }
    }

    private void GetAppliedPlanShareID()
    {
      string market = this.CurrentSecurity.Market.ToString();
      string code = this.CurrentSecurity.Code.ToString();
      // The compat period ID (+1 for the 20480, 24576 and 28672 periods) is the one used as the
      // key for plans and storage.
      string periodId = this.GetPeriodID(true);
#if DRAWLINE_PLAN_SHARE // the shared plans: the plan manager (DrawlinePlanShareManager, ChangeLocalPlanTipBox) needs the share server's addresses and plan models
      long appliedPlanShareId = DrawlinePlanShareManager.GetInstance().GetAppliedPlanShareID(market, code, periodId);
      this.AppliedPlanShareID = appliedPlanShareId;
#else
      this.AppliedPlanShareID = -1L;
#endif
    }

    private void ChartMouseDown(EventArgs e)
    {
      // While another chart is in the middle of creating or modifying a line, this chart ignores
      // the mouse, so the gesture cannot jump between charts.
      if (DrawlineManager.GetInstance().CurrentFunc != null && DrawlineManager.GetInstance().CurrentFunc != this && (IsDrawing(DrawlineManager.GetInstance().CurrentFunc.CurrentState)))
        return;
      // Only single clicks inside this chart's area are handled. A right click is handled only
      // when no tool is active, because a right click during drawing is taken by ChartMouseUp to
      // cancel.
      if (e != null && e is MouseButtonEventArgs eventArgs && (eventArgs.ClickCount <= 1 && this.InsideCurrentChart(eventArgs)) && (eventArgs.ChangedButton != MouseButton.Right || this.CurrentToolType == ToolType.Pointer))
      {
        DrawlineManager.GetInstance().CurrentFunc = this;
        DrawlineManager.GetInstance().IsSelectedMoving = false;
        // Starting a line on a shared plan is refused. The tool is reset and the user is asked to
        // switch to the local plan. The click still goes on to the None tool below.
        if (!this.IsAppliedLocalPlan && this.CurrentSecurity != null && this.CurrentState == DrawLineState.ButtonClickNotStart)
        {
          DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
          DrawlineManager.GetInstance().UnCheckZiZhuButton();
          this.CurrentState = DrawLineState.None;
          this.ShowChangeLocalPlanTip();
        }
        Weldalio.DrawLineLib.Tool toolByType = HelperFunctions.GetToolByType(this.CurrentToolType);
        toolByType.CurChartFunction = this;
        toolByType.OnMouseDown(eventArgs);
        if (this.CurrentState != DrawLineState.None)
          this.NotifyCrossLine();
        string message = string.Empty;
        // These tools are main-chart only (the library's list of them). The warning is shown after
        // the click was handed to the tool, and only on deputy charts.
        if (DrawlineConfigSetting.DeputNoSupportTypes.Contains(this.CurrentToolType))
          message = HelperFunctions.CreateGraphicsById((int) this.CurrentToolType)?.Name;
        if (string.IsNullOrEmpty(message) || !this.IsDeputyChart)
          return;
        MessageTipWindowShow.GlobalTipShow(message + "不支持副图画线", "GeometryGroup.Warning");
      }
    }

    private void ChartMouseMove(EventArgs e)
    {
      if (DrawlineManager.GetInstance().CurrentFunc != null && DrawlineManager.GetInstance().CurrentFunc != this && (IsDrawing(DrawlineManager.GetInstance().CurrentFunc.CurrentState)))
        return;
      if (e != null && e is ChartEventArgs chartEventArgs && chartEventArgs.RealEventArgs != null && chartEventArgs.RealEventArgs is MouseEventArgs realEventArgs)
      {
        if (!this.InsideCurrentChart(realEventArgs))
          return;
        Weldalio.DrawLineLib.Tool toolByType = HelperFunctions.GetToolByType(this.CurrentToolType);
        toolByType.CurChartFunction = this;
        toolByType.OnMouseMove(realEventArgs);
      }
      // The magnet guide line stays visible only while creating a line with the magnet mode on.
      // Any other move clears it.
      if (this.CurrentState == DrawLineState.ButtonClickNotStart && DrawlineManager.GetInstance().IsCixiState)
        return;
      this.ClearCixiLine();
    }

    private void ChartMouseUp(EventArgs e)
    {
      if (DrawlineManager.GetInstance().CurrentFunc != null && DrawlineManager.GetInstance().CurrentFunc != this && (IsDrawing(DrawlineManager.GetInstance().CurrentFunc.CurrentState)))
        return;
      if (e != null && e is MouseButtonEventArgs eventArgs)
      {
        // A right click during an unfinished line cancels that line, and the event is marked
        // handled so the context menu does not open.
        if (eventArgs.ChangedButton == MouseButton.Right && this.CancelCurrentDrawline())
        {
          eventArgs.Handled = true;
        }
        else
        {
          if (eventArgs.ClickCount > 1 || this.GraphicsList.Count == 0 || !this.InsideCurrentChart(eventArgs))
            return;
          Weldalio.DrawLineLib.Tool toolByType = HelperFunctions.GetToolByType(this.CurrentToolType);
          toolByType.CurChartFunction = this;
          toolByType.OnMouseUp(eventArgs);
          // In continue mode the finished line is saved, and the state stays ready to draw, so the
          // next click starts another line.
          if (this.CurrentState == DrawLineState.ButtonClickNotStart && DrawlineManager.GetInstance().IsContinueState)
          {
            this.SaveContinueStateNewLine(toolByType);
          }
          else
          {
            // When a single line completes, the chart returns to crosshair mode and the line is
            // saved.
            if (this.CurrentState == DrawLineState.OverAndSelected)
            {
              this.CurrentState = DrawLineState.None;
              ChartFunctionManager.GetInstance().CurrentChartFuntion = ChartFunctionName.None;
              DrawlineCloudStorageManager.GetInstance().SaveDataToXml(this, true, true, true);
            }
            else if (this.CurrentState == DrawLineState.None)
              ChartFunctionManager.GetInstance().CurrentChartFuntion = ChartFunctionName.None;
          }
          DrawlineManager.GetInstance().IsSelectedMoving = false;
        }
      }
    }

    private void ChartDoubleClick(EventArgs e)
    {
      if (e == null || !(e is ChartEventArgs chartEventArgs))
        return;
      if (DrawlineManager.GetInstance().CurrentFunc != null && DrawlineManager.GetInstance().CurrentFunc != this && (IsDrawing(DrawlineManager.GetInstance().CurrentFunc.CurrentState)))
      {
        // The double click is marked done so no other component acts on it while another chart is
        // mid-edit.
        chartEventArgs.IsDone = true;
      }
      else
      {
        if (chartEventArgs.RealEventArgs == null || !(chartEventArgs.RealEventArgs is MouseEventArgs realEventArgs) || (this.GraphicsList.Count == 0 || !this.InsideCurrentChart(realEventArgs)))
          return;
        if (!this.IsAppliedLocalPlan)
        {
          DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
          DrawlineManager.GetInstance().UnCheckZiZhuButton();
          this.CurrentState = DrawLineState.None;
          this.ShowChangeLocalPlanTip();
        }
        else
        {
          if (this.CurrentToolType != ToolType.Pointer)
          {
            Weldalio.DrawLineLib.Tool toolByType = HelperFunctions.GetToolByType(this.CurrentToolType);
            toolByType.CurChartFunction = this;
            toolByType.OnMouseDoubleClick(realEventArgs);
            this.NotifyCrossLine();
          }
          else
          {
            // With no tool active, a double click edits the selected text-type graphic. The tool
            // is chosen by graphic type and defaults to TextCallOut. GraphicsArrowMarker is tested
            // after the two arrow subtypes, so a subclass gets its own tool if it is one of them.
            GraphicsBase graphicsBase = this.GraphicsList.Find((Predicate<GraphicsBase>) (item => item is IGraphicsTextBase && item.IsSelected));
            if (graphicsBase == null)
              return;
            this.NotifyCrossLine();
            Weldalio.DrawLineLib.Tool tool = HelperFunctions.GetToolByType(ToolType.Text);
            switch (graphicsBase)
            {
              case GraphicsCallout _:
                tool = HelperFunctions.GetToolByType(ToolType.Callout);
                break;
              case GraphicsArrowMarkUp _:
                tool = HelperFunctions.GetToolByType(ToolType.ArrowMarkUp);
                break;
              case GraphicsArrowMarkDown _:
                tool = HelperFunctions.GetToolByType(ToolType.ArrowMarkDown);
                break;
              case GraphicsArrowMarker _:
                tool = HelperFunctions.GetToolByType(ToolType.ArrowMarker);
                break;
            }
            tool.CurChartFunction = this;
            tool.OnMouseDoubleClick(realEventArgs);
          }
        }
      }
    }

    private void DeleteKeyDown(EventArgs e)
    {
      if (e == null || !(e is KeyResultArgs keyResultArgs) || (keyResultArgs.IsDone || keyResultArgs.ComponentType != ComponentType.DrawLine))
        return;
      // IsDone is set only when something was selected, so an unhandled Delete key can still reach
      // other components.
      keyResultArgs.IsDone = this.DeleteGraphics();
    }

    private void ESCKeyDown(EventArgs e)
    {
      if (e == null || !(e is KeyResultArgs keyResultArgs) || keyResultArgs.ComponentType != ComponentType.DrawLine || keyResultArgs.IsDone)
        return;
      // ESC acts on the active chart, not necessarily the one that got the key.
      if (DrawlineManager.GetInstance().CurrentFunc is DrawLineChartFunction currentFunc)
      {
        if (!currentFunc.EscExcute())
          return;
        keyResultArgs.IsDone = true;
      }
      else
      {
        if (!this.EscExcute())
          return;
        keyResultArgs.IsDone = true;
      }
    }

    private void VisibleChanged(EventArgs e)
    {
      if (e == null || !(e is IsVisibleChangedArgs isVisibleChangedArgs))
        return;
      if (!isVisibleChangedArgs.IsVisible)
      {
        this.RemoveUnfinishedLine();
        this._lastSecurityInfo = string.Empty;
      }
      else
      {
        // Data is reloaded on show only for indicator charts whose metadata changed while hidden.
        // The flag is cleared so the reload happens once.
        if (this.CurrentSecurity != null && !string.IsNullOrEmpty(this.IndicatorId) && this.MetaDataChanged)
        {
          this.ResetDrawlineData();
          this.MetaDataChanged = false;
        }
        this.HideDrawlineLineTipPopup();
      }
    }

    private void HandleHotKeyDown(EventType type, EventArgs e)
    {
      if (e == null || !(e is ChartEventArgs chartEventArgs) || chartEventArgs.IsDone)
        return;
      // The event is consumed before dispatch, and every action except Continue goes to the active
      // chart, which may be another instance.
      if (this.IsAppliedLocalPlan)
      {
        chartEventArgs.IsDone = true;
        switch (type)
        {
          case EventType.DrawlineUndo:
            DrawlineManager.GetInstance().CurrentFunc?.UndoDrawlineOperation();
            break;
          case EventType.DrawlineCopy:
            DrawlineManager.GetInstance().CurrentFunc?.CopyDrawline();
            break;
          case EventType.DrawlineHide:
            DrawlineManager.GetInstance().CurrentFunc?.HideDrawline();
            break;
          case EventType.DrawlineDelete:
            DrawlineManager.GetInstance().CurrentFunc?.DeleteGraphics();
            break;
          case EventType.DrawlineLock:
            DrawlineManager.GetInstance().CurrentFunc?.LockDrawline();
            break;
          case EventType.DrawlineShowProperty:
            DrawlineManager.GetInstance().CurrentFunc?.ShowDrawlineProperty();
            break;
          case EventType.DrawlineContinue:
            DrawlineManager.GetInstance().SetDrawlineContinue(!DrawlineManager.GetInstance().IsContinueState);
            break;
        }
      }
      else
      {
        this.ShowChangeLocalPlanTip();
      }
    }

    /// <summary>
    /// Open and close times come from the first span's start and the last span's stop. If the fetch
    /// returns null, the previous TradeTimeSpans stay in place and the price step and trade unit
    /// are still refreshed.
    /// </summary>
    private async Task GetSecurityTradeInfoAsync()
    {
      TradeTimeSpanCollection tradeTimeSpansAsync = await TradeData.GetTradeTimeHandlerAsync(this.CurrentSecurity);
      if (tradeTimeSpansAsync != null)
      {
        this.TradeTimeSpans = tradeTimeSpansAsync;
        this.OpenTime = tradeTimeSpansAsync.First<TradeTimeSpan>().start;
        this.CloseTime = tradeTimeSpansAsync.Last<TradeTimeSpan>().stop;
      }
      this._priceStep = await TradeData.GetPriceStepHandlerAsync(this.CurrentSecurity);
    }

    private void ResetDrawlineData()
    {
      // Loading runs synchronously on the UI thread, because callers such as
      // StartLoadDrawlineDataAsync may continue on a pool thread after ConfigureAwait(false).
      Application.Current.Dispatcher.Invoke((Action) (() =>
      {
        if (this.IsAppliedLocalPlan)
          DrawlineCloudStorageManager.GetInstance().LoadGraphicsFromFile(this, true);
#if DRAWLINE_PLAN_SHARE // the shared plans: the plan manager (DrawlinePlanShareManager, ChangeLocalPlanTipBox) needs the share server's addresses and plan models
        else
          DrawlinePlanShareManager.GetInstance().LoadSharedGraphics(this);
#endif
      }));
    }

    /// <summary>
    /// Shifts points for a pasted copy by (-offsetX, -offsetY) and keeps them 2 px inside the plot.
    /// If a point would leave the plot, the offset is reversed or shrunk, and the whole set is
    /// redone from the start with the new offset (i = 0), so every point moves by the same amount.
    /// Example: offset 50 with a point 30 px from the left edge flips to -50, and the copy is
    /// placed 50 px to the right instead.
    /// </summary>
    private List<Point> GetKeyPoints(List<Point> baseKeyPoints, double offsetX, double offsetY, int i)
    {
      List<Point> pointList = new List<Point>();
      bool completed = true;
      foreach (Point baseKeyPoint in baseKeyPoints)
      {
        double x = baseKeyPoint.X;
        double y = baseKeyPoint.Y;
        if (offsetX != 0.0 || offsetY != 0.0)
        {
          // The direction is flipped only for a positive offset whose first point lacks room. On a
          // later point (i > 0) the earlier points used the old offset, so the pass restarts.
          if (baseKeyPoint.X < this.Containers.GetPlotAreaData().GetPlotArea().Left + offsetX && offsetX > 0.0)
          {
            offsetX = -offsetX;
            if (i > 0)
            {
              completed = false;
              break;
            }
          }
          if (baseKeyPoint.Y < this.Containers.GetPlotAreaData().GetPlotArea().Top + offsetY && offsetY > 0.0)
          {
            offsetY = -offsetY;
            if (i > 0)
            {
              completed = false;
              break;
            }
          }
          x = baseKeyPoint.X - offsetX;
          // After the direction is set, x is clamped to Left+2, and the offset is reduced so that
          // this point lands exactly there. Example: X = 60, Left = 10, offset 55 gives x = 12,
          // offset 48.
          if (offsetX > 0.0 && x < this.Containers.GetPlotAreaData().GetPlotArea().Left + 2.0)
          {
            x = this.Containers.GetPlotAreaData().GetPlotArea().Left + 2.0;
            offsetX = baseKeyPoint.X - this.Containers.GetPlotAreaData().GetPlotArea().Left - 2.0;
            if (i > 0)
            {
              completed = false;
              break;
            }
          }
          if (offsetX < 0.0 && x > this.Containers.GetPlotAreaData().GetPlotArea().Right - 2.0)
          {
            x = this.Containers.GetPlotAreaData().GetPlotArea().Right - 2.0;
            offsetX = baseKeyPoint.X - this.Containers.GetPlotAreaData().GetPlotArea().Right + 2.0;
            if (i > 0)
            {
              completed = false;
              // If even the shrunk rightward offset would push the leftmost point past the left
              // margin, there is no room either way, and the copy keeps the original X.
              if (baseKeyPoints.Min<Point>((Func<Point, double>) (t => t.X)) - offsetX < this.Containers.GetPlotAreaData().GetPlotArea().Left + 2.0)
              {
                offsetX = 0.0;
                break;
              }
              break;
            }
          }
          y = baseKeyPoint.Y - offsetY;
          if (offsetY > 0.0 && y < this.Containers.GetPlotAreaData().GetPlotArea().Top + 2.0)
          {
            y = this.Containers.GetPlotAreaData().GetPlotArea().Top + 2.0;
            offsetY = baseKeyPoint.Y - this.Containers.GetPlotAreaData().GetPlotArea().Top - 2.0;
            if (i > 0)
            {
              completed = false;
              break;
            }
          }
          if (offsetY < 0.0 && y > this.Containers.GetPlotAreaData().GetPlotArea().Bottom - 2.0)
          {
            y = this.Containers.GetPlotAreaData().GetPlotArea().Bottom - 2.0;
            offsetY = baseKeyPoint.Y - this.Containers.GetPlotAreaData().GetPlotArea().Bottom + 2.0;
            if (i > 0)
            {
              completed = false;
              // Same rule for Y: when neither direction fits, the vertical shift is dropped.
              if (baseKeyPoints.Min<Point>((Func<Point, double>) (t => t.Y)) - offsetY < this.Containers.GetPlotAreaData().GetPlotArea().Top + 2.0)
              {
                offsetY = 0.0;
                break;
              }
              break;
            }
          }
        }
        pointList.Add(new Point(x, y));
        ++i;
      }
      // The restart passes i = 0, so the first point of the new pass may flip the direction again
      // but does not restart. Each restart either clamps to the margin or zeroes an axis, which
      // ends the recursion.
      return !completed ? this.GetKeyPoints(baseKeyPoints, offsetX, offsetY, 0) : pointList;
    }

    private bool InsideCurrentChart(MouseEventArgs e)
    {
      if (e == null || this.Containers == null || !this.CurrentCanvas.IsVisible)
        return false;
      Point position = e.GetPosition(this.CurrentCanvas);
      IPlotArea plotAreaData = this.Containers.GetPlotAreaData();
      // The bounds include the axes, the right tag, the title bar and the bottom strip, not just
      // the plot area, so a click on the axes still counts as inside.
      return position.X > 0.0 && position.Y > 0.0 && position.X < plotAreaData.PlotAreaWidth + plotAreaData.LeftAxisWidth + plotAreaData.RightAxisWidth + plotAreaData.RightTagWidth && position.Y < plotAreaData.PlotAreaHeight + plotAreaData.TitleBarHeight + plotAreaData.BottomHeight;
    }

    private void ReDraw()
    {
      if (this.GraphicsList.Count == 0 || !this.CurrentCanvas.IsVisible || this.PlotAreaData().PlotAreaHeight <= 0.0)
        return;
      double firstScreenPointMouseX;
      DateTime firstScreenPointDate;
      int firstScreenPointInAllDataIndex;
      List<DateTime> candleDateTimes = this.GetAllCandleDateTimes(out firstScreenPointMouseX, out firstScreenPointDate, out firstScreenPointInAllDataIndex);
      // No candles while a candle collection exists means the data is not ready. The security key
      // is cleared so the next DataLoaded reloads, and every line is hidden instead of being
      // mapped to nothing.
      if (candleDateTimes.Count == 0 && this.DataProvider.candleDataCollection != null)
        this._lastSecurityInfo = string.Empty;
      for (int index = 0; index < this.GraphicsList.Count; ++index)
      {
        GraphicsBase graphics = this.GraphicsList[index];
        if (candleDateTimes.Count == 0 && this.DataProvider.candleDataCollection != null)
          graphics.CanDraw = false;
        else if (!DrawlineManager.GetInstance().IsSelectedMoving && (!(graphics is IGraphicsTextBase) || !graphics.IsEdittingText))
          graphics.CanDraw = graphics.XmlPointToKeyPoint(candleDateTimes, firstScreenPointMouseX, firstScreenPointDate, firstScreenPointInAllDataIndex);
      }
      this.RefreshDrawing();
    }

    /// <summary>
    /// Returns true when ESC did something. Mid-gesture, ESC drops the half-built line and rearms
    /// the same tool. Otherwise it deselects everything and leaves drawing mode. With no tool
    /// active, it only closes the tool popup.
    /// </summary>
    private bool EscExcute()
    {
      this.HideDrawlineLineTipPopup();
      if (this.CurrentToolType != ToolType.Pointer)
      {
        if (IsDrawing(this.CurrentState))
        {
          GraphicsBase graphicsBase = this.GraphicsList.Find((Predicate<GraphicsBase>) (g => g.IsSelected));
          if (graphicsBase != null)
            this.GraphicsList.Remove(graphicsBase);
          this.CurrentState = DrawLineState.ButtonClickNotStart;
          DrawlineManager.GetInstance().ToolType = this.CurrentToolType;
        }
        else
        {
          DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
          AnchorPointValueWindow.GetInstance().HidePointValueWindow();
          this.GraphicsList.ForEach((Action<GraphicsBase>) (g => g.IsSelected = false));
          this.CurrentState = DrawLineState.None;
          DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
          DrawlineManager.GetInstance().UnCheckZiZhuButton();
          if (DrawlineManager.GetInstance().IsCixiState)
            this.ClearCixiLine();
        }
        this.RefreshDrawing();
        return true;
      }
      if (!DrawlineAllToolPopup.GetInstance().AllToolPopupVisible)
        return false;
      DrawlineAllToolPopup.GetInstance().AllToolPopupVisible = false;
      return true;
    }

    /// <summary>
    /// Returns the squared pixel distance from curPt to the nearest of high, open, low and close at
    /// x = ptX, and writes that price's Y to yValue. Ties go to high, then open, then low, then
    /// close. Example: cursor 3 px right of and 4 px above the high gives 25.
    /// </summary>
    private double GetMinDistance(
      Point curPt,
      Dictionary<Field, FieldValue> candlePt,
      double ptX,
      ref double yValue)
    {
      FieldValue highValue;
      candlePt.TryGetValue((Field) QuoteFields.high, out highValue);
      double highY;
      this.DataProvider.candleDataCollection.GetMouseYbyYValue(highValue.ValueAsDouble(), out highY);
      FieldValue openValue;
      candlePt.TryGetValue((Field) QuoteFields.open, out openValue);
      double openY;
      this.DataProvider.candleDataCollection.GetMouseYbyYValue(openValue.ValueAsDouble(), out openY);
      FieldValue lowValue;
      candlePt.TryGetValue((Field) QuoteFields.low, out lowValue);
      double lowY;
      this.DataProvider.candleDataCollection.GetMouseYbyYValue(lowValue.ValueAsDouble(), out lowY);
      FieldValue closeValue;
      candlePt.TryGetValue((Field) QuoteFields.close, out closeValue);
      double closeY;
      this.DataProvider.candleDataCollection.GetMouseYbyYValue(closeValue.ValueAsDouble(), out closeY);
      double highDistance = Math.Pow(curPt.X - ptX, 2.0) + Math.Pow(curPt.Y - highY, 2.0);
      double openDistance = Math.Pow(curPt.X - ptX, 2.0) + Math.Pow(curPt.Y - openY, 2.0);
      double lowDistance = Math.Pow(curPt.X - ptX, 2.0) + Math.Pow(curPt.Y - lowY, 2.0);
      double closeDistance = Math.Pow(curPt.X - ptX, 2.0) + Math.Pow(curPt.Y - closeY, 2.0);
      if (highDistance <= openDistance && highDistance <= lowDistance && highDistance <= closeDistance)
      {
        yValue = highY;
        return highDistance;
      }
      if (openDistance <= highDistance && openDistance <= lowDistance && openDistance <= closeDistance)
      {
        yValue = openY;
        return openDistance;
      }
      if (lowDistance <= openDistance && lowDistance <= highDistance && lowDistance <= closeDistance)
      {
        yValue = lowY;
        return lowDistance;
      }
      if (closeDistance > lowDistance || closeDistance > highDistance || closeDistance > openDistance)
        return 0.0;
      yValue = closeY;
      return closeDistance;
    }

    /// <summary>
    /// Decides whether a time just before the first candle still falls inside that candle. Returns
    /// 0 if it does and -1 if not. The window is one bar long, with the multiplier taken from the
    /// period ID offset within its range: seconds, then minutes, days, 7-day weeks, 30-day months
    /// and 365-day years. An offset of 0 is treated as 1, except in the seconds range, where the
    /// test uses &lt;= and so accepts an exact match.
    /// </summary>
    private int IsFirstIndexContained(DateTime dateTime, DateTime firstTime)
    {
      int realId = this.GetPeriod().GetRealId();
      if (realId >= 12544 && realId < 16384)
      {
        int count = realId - 12544;
        if (firstTime - dateTime <= new TimeSpan(0, 0, count))
          return 0;
      }
      else if (realId >= 12288 && realId < 12544)
      {
        int count = realId - 12288;
        if (count == 0)
          count = 1;
        if (firstTime - dateTime < new TimeSpan(0, count, 0))
          return 0;
      }
      else if (realId >= 16384 && realId < 20480)
      {
        int count = realId - 16384;
        if (count == 0)
          count = 1;
        if (firstTime - dateTime < new TimeSpan(count, 0, 0, 0, 0))
          return 0;
      }
      else if (realId >= 20480 && realId < 24576)
      {
        int count = realId - 20480;
        if (count == 0)
          count = 1;
        if (firstTime - dateTime < new TimeSpan(count * 7, 0, 0, 0, 0))
          return 0;
      }
      else if (realId >= 24576 && realId < 28672)
      {
        int count = realId - 24576;
        if (count == 0)
          count = 1;
        if (firstTime - dateTime < new TimeSpan(count * 30, 0, 0, 0, 0))
          return 0;
      }
      else if (realId >= 28672)
      {
        int count = realId - 28672;
        if (count == 0)
          count = 1;
        if (firstTime - dateTime < new TimeSpan(count * 365, 0, 0, 0, 0))
          return 0;
      }
      return -1;
    }

    private void HideDrawlineLineTipPopup()
    {
      if (DrawlineAllToolPopup.GetInstance().PupopCurrentVisible)
        DrawlineAllToolPopup.GetInstance().HideGraffitiPopup();
      if (!ToolGraffitiLine.PopupCurrentVisible)
        return;
      ToolGraffitiLine.CancelTipPopup.IsOpen = false;
    }

    private bool CancelCurrentDrawline()
    {
      // Returns true only when an unfinished line was removed. ChartMouseUp uses this to decide
      // whether the right click is consumed.
      if (this.CurrentToolType != ToolType.Pointer && this.GraphicsList.Count != 0 && (IsDrawing(this.CurrentState)))
      {
        GraphicsBase graphicsBase = this.GraphicsList.Find((Predicate<GraphicsBase>) (g => g.IsSelected));
        if (graphicsBase != null)
          this.GraphicsList.Remove(graphicsBase);
        this.CurrentState = DrawLineState.ButtonClickNotStart;
        DrawlineManager.GetInstance().ToolType = this.CurrentToolType;
        this.RefreshDrawing();
        return true;
      }
      return false;
    }

    private void UndoDrawlineOperation(
      XmlDocument xmlDoc,
      string xml,
      long id,
      List<DateTime> allDateTimes,
      double firstPtX,
      DateTime firstTime,
      int firstInAllDataIndex)
    {
      // Restores one line from its saved XML. If a line with the same CloudID is still present, it
      // is replaced and marked Modified, so the next save updates it in place. Otherwise CloudID
      // is set to -1, so it is saved as a new line.
      xmlDoc.LoadXml(xml);
      if (xmlDoc.FirstChild == null)
        return;
      GraphicsBase restoredGraphics = DrawLineCommon.GetDrawLineFromXml(this, xmlDoc.FirstChild, allDateTimes, firstPtX, firstTime, firstInAllDataIndex);
      if (restoredGraphics == null)
        return;
      GraphicsBase existingGraphics = null;
      foreach (GraphicsBase graphics in this.GraphicsList)
      {
        if ((long) graphics.CloudID == id)
        {
          existingGraphics = graphics;
          break;
        }
      }
      if (existingGraphics != null)
      {
        this.GraphicsList.Remove(existingGraphics);
        restoredGraphics.Modified = true;
        restoredGraphics.CloudID = id;
      }
      else
        restoredGraphics.CloudID = -1L;
      this.GraphicsList.Add(restoredGraphics);
    }

    public void ShowChangeLocalPlanTip()
    {
#if DRAWLINE_PLAN_SHARE // the shared plans: the plan manager (DrawlinePlanShareManager, ChangeLocalPlanTipBox) needs the share server's addresses and plan models
      if (this._tipBox == null)
        this._tipBox = new ChangeLocalPlanTipBox();
      this._tipBox.Market = this.CurrentSecurity.Market.ToString();
      this._tipBox.Code = this.CurrentSecurity.Code.ToString();
      this._tipBox.PeriodID = this.GetPeriodID(true);
      this._tipBox.Placement = PlacementMode.Center;
      this._tipBox.PlacementTarget = this.ChartGrid;
      this._tipBox.VerticalOffset = -1.0 * this.ChartGrid.ActualHeight / 3.0;
      this._tipBox.IsOpen = true;
#endif
    }

    public async Task StartLoadDrawlineDataAsync()
    {
      string market = this.CurrentSecurity.Market.ToString();
      string code = this.CurrentSecurity.Code.ToString();
      if (this.IsAppliedLocalPlan)
        await DrawlineCloudStorageManager.GetInstance().CheckDrawLineMetaData(market, code).ConfigureAwait(false);
      this.ResetDrawlineData();
    }

    public void SaveContinueStateNewLine(Weldalio.DrawLineLib.Tool tool)
    {
      this.GraphicsList.ForEach((Action<GraphicsBase>) (x => x.IsSelected = false));
      this.SetCursor(tool.ToolCursor);
      this.RefreshDrawing();
      DrawlineCloudStorageManager.GetInstance().SaveDataToXml(this, true, true, true);
    }

    public void SetCrossPeriodLineVisible()
    {
      // Applies only to lines drawn on another period, and only while lines are globally visible.
      // Lines native to the current period are never hidden here.
      bool visible = this.GetCrossPeriodLineVisible();
      string periodId = this.GetPeriod().GetRealId().ToString();
      foreach (GraphicsBase graphics in this.GraphicsList)
      {
        if (graphics.IsCrossPeriodLine && graphics.SourcePeriodID != periodId && DrawlineManager.GetInstance().IsVisibleState)
        {
          if (!visible)
            graphics.IsVisible = false;
          else
            graphics.IsVisible = this.GetCrossPeriodLineVisible(graphics.IsCrossPeriodLine, graphics.SourcePeriodID);
        }
      }
      this.RefreshDrawing();
    }

    public bool GetCrossPeriodLineVisible()
    {
      // The fixed cross-period setting shows cross-period lines on every period. Otherwise the
      // current period decides.
      if (ConfigAccessor.Get<ChartShowConfig>().DrawLineFixCrossPeriod)
        return true;
      return DrawLineCommon.GetCrossPeriodLineVisible(this.GetPeriod().GetRealId());
    }

    /// <summary>
    /// Per-line visibility. Non-cross-period lines, the DIY setting, and unparseable source IDs all
    /// show the line. The source ID is first mapped back from its compat form: 8192 becomes 12288,
    /// and the +1 IDs are decremented, so it compares with GetPeriodIntID(false).
    /// </summary>
    public bool GetCrossPeriodLineVisible(bool isCrossPeriod, string srcPeriod)
    {
      if (!isCrossPeriod || ConfigAccessor.Get<ChartShowConfig>().DrawLineDiyCrossPeriod)
        return true;
      int sourcePeriod;
      if (!int.TryParse(srcPeriod, out sourcePeriod))
        return true;
      if (sourcePeriod == 8192)
        sourcePeriod = 12288;
      switch (sourcePeriod)
      {
        case 20481:
        case 24577:
        case 28673:
          --sourcePeriod;
          break;
      }
      int currentPeriodRealId = this.GetPeriodIntID(false);
      if (sourcePeriod - currentPeriodRealId == 0)
        return true;
      // "Cross to small": a line drawn on a period shows on shorter periods. The ID ranges are not
      // ordered by bar length across seconds and minutes, so the comparison is done per range. For
      // example, a minute-range line shows on any seconds-range chart.
      if (ConfigAccessor.Get<ChartShowConfig>().DrawLineCrossToSmallPeriod)
      {
        if (sourcePeriod >= 16384)
        {
          if (sourcePeriod >= currentPeriodRealId)
            return true;
        }
        else if (sourcePeriod >= 12544)
        {
          if (sourcePeriod >= currentPeriodRealId && currentPeriodRealId >= 12544)
            return true;
        }
        else if (sourcePeriod >= currentPeriodRealId || currentPeriodRealId >= 12544 && currentPeriodRealId < 16384)
          return true;
      }
      // "Cross to big" is the mirror rule: a line shows on longer periods. A seconds-range line
      // shows on every minute-range chart.
      if (ConfigAccessor.Get<ChartShowConfig>().DrawLineCrossToBigPeriod)
      {
        if (sourcePeriod >= 16384)
        {
          if (sourcePeriod <= currentPeriodRealId)
            return true;
        }
        else if (sourcePeriod >= 12544)
        {
          if (sourcePeriod <= currentPeriodRealId || currentPeriodRealId < 12544)
            return true;
        }
        else if (sourcePeriod <= currentPeriodRealId && (currentPeriodRealId < 12544 || currentPeriodRealId >= 16384))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Undoes the newest recorded operation. An insert is undone by deleting those lines without
    /// recording. A delete is undone by restoring the top saved XML. A modify is undone by popping
    /// twice, because the top entry is the state after the edit and the one below it is the state
    /// before. If only one entry exists, that one is reused.
    /// </summary>
    public void UndoDrawlineOperation()
    {
      OperationUnit unit;
      if (!this.OperationRecord.TryPop(out unit) || unit == null)
        return;
      switch (unit.OperationType)
      {
        case OperationType.New:
          foreach (GraphicsBase graphics in this.GraphicsList)
          {
            graphics.IsSelected = false;
            // Every line is deselected first, so DeleteGraphics removes only the lines that this
            // insert created. Their history is dropped because the lines are gone.
            if (unit.DrawLineIDs.Contains((long) graphics.CloudID))
            {
              graphics.IsSelected = true;
              unit.DrawLineIDs.Remove((long) graphics.CloudID);
              this.DrawLineHistoryXml.Remove((long) graphics.CloudID);
            }
          }
          this.DeleteGraphics(false);
          DrawlineManager.GetInstance().UnCheckZiZhuButton();
          this.RefreshDrawing();
          break;
        case OperationType.Delete:
        case OperationType.Modify:
          double firstScreenPointMouseX;
          DateTime firstScreenPointDate;
          int firstScreenPointInAllDataIndex;
          List<DateTime> candleDateTimes = this.GetAllCandleDateTimes(out firstScreenPointMouseX, out firstScreenPointDate, out firstScreenPointInAllDataIndex);
          XmlDocument xmlDoc = new XmlDocument();
          bool restored = false;
          foreach (long id in unit.DrawLineIDs)
          {
            string xml;
            if (this.DrawLineHistoryXml.ContainsKey(id) && this.DrawLineHistoryXml[id].TryPop(out xml) && !string.IsNullOrEmpty(xml))
            {
              if (unit.OperationType == OperationType.Delete)
              {
                this.UndoDrawlineOperation(xmlDoc, xml, id, candleDateTimes, firstScreenPointMouseX, firstScreenPointDate, firstScreenPointInAllDataIndex);
              }
              else
              {
                string previousXml;
                if (this.DrawLineHistoryXml[id].TryPop(out previousXml))
                  xml = previousXml;
                if (!string.IsNullOrEmpty(xml))
                  this.UndoDrawlineOperation(xmlDoc, xml, id, candleDateTimes, firstScreenPointMouseX, firstScreenPointDate, firstScreenPointInAllDataIndex);
              }
              restored = true;
            }
          }
          // The save and redraw happen only if at least one line had history. An operation with no
          // saved XML is simply consumed.
          if (!restored)
            break;
          this.RefreshDrawing();
          // The third save flag differs from ordinary saves: this passes false, unlike the other
          // save paths in this class.
          DrawlineCloudStorageManager.GetInstance().SaveDataToXml(this, true, true, false);
          break;
      }
    }

    public void CopyDrawline()
    {
      if (IsDrawing(this.CurrentState))
        return;
      List<GraphicsBase> graphicsBaseList = new List<GraphicsBase>();
      foreach (GraphicsBase graphics in this.GraphicsList)
      {
        // Graffiti lines are never copied. Each copy takes over the selection from its source, so
        // the toolbar and a second copy act on the new lines.
        if (graphics.IsSelected && !(graphics is GraphicsGraffitiLine))
        {
          GraphicsBase copyDrawline = this.CreateCopyDrawline(graphics, 50.0);
          copyDrawline.IsSelected = true;
          graphicsBaseList.Add(copyDrawline);
          graphics.IsSelected = false;
        }
      }
      if (graphicsBaseList.Count <= 0)
        return;
      this.GraphicsList.AddRange(graphicsBaseList);
      Window window = Window.GetWindow(this.CurrentCanvas);
      DrawlineHoverToolBarWindow.GetInstance()?.ShowToolBar(graphicsBaseList, this, window);
      this.RefreshDrawing();
      DrawlineCloudStorageManager.GetInstance().SaveDataToXml(this, true, true, true);
    }

    /// <summary>
    /// Builds a new graphic of the same type with the same style, text and scale-line settings. Its
    /// points are shifted by offset through GetKeyPoints and converted back to XML points. The copy
    /// gets no CloudID, and with offset 0 it lies exactly over the source.
    /// </summary>
    public GraphicsBase CreateCopyDrawline(GraphicsBase graphicsBase, double offset)
    {
      GraphicsBase graphicsById = HelperFunctions.CreateGraphicsById(graphicsBase.ID);
      graphicsById.LineBrushKey = graphicsBase.LineBrushKey;
      graphicsById.LineOpacity = graphicsBase.LineOpacity;
      graphicsById.LineThickness = graphicsBase.LineThickness;
      graphicsById.IsCrossPeriodLine = graphicsBase.IsCrossPeriodLine;
      if (graphicsBase.UsingObjectColor)
        graphicsById.ObjectColor = graphicsBase.ObjectColor;
      graphicsById.DashLineType = graphicsBase.DashLineType;
      graphicsById.BackgroundBrushKey = graphicsBase.BackgroundBrushKey;
      graphicsById.BackgroundOpacity = graphicsBase.BackgroundOpacity;
      graphicsById.BackgroundVisible = graphicsBase.BackgroundVisible;
      graphicsById.PeriodID = graphicsBase.PeriodID;
      graphicsById.SourcePeriodID = graphicsBase.SourcePeriodID;
      if (graphicsBase is IGraphicsTextBase)
      {
        graphicsById.TextContent = graphicsBase.TextContent;
        graphicsById.TextFontBrushKey = graphicsBase.TextFontBrushKey;
        graphicsById.TextFontSize = graphicsBase.TextFontSize;
        graphicsById.BorderVisible = graphicsBase.BorderVisible;
        graphicsById.TextBold = graphicsBase.TextBold;
        graphicsById.TextFontFamilyName = graphicsBase.TextFontFamilyName;
        graphicsById.TextUnderline = graphicsBase.TextUnderline;
      }
      if (graphicsBase is GraphicsMultiScaleLinesBase)
      {
        graphicsById.LineConfigs.Clear();
        foreach (Weldalio.DrawLineLib.LinePropertyConfig lineConfig in graphicsBase.LineConfigs)
        {
          Weldalio.DrawLineLib.LinePropertyConfig linePropertyConfig = new Weldalio.DrawLineLib.LinePropertyConfig()
          {
            Index = lineConfig.Index,
            FirstPoint = lineConfig.FirstPoint,
            Scale = lineConfig.Scale,
            Brushkey = lineConfig.Brushkey,
            Opacity = lineConfig.Opacity,
            IsChecked = lineConfig.IsChecked,
            Price = lineConfig.Price
          };
          graphicsById.LineConfigs.Add(linePropertyConfig);
        }
      }
      graphicsById.ChartFunction = this;
      graphicsById.KeyPoints = this.GetKeyPoints(graphicsBase.KeyPoints, offset, offset, 0);
      graphicsById.ReSetKeyPoints();
      graphicsById.KeyPointToXmlPoint(-1);
      return graphicsById;
    }

    public void HideDrawline()
    {
      if (IsDrawing(this.CurrentState))
        return;
      // Hide and show are global through DrawlineManager and synced to other charts, not limited
      // to this chart.
      if (DrawlineManager.GetInstance().IsVisibleState)
      {
        DrawlineManager.GetInstance().HideAllDrawlines();
        DrawlineManager.GetInstance().DrawlineContorlStateSync(DrawlineControlStateType.DrawlineVisibleChanged, false);
      }
      else
      {
        DrawlineManager.GetInstance().ShowAllDrawlines();
        DrawlineManager.GetInstance().DrawlineContorlStateSync(DrawlineControlStateType.DrawlineVisibleChanged, true);
      }
      DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
      AnchorPointValueWindow.GetInstance().HidePointValueWindow();
    }

    public void LockDrawline()
    {
      if (IsDrawing(this.CurrentState))
        return;
      bool changed = false;
      foreach (GraphicsBase graphics in this.GraphicsList)
      {
        if (graphics.IsSelected)
        {
          // Lock toggles per line, so a mixed selection swaps each line's state instead of locking
          // all of them.
          graphics.Locked = !graphics.Locked;
          graphics.Modified = true;
          changed = true;
        }
      }
      if (!changed)
        return;
      this.RefreshDrawing();
      DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
      AnchorPointValueWindow.GetInstance().HidePointValueWindow();
      DrawlineCloudStorageManager.GetInstance().SaveDataToXml(this, true, true, true);
    }

    public void ShowDrawlineProperty()
    {
      if (IsDrawing(this.CurrentState))
        return;
      foreach (GraphicsBase graphics in this.GraphicsList)
      {
        if (graphics.IsSelected)
        {
          this.SetDrawlineProperty(graphics);
          break;
        }
      }
    }

    public void SetDrawlineProperty(GraphicsBase graphicsBase)
    {
      if (graphicsBase == null)
        return;
      AnchorPointValueWindow.GetInstance().HidePointValueWindow();
      DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
      foreach (GraphicsBase graphics in this.GraphicsList)
      {
        if (graphics != graphicsBase)
          graphics.IsSelected = false;
      }
      graphicsBase.IsSelected = true;
      // If the dialog opens on the key-point tab, the line draws in point-editing style until the
      // dialog closes.
      graphicsBase.SettingKeyPoints = DrawlinePropertySettingWindow.GetInstance().KeyPointsSettingTabSelected;
      this.RefreshDrawing();
      bool isCrossPeriodLine = graphicsBase.IsCrossPeriodLine;
      Window window = Window.GetWindow(this.CurrentCanvas);
      window.Activate();
      DrawlinePropertySettingWindow.GetInstance().SetGraphicsProperty(graphicsBase, graphicsBase.SelectedHandleNumber);
      if (DrawlinePropertySettingWindow.GetInstance().ShowDialogResult)
      {
        graphicsBase.Modified = true;
        NewLinePropertyManger.SetNewLineProperty(graphicsBase, DrawlinePropertySettingWindow.GetInstance().ApplyNewLineSetting);
        NewLinePropertyManger.SaveNewLinePropertyFile();
        graphicsBase.SettingKeyPoints = false;
        GraphicsBase shownGraphics = graphicsBase;
        // Changing the cross-period flag changes where the line is stored. The line is deleted
        // under its old flag and re-added as a copy. The undo stack is cleared because its IDs
        // would no longer match.
        if (isCrossPeriodLine != graphicsBase.IsCrossPeriodLine)
        {
          this.OperationRecord.Clear();
          GraphicsBase copyDrawline = this.CreateCopyDrawline(graphicsBase, 0.0);
          string market = this.CurrentSecurity.Market.ToString();
          string code = this.CurrentSecurity.Code.ToString();
          string periodId = this.GetPeriodID(true);
          // The old flag is restored before DeleteLines so the delete targets the storage the line
          // was saved under.
          graphicsBase.IsCrossPeriodLine = isCrossPeriodLine;
          this.DeleteLines(new List<GraphicsBase>()
          {
            graphicsBase
          }, market, code, periodId, true);
          copyDrawline.IsSelected = true;
          this.GraphicsList.Add(copyDrawline);
          shownGraphics = copyDrawline;
        }
        DrawlineCloudStorageManager.GetInstance().SaveDataToXml(this, true, true, true);
        graphicsBase.IsSelected = true;
        this.RefreshDrawing();
        DrawlineHoverToolBarWindow.GetInstance()?.ShowToolBar(new List<GraphicsBase>()
        {
          shownGraphics
        }, this, window);
      }
      else
      {
        graphicsBase.SettingKeyPoints = false;
        graphicsBase.IsSelected = true;
        this.RefreshDrawing();
        DrawlineHoverToolBarWindow.GetInstance()?.ShowToolBar(new List<GraphicsBase>()
        {
          graphicsBase
        }, this, window);
      }
    }

    public void NotifyCrossLine()
    {
      ChartNotifyHostEventHandler notifyHostEvent = this.NotifyHostEvent;
      if (notifyHostEvent == null)
        return;
      notifyHostEvent(EventType.SetPositionCross, null, null);
    }

    /// <summary>
    /// Returns true whenever something was selected, even if the user declines the confirmation, so
    /// the Delete key counts as handled. Cross-period lines need confirmation only for user deletes
    /// (recordOperte true). Undo deletes skip both the prompt and the history record.
    /// </summary>
    public bool DeleteGraphics(bool recordOperte = true)
    {
      if (IsDrawing(this.CurrentState))
        DrawlineManager.GetInstance().UnCheckZiZhuButton();
      bool handled = false;
      List<GraphicsBase> removeGraphics = new List<GraphicsBase>();
      bool confirmed = true;
      bool hasCrossPeriodLine = false;
      foreach (GraphicsBase graphics in this.GraphicsList)
      {
        if (graphics.IsSelected)
        {
          if (graphics.IsCrossPeriodLine)
            hasCrossPeriodLine = true;
          removeGraphics.Add(graphics);
        }
      }
      if (removeGraphics.Count > 0)
      {
        if (hasCrossPeriodLine && recordOperte)
        {
          // The library's delete box takes its text as a text key and sits on the main window.
          if (removeGraphics.Count == 1)
            confirmed = DrawlineManager.GetInstance().ShowDeleteLineNotify("该画线为跨周期画线，删除后其他周期将不再显示，是否删除？");
          else
            confirmed = DrawlineManager.GetInstance().ShowDeleteLineNotify("待删除画线包括跨周期画线，删除后其他周期将不再显示，是否删除？");
        }
        handled = true;
        if (confirmed)
        {
          if (recordOperte)
          {
            HashSet<long> IDs = new HashSet<long>();
            foreach (GraphicsBase graphicsBase in removeGraphics)
              IDs.Add((long) graphicsBase.CloudID);
            this.AddDrawlineOperation(IDs, OperationType.Delete);
          }
          string market = this.CurrentSecurity.Market.ToString();
          string code = this.CurrentSecurity.Code.ToString();
          string periodId = this.GetPeriodID(true);
          this.DeleteLines(removeGraphics, market, code, periodId, true);
          DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
          DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
          AnchorPointValueWindow.GetInstance().HidePointValueWindow();
          // DeleteLines has the other charts reload their lines (DrawlineManager.UpdateOtherChartLines).
        }
      }
      return handled;
    }

    public void DeleteLines(
      List<GraphicsBase> removeGraphics,
      string market,
      string code,
      string period,
      bool updateOtherChartFunction)
    {
      if (removeGraphics.Count <= 0)
        return;
      // Up to DrawlineRequestBatchSize lines go in one request. Larger sets are split, and both
      // uploading keys are flagged for the duration. Example: batch size 50 and 120 lines give 3
      // requests of 50, 50 and 20. Only the last is flagged as the final partial request.
      if (removeGraphics.Count < DrawlineManager.DrawlineRequestBatchSize + 1)
      {
        Dictionary<IDrawLineChartFunction, List<GraphicsBase>> drawlineChartFunctions = new Dictionary<IDrawLineChartFunction, List<GraphicsBase>>()
        {
          {
            this,
            removeGraphics
          }
        };
        DrawlineCloudStorageManager.GetInstance().DeleteChartDrawlines(drawlineChartFunctions, string.Empty, string.Empty, updateOtherChartFunction);
      }
      else
      {
        string indicationKeyId = IndicatorKeyHelper.GetInditorID(this.IsCandle(), this.IndicatorKey);
        string key1 = $"{market}_{code}_{period}_{indicationKeyId}";
        string key2 = $"{market}_{code}_{"69632"}_{this.IndicatorKey}";
        DrawlineCloudStorageManager.GetInstance().UploadingStateDic[key1] = true;
        DrawlineCloudStorageManager.GetInstance().UploadingStateDic[key2] = true;
        int skipCount = 0;
        int requestBatchSize = DrawlineManager.DrawlineRequestBatchSize;
        int batchCount = (int) Math.Ceiling((double) removeGraphics.Count / (double) requestBatchSize);
        bool isParitialRemoveRequest = true;
        bool isLastpPartialRemoveRequest = false;
        for (int index = 0; index < batchCount; ++index)
        {
          List<GraphicsBase> list = removeGraphics.Skip<GraphicsBase>(skipCount).Take<GraphicsBase>(requestBatchSize).ToList<GraphicsBase>();
          skipCount += requestBatchSize;
          Dictionary<IDrawLineChartFunction, List<GraphicsBase>> drawlineChartFunctions = new Dictionary<IDrawLineChartFunction, List<GraphicsBase>>()
          {
            {
              this,
              list
            }
          };
          if (index + 1 == batchCount)
            isLastpPartialRemoveRequest = true;
          DrawlineCloudStorageManager.GetInstance().DeleteChartDrawlines(drawlineChartFunctions, key1, key2, updateOtherChartFunction, isParitialRemoveRequest, isLastpPartialRemoveRequest);
        }
      }
    }

    public IPlotArea PlotAreaData() => this.Containers.GetPlotAreaData();

    public string GetDigit()
    {
      if (this.DataProvider.trendDataCollection != null)
        return this.DataProvider.trendDataCollection.GetDigit();
      // The first collection present decides: trend, then candle (an indicator pane has the
      // candles' format). "F2" is used
      // when none exists.
      return this.DataProvider.candleDataCollection != null ? this.DataProvider.candleDataCollection.GetDigit() : "F2";
    }

    public DateTime GetDatetimeByMouseX(double pt_x)
    {
      if (this.DataProvider.candleDataCollection != null)
        return this.DataProvider.candleDataCollection.GetDatetimeByMouseX(pt_x);
      return this.DataProvider.trendDataCollection != null ? this.DataProvider.trendDataCollection.GetDatetimeByMouseX(pt_x) : DateTime.MinValue;
    }

    public double FixPointX(double x)
    {
      if (this.DataProvider.candleDataCollection == null)
      {
        if (x < this.PlotAreaData().LeftAxisWidth)
          x = this.PlotAreaData().LeftAxisWidth;
        else if (x > this.PlotAreaData().GetPlotArea().Right)
          x = this.PlotAreaData().GetPlotArea().Right;
        // Trend X is clamped between the left axis width and the plot's right edge before
        // snapping.
        return this.DataProvider.trendDataCollection.AddCrossLineToCenter(x);
      }
      return this.DataProvider.candleDataCollection.FixPointToKLineCenter(x);
    }

    public bool GetMouseYbyYValue(double price, out double pointY)
    {
      pointY = 0.0;
      if (this.PlotAreaData() == null)
        return false;
      if (this.DataProvider.indicatorCollection != null)
      {
        // The 成交量 indicator axis is scaled in units of ShareCountPerUnit, so the price is divided
        // here, and GetYValueByMouseY multiplies back.
        if (this.IndicatorKey == "成交量")
        {
          uint shareCountPerUnit = this.CurrentSecurity.Market.Info.ShareCountPerUnit;
          price /= (double) shareCountPerUnit;
        }
        pointY = this.GetIndicatorMouseY(price);
      }
      else if (this.DataProvider.candleDataCollection != null)
        this.DataProvider.candleDataCollection.GetMouseYbyYValue(price, out pointY);
      else if (this.DataProvider.trendDataCollection != null)
        this.DataProvider.trendDataCollection.GetMouseYbyYValue(price, out pointY);
      // Returns false when no Y could be computed, including when no collection exists and pointY
      // stays 0 (not NaN), which returns true with 0.
      return !double.IsNaN(pointY);
    }

    public double GetYValueByMouseY(double mouseY)
    {
      // Ratio 1 at the plot top, 0 at the bottom. Example: top 20, height 400, mouseY 120 gives
      // 0.75.
      double ratio = 1.0 - (mouseY - this.PlotAreaData().GetPlotArea().TopLeft.Y) / this.PlotAreaData().PlotAreaHeight;
      double yvalueByMouseY = 0.0;
      if (this.DataProvider.indicatorCollection != null)
      {
        yvalueByMouseY = this.DataProvider.indicatorCollection.GetYAxis().ConvertRatioToPrice(ratio);
        if (this.IndicatorKey == "成交量")
        {
          uint shareCountPerUnit = this.CurrentSecurity.Market.Info.ShareCountPerUnit;
          yvalueByMouseY *= (double) shareCountPerUnit;
        }
      }
      else if (this.DataProvider.candleDataCollection != null)
        yvalueByMouseY = this.DataProvider.candleDataCollection.GetYAxis().ConvertRatioToPrice(ratio);
      else if (this.DataProvider.trendDataCollection != null)
        yvalueByMouseY = this.DataProvider.trendDataCollection.GetYAxis().ConvertRatioToPrice(ratio);
      return yvalueByMouseY;
    }

    public int GetXAxisCount()
    {
      int xaxisCount = 0;
      if (this.DataProvider.candleDataCollection != null)
        xaxisCount = this.DataProvider.candleDataCollection.GetXAxisCount();
      else if (this.DataProvider.trendDataCollection != null)
        xaxisCount = this.DataProvider.trendDataCollection.GetXAxisCount();
      return xaxisCount;
    }

    public double GetMouseXByIndex(int index)
    {
      // An indicator pane shares the candles' time axis.
      if (this.DataProvider.candleDataCollection != null)
        return this.DataProvider.candleDataCollection.GetMouseXByIndex(index);
      return this.DataProvider.trendDataCollection != null ? this.DataProvider.trendDataCollection.GetMouseXByIndex(index) : -1.0;
    }

    public double GetMouseXByDatetime(DateTime dateTime, bool drawUnvisble = false)
    {
      if (this.DataProvider.candleDataCollection != null)
        return this.DataProvider.candleDataCollection.GetMouseXByDatetime(dateTime, drawUnvisble);
      return this.DataProvider.trendDataCollection != null ? this.DataProvider.trendDataCollection.GetMouseXByDatetime(dateTime) : 0.0;
    }

    public int GetIndexByDatetime(DateTime dateTime)
    {
      int index = -1;
      if (this.DataProvider.candleDataCollection != null)
        index = this.DataProvider.candleDataCollection.GetIndexByDatetime(dateTime);
      else if (this.DataProvider.trendDataCollection != null)
        index = this.DataProvider.trendDataCollection.GetIndexByDatetime(dateTime);
      return index;
    }

    public int GetIndexByMouseX(double mouseX)
    {
      int indexByMouseX = -1;
      if (this.DataProvider.candleDataCollection != null)
        indexByMouseX = this.DataProvider.candleDataCollection.GetIndexByMouseX(mouseX);
      else if (this.DataProvider.trendDataCollection != null)
        indexByMouseX = this.DataProvider.trendDataCollection.GetIndexByDatetime(this.DataProvider.trendDataCollection.GetDatetimeByMouseX(mouseX));
      return indexByMouseX;
    }

    public DateTime GetDateTimeByIndex(int index)
    {
      if (this.DataProvider.candleDataCollection != null)
        return this.DataProvider.candleDataCollection.GetDatetimeByIndex(index);
      return this.DataProvider.trendDataCollection != null ? this.DataProvider.trendDataCollection.GetDatetimeByIndex(index) : DateTime.MinValue;
    }

    /// <summary>
    /// Maps a line point to the trend index. A date-only time (midnight) on an intraday trend is
    /// moved to the open time if it is the earliest point of the line, and to the close time
    /// otherwise. When the session spans midnight, the open day is the last cached trend time at
    /// the open hour before the point. If none is found, or open or close is unknown, -1 is
    /// returned.
    /// </summary>
    public int GetTrendIndexOfContainedDatetime(
      KeyPointData pt,
      DateTime dateTime,
      List<KeyPointData> XmlPointData)
    {
      if (TimeSpan.Equals(dateTime.TimeOfDay, TimeSpan.Zero) && !this.GetPeriod().IsOverDay)
      {
        if (this.OpenTime != DateTime.MinValue && this.CloseTime != DateTime.MinValue)
        {
          if (dateTime == XmlPointData.FindAll((Predicate<KeyPointData>) (x => x.RealTime != DateTime.MinValue)).Min<KeyPointData, DateTime>((Func<KeyPointData, DateTime>) (x => x.RealTime)))
          {
            DateTime openDay = DateTime.MinValue;
            if (this.OpenTime.Date != this.CloseTime.Date && this.IsKlineRepresentNextDay())
            {
              foreach (DateTime trendCacheDatum in this.DataProvider.trendDataCollection.GetAllTrendCacheData())
              {
                if (trendCacheDatum.Hour == this.OpenTime.Hour && trendCacheDatum.Minute == this.OpenTime.Minute && trendCacheDatum < dateTime)
                  openDay = trendCacheDatum;
                if (trendCacheDatum > dateTime)
                  break;
              }
            }
            else
              openDay = dateTime;
            if (openDay == DateTime.MinValue)
              return -1;
            dateTime = new DateTime(openDay.Date.Year, openDay.Date.Month, openDay.Date.Day, this.OpenTime.Hour, this.OpenTime.Minute, 0);
          }
          else
            dateTime = this.GetCorrectCloseTime(dateTime);
        }
        else
          return -1;
      }
      pt.CurrentDisplayTime = dateTime;
      return this.DataProvider.trendDataCollection.GetIndexByDatetime(dateTime);
    }

    /// <summary>
    /// Returns the index of the candle whose period contains value, or -1. Times before the first
    /// candle may still belong to it (see IsFirstIndexContained). A time between two intraday
    /// candles belongs to the later one. For multi-day periods with a session that spans midnight,
    /// the choice depends on whether the candle is stamped with the next day.
    /// </summary>
    public int GetCandleContainedIndex(List<DateTime> dateTimes, DateTime value)
    {
      if (dateTimes.Count == 0 || value == DateTime.MinValue)
        return -1;
      DateTime firstTime = dateTimes[0];
      if (value.Ticks < firstTime.Ticks)
        return this.IsFirstIndexContained(value, firstTime);
      for (int index = 0; index < dateTimes.Count; ++index)
      {
        DateTime current = dateTimes[index];
        if (value.Ticks == current.Ticks)
          return index;
        if (value.Ticks > current.Ticks)
        {
          if (index < dateTimes.Count - 1)
          {
            if (value.Ticks < dateTimes[index + 1].Ticks)
            {
              if (!this.GetPeriod().IsOverDay || TimeSpan.Equals(value.TimeOfDay, TimeSpan.Zero))
                return index + 1;
              if (this.OpenTime == DateTime.MinValue)
                return -1;
              if (current.Date == value.Date)
              {
                if (this.OpenTime.Date < this.CloseTime.Date)
                {
                  if (value.TimeOfDay >= this.OpenTime.TimeOfDay)
                    return !this.IsKlineRepresentNextDay() ? index : index + 1;
                  // Before the open on the same date: the time belongs to the previous session's
                  // candle unless the candle is stamped with the next day, or the period is beyond
                  // the 16384 day period.
                  return this.IsKlineRepresentNextDay() || this.GetPeriodIntID(false) > 16384 ? index : index - 1;
                }
                return index;
              }
              if (!this.IsKlineRepresentNextDay() && value.TimeOfDay <= this.CloseTime.TimeOfDay && value.Date == current.AddDays(1.0).Date)
                return index;
              return index + 1;
            }
          }
          else
          {
            // A time past the last candle belongs to it. The exception is a daily chart whose
            // overnight session is stamped with the start day: an early-morning time on the last
            // candle's date belongs to the candle before it.
            if (!this.IsKlineRepresentNextDay() && this.CloseTime.Date > this.OpenTime.Date && this.GetPeriod().Equals(Weldalio.Core.Periods.day) && current.Date == value.Date && value.TimeOfDay <= this.CloseTime.TimeOfDay)
              return index - 1;
            return index;
          }
        }
      }
      return -1;
    }

    /// <summary>
    /// X position of a point that lies beyond the last bar, for a line drawn on oldPeriodID.
    /// Returns NaN when it cannot be mapped. Same period: baseNewX + distance * stickSpan.
    /// Day-or-longer lines are not projected onto seconds charts. Seconds-or-longer lines below the
    /// day range are not projected onto day-or-longer charts.
    /// </summary>
    public double GetFutureCrossPeriodMouseX(
      double baseNewX,
      DateTime baseRealTime,
      DateTime baseNewDateTime,
      int distance,
      int oldPeriodID,
      bool isMinTimePoint)
    {
      if (double.IsNaN(baseNewX) || oldPeriodID <= 0)
        return double.NaN;
      double mouseX = double.NaN;
      double stickSpan = this.GetStickInterval() + this.GetStickWidth();
      int realId = this.GetPeriod().GetRealId();
      if (realId <= 0)
        return mouseX;
      DateTime dateTime = baseRealTime;
      if (oldPeriodID == realId)
      {
        mouseX = baseNewX + stickSpan * (double) distance;
        return mouseX;
      }
      if (oldPeriodID >= 16384)
      {
        if (realId >= 12544 && realId < 16384)
          return mouseX;
        // A day-level date projected onto an intraday chart is anchored at the session close. The
        // close is one day later when the session spans midnight and the candle is stamped with
        // its start day.
        if (realId < 16384)
          dateTime = !(this.CloseTime.Date > this.OpenTime.Date) || this.IsKlineRepresentNextDay() ? new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, this.CloseTime.Hour, this.CloseTime.Minute, this.CloseTime.Second) : new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, this.CloseTime.Hour, this.CloseTime.Minute, this.CloseTime.Second).AddDays(1.0);
      }
      else if (oldPeriodID >= 12544 && realId >= 16384)
        return mouseX;
      DateTime futurePeriodDate = this.GetFuturePeriodDate(baseRealTime, dateTime, distance, oldPeriodID);
      if (futurePeriodDate != DateTime.MinValue)
      {
        if (oldPeriodID >= 16384 && realId < 16384)
        {
          // The line's earliest point maps to the session open, stepping back one weekday for
          // next-day-stamped overnight sessions. Other points from the 16384 day period are moved
          // to the correct close time.
          if (isMinTimePoint)
          {
            if (this.OpenTime.Date != this.CloseTime.Date && this.IsKlineRepresentNextDay())
            {
              for (futurePeriodDate = futurePeriodDate.AddDays(-1.0); futurePeriodDate.DayOfWeek == DayOfWeek.Saturday || futurePeriodDate.DayOfWeek == DayOfWeek.Sunday; futurePeriodDate = futurePeriodDate.AddDays(-1.0))
                ;
            }
            futurePeriodDate = new DateTime(futurePeriodDate.Year, futurePeriodDate.Month, futurePeriodDate.Day, this.OpenTime.Hour, this.OpenTime.Minute, this.OpenTime.Second);
          }
          else if (oldPeriodID == 16384)
            futurePeriodDate = this.GetCorrectCloseTime(futurePeriodDate);
        }
        int dateTimeDistance = this.GetFutureDateTimeDistance(futurePeriodDate, baseNewDateTime, oldPeriodID, realId);
        mouseX = baseNewX + stickSpan * (double) dateTimeDistance;
      }
      return mouseX;
    }

    /// <summary>
    /// Date of the bar lying distance bars after the base in the given period, where distance is
    /// multiplied by the period's range count. On error, the failure is logged and baseRealTime is
    /// returned.
    /// </summary>
    public DateTime GetFuturePeriodDate(
      DateTime baseRealTime,
      DateTime baseDateTime,
      int distance,
      int periodID)
    {
      try
      {
        if (periodID <= 0)
          return DateTime.MinValue;
        DateTime dateTime;
        if (periodID >= 28672)
        {
          int periodRangeCount = DrawLineCommon.GetPeriodRangeCount(periodID);
          // Year bars end on Dec 31. Example: base 2020, distance 2, range 1 gives Dec 31, 2022.
          dateTime = new DateTime(baseDateTime.Year + distance * periodRangeCount, 12, 31, baseDateTime.Hour, baseDateTime.Minute, baseDateTime.Second);
        }
        else if (periodID >= 24576)
        {
          int periodRangeCount = DrawLineCommon.GetPeriodRangeCount(periodID);
          // AddMonths(n+1), then back to day 1 and minus one day, gives the last day of the target
          // month. Example: Jan 15 with n = 1 goes to Mar 15, then Mar 1, then the last day of
          // February.
          DateTime date = baseDateTime.AddMonths(distance * periodRangeCount + 1);
          DateTime monthStart = new DateTime(date.Year, date.Month, 1, baseDateTime.Hour, baseDateTime.Minute, baseDateTime.Second);
          dateTime = monthStart.AddDays(-1.0);
        }
        else if (periodID >= 20480)
        {
          int periodRangeCount = DrawLineCommon.GetPeriodRangeCount(periodID);
          DateTime weekDate = baseDateTime.AddDays((double) (7 * distance * periodRangeCount));
          // Back to that week's Sunday, then +5 gives the Friday of the target week.
          dateTime = weekDate.AddDays(-(double) weekDate.DayOfWeek).AddDays(5.0);
        }
        else if (periodID >= 16384)
        {
          int periodRangeCount = DrawLineCommon.GetPeriodRangeCount(periodID);
          dateTime = baseRealTime;
          for (int index = 0; index < distance * periodRangeCount; ++index)
          {
            // Daily steps skip weekends. They go backwards when the session spans midnight and the
            // candle is stamped with its start day, mirroring how such charts are dated.
            if (this.OpenTime.Date == this.CloseTime.Date || this.IsKlineRepresentNextDay())
            {
              dateTime = dateTime.AddDays(1.0);
              for (; dateTime.DayOfWeek == DayOfWeek.Saturday || dateTime.DayOfWeek == DayOfWeek.Sunday; dateTime = dateTime.AddDays(1.0))
                ;
            }
            else
            {
              for (dateTime = dateTime.AddDays(-1.0); dateTime.DayOfWeek == DayOfWeek.Saturday || dateTime.DayOfWeek == DayOfWeek.Sunday; dateTime = dateTime.AddDays(-1.0))
                ;
            }
          }
        }
        else
        {
          int periodRangeCount = DrawLineCommon.GetPeriodRangeCount(periodID);
          int periodOneDayCandleCount = DrawLineCommon.GetPeriodOneDayCandleCount(periodID, this.TradeMinutes);
          // Whole trading days are jumped first. The remaining bars are walked through the
          // sessions. Example: 240 minutes a day on 5-minute bars is 48 candles, so distance 100
          // becomes 2 days plus 4 bars.
          int days = distance / periodOneDayCandleCount;
          dateTime = baseDateTime;
          if (dateTime.DayOfWeek == DayOfWeek.Saturday)
            dateTime = DrawLineCommon.AddOneDay(dateTime);
          for (int index = 0; index < days; ++index)
            dateTime = DrawLineCommon.AddOneDay(dateTime);
          distance -= days * periodOneDayCandleCount;
          List<DateTime> futureDateTimes;
          dateTime = this.GetFutureMinuteTime(baseDateTime, dateTime, distance, periodID, periodRangeCount, out futureDateTimes);
        }
        return dateTime;
      }
      catch (Exception ex)
      {
        Weldalio.Util.APMLogger.AddQuoteExceptionAndLocal(ex, "DrawlineFunction.GetFuturePeriodDate", $"period={periodID} tradeMunites={this.TradeMinutes}");
        return baseRealTime;
      }
    }

    /// <summary>
    /// Lists the dates of bars 1..distance after the base. This is the same arithmetic as
    /// GetFuturePeriodDate, but day bars always step forward here.
    /// </summary>
    public List<DateTime> GetAllFutureDateTimes(
      DateTime baseDateTime,
      int distance,
      int periodID)
    {
      List<DateTime> futureDateTimes = new List<DateTime>();
      if (periodID >= 28672)
      {
        int periodRangeCount = DrawLineCommon.GetPeriodRangeCount(periodID);
        for (int index = 1; index <= distance; ++index)
        {
          DateTime dateTime = new DateTime(baseDateTime.Year + periodRangeCount * index, 12, 31, baseDateTime.Hour, baseDateTime.Minute, baseDateTime.Second);
          futureDateTimes.Add(dateTime);
        }
      }
      else if (periodID >= 24576)
      {
        int periodRangeCount = DrawLineCommon.GetPeriodRangeCount(periodID);
        for (int index = 1; index <= distance; ++index)
        {
          DateTime date = baseDateTime.AddMonths(periodRangeCount * index + 1);
          DateTime monthStart = new DateTime(date.Year, date.Month, 1, baseDateTime.Hour, baseDateTime.Minute, baseDateTime.Second);
          DateTime monthEnd = monthStart.AddDays(-1.0);
          futureDateTimes.Add(monthEnd);
        }
      }
      else if (periodID >= 20480)
      {
        int periodRangeCount = DrawLineCommon.GetPeriodRangeCount(periodID);
        for (int index = 1; index <= distance; ++index)
        {
          DateTime weekDate = baseDateTime.AddDays((double) (7 * periodRangeCount * index));
          DateTime weekEnd = weekDate.AddDays(-(double) weekDate.DayOfWeek).AddDays(5.0);
          futureDateTimes.Add(weekEnd);
        }
      }
      else if (periodID >= 16384)
      {
        int periodRangeCount = DrawLineCommon.GetPeriodRangeCount(periodID);
        DateTime dateTime = baseDateTime;
        for (int index = 1; index <= distance; ++index)
        {
          for (int day = 0; day < periodRangeCount; ++day)
          {
            dateTime = dateTime.AddDays(1.0);
            for (; dateTime.DayOfWeek == DayOfWeek.Saturday || dateTime.DayOfWeek == DayOfWeek.Sunday; dateTime = dateTime.AddDays(1.0))
              ;
          }
          futureDateTimes.Add(dateTime);
        }
      }
      else
      {
        int periodRangeCount = DrawLineCommon.GetPeriodRangeCount(periodID);
        DateTime dateTime = baseDateTime;
        this.GetFutureMinuteTime(baseDateTime, dateTime, distance, periodID, periodRangeCount, out futureDateTimes);
      }
      return futureDateTimes;
    }

    /// <summary>
    /// Walks distance bars forward from dateTime through the trade sessions and collects each bar
    /// time. Returns the last time reached, or dateTime unchanged when there are no spans or
    /// distance &lt;= 0. The walk starts in the first span containing baseDateTime's time of day.
    /// If no span contains it, nothing is walked.
    /// </summary>
    private DateTime GetFutureMinuteTime(
      DateTime baseDateTime,
      DateTime dateTime,
      int distance,
      int periodID,
      int periodRange,
      out List<DateTime> futureDateTimes)
    {
      futureDateTimes = new List<DateTime>();
      if (this.TradeTimeSpans == null || distance <= 0)
        return dateTime;
      List<TradeTimeSpan> tradeTimeSpans = this.TradeTimeSpans;
      bool started = false;
      for (int index = 0; index < tradeTimeSpans.Count; ++index)
      {
        TradeTimeSpan tradeTimeSpan = tradeTimeSpans[index];
        bool overMidnight = tradeTimeSpan.stop.Date > tradeTimeSpan.start.Date;
        if (!started)
        {
          if (overMidnight)
          {
            if (baseDateTime.TimeOfDay >= tradeTimeSpan.start.TimeOfDay || baseDateTime.TimeOfDay <= tradeTimeSpan.stop.TimeOfDay)
              started = true;
          }
          else if (baseDateTime.TimeOfDay >= tradeTimeSpan.start.TimeOfDay && baseDateTime.TimeOfDay <= tradeTimeSpan.stop.TimeOfDay)
            started = true;
        }
        if (started)
        {
          int subSteps = 1;
          int stepSize = periodRange;
          if (periodID >= 12288 && periodID < 12544)
          {
            // Minute periods that are multiples of 5 step in 5-minute units, and others in
            // 1-minute units, so session ends not aligned to the bar size are still detected.
            // Example: 15-minute bars use 3 substeps of 5.
            if (periodRange % 5 == 0)
            {
              subSteps = periodRange / 5;
              stepSize = 5;
            }
            else
            {
              subSteps = periodRange;
              stepSize = 1;
            }
          }
          bool beforeStop = dateTime.TimeOfDay < tradeTimeSpan.stop.TimeOfDay;
          for (int step = 0; step < distance; ++step)
          {
            for (int sub = 0; sub < subSteps; ++sub)
            {
              // A stop at 23:59 with time now at hour 0 means the walk crossed midnight inside a
              // span that ends the day.
              if (dateTime.TimeOfDay >= tradeTimeSpan.stop.TimeOfDay || dateTime.Hour == 0 && tradeTimeSpan.stop.TimeOfDay.Hours == 23 && tradeTimeSpan.stop.TimeOfDay.Minutes == 59)
              {
                if (!overMidnight || beforeStop)
                {
                  beforeStop = false;
                  if (index < tradeTimeSpans.Count - 1)
                  {
                    ++index;
                    tradeTimeSpan = tradeTimeSpans[index];
                    overMidnight = tradeTimeSpan.stop.Date > tradeTimeSpan.start.Date;
                    // The next span starts earlier on a later date, which means an overnight gap,
                    // so the day advances. Weekends are then skipped.
                    if (tradeTimeSpan.start.Date > tradeTimeSpans[index - 1].stop.Date && tradeTimeSpan.start.TimeOfDay < tradeTimeSpans[index - 1].stop.TimeOfDay && dateTime.Hour != 0)
                      dateTime = DrawLineCommon.AddOneDay(dateTime);
                    while (dateTime.DayOfWeek == DayOfWeek.Saturday || dateTime.DayOfWeek == DayOfWeek.Sunday)
                      dateTime = DrawLineCommon.AddOneDay(dateTime);
                    dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, tradeTimeSpan.start.Hour, tradeTimeSpan.start.Minute, tradeTimeSpan.start.Second);
                  }
                  else
                  {
                    if (!futureDateTimes.Contains(dateTime))
                      futureDateTimes.Add(dateTime);
                    // Past the last session of the day, the walk wraps to the next day's first
                    // session. One bar step is given back for multi-minute periods when the wrap
                    // happened on the first substep.
                    if ((step != distance - 1 || sub != 0) && step >= distance - 1)
                      break;
                    index = 0;
                    tradeTimeSpan = tradeTimeSpans[index];
                    overMidnight = tradeTimeSpan.stop.Date > tradeTimeSpan.start.Date;
                    if (this.CloseTime.Date == this.OpenTime.Date)
                      dateTime = DrawLineCommon.AddOneDay(dateTime);
                    dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, tradeTimeSpan.start.Hour, tradeTimeSpan.start.Minute, tradeTimeSpan.start.Second);
                    if (periodID - 12288 > 1 && sub == 0)
                      --step;
                    break;
                  }
                }
              }
              else
                beforeStop = true;
              if (periodID >= 12544)
                dateTime = dateTime.AddSeconds((double) stepSize);
              else
                dateTime = dateTime.AddMinutes((double) stepSize);
            }
            // A time equal to the span start is not recorded, because it is a jump target rather
            // than a bar end.
            if (!futureDateTimes.Contains(dateTime) && dateTime.TimeOfDay != tradeTimeSpan.start.TimeOfDay)
              futureDateTimes.Add(dateTime);
          }
          break;
        }
      }
      return dateTime;
    }

    /// <summary>
    /// Counts how many bars of periodID lie from baseNewDateTime up to sourceDateTime. For intraday
    /// periods, whole weekdays count as one day's candle count each, and the remainder is walked
    /// through the sessions as in GetFutureMinuteTime.
    /// </summary>
    private int GetFutureDateTimeDistance(
      DateTime sourceDateTime,
      DateTime baseNewDateTime,
      int sourcePeriodID,
      int periodID)
    {
      DateTime current = baseNewDateTime;
      int count = 0;
      if (periodID >= 28672)
      {
        int periodRangeCount = DrawLineCommon.GetPeriodRangeCount(periodID);
        while (current < sourceDateTime)
        {
          current = new DateTime(current.Year + periodRangeCount, 12, 31);
          ++count;
        }
        for (; current.DayOfWeek == DayOfWeek.Saturday || current.DayOfWeek == DayOfWeek.Sunday; current = current.AddDays(-1.0))
          ;
      }
      else if (periodID >= 24576)
      {
        int periodRangeCount = DrawLineCommon.GetPeriodRangeCount(periodID);
        while (current < sourceDateTime)
        {
          current = current.AddMonths(periodRangeCount + 1);
          current = new DateTime(current.Year, current.Month, 1);
          current = current.AddDays(-1.0);
          for (; current.DayOfWeek == DayOfWeek.Saturday || current.DayOfWeek == DayOfWeek.Sunday; current = current.AddDays(-1.0))
            ;
          ++count;
        }
      }
      else if (periodID >= 20480)
      {
        int periodRangeCount = DrawLineCommon.GetPeriodRangeCount(periodID);
        current = current.AddDays(-(double) current.DayOfWeek).AddDays(5.0);
        while (current < sourceDateTime)
        {
          current = current.AddDays((double) (7 * periodRangeCount));
          ++count;
        }
      }
      else if (periodID >= 16384)
      {
        int periodRangeCount = DrawLineCommon.GetPeriodRangeCount(periodID);
        while (current < sourceDateTime)
        {
          for (int index = 0; index < periodRangeCount; ++index)
            current = DrawLineCommon.AddOneDay(current);
          ++count;
        }
      }
      else if (periodID >= 12288 && this.TradeTimeSpans != null)
      {
        int periodRangeCount = DrawLineCommon.GetPeriodRangeCount(periodID);
        int periodOneDayCandleCount = DrawLineCommon.GetPeriodOneDayCandleCount(periodID, this.TradeMinutes);
        // Whole days are advanced while they stay at or before the target, and only weekdays add a
        // day's candle count. The loop exits holding the last day not past the target.
        while (current <= sourceDateTime)
        {
          current = current.AddDays(1.0);
          if (current > sourceDateTime)
          {
            current = current.AddDays(-1.0);
            break;
          }
          if (current.DayOfWeek != DayOfWeek.Saturday && current.DayOfWeek != DayOfWeek.Sunday)
            count += periodOneDayCandleCount;
        }
        if (current < sourceDateTime)
        {
          List<TradeTimeSpan> tradeTimeSpans = this.TradeTimeSpans;
          bool started = false;
          for (int spanIndex = 0; spanIndex < tradeTimeSpans.Count; ++spanIndex)
          {
            TradeTimeSpan tradeTimeSpan = tradeTimeSpans[spanIndex];
            bool overMidnight = tradeTimeSpan.stop.Date > tradeTimeSpan.start.Date;
            if (!started)
            {
              if (overMidnight)
                started = true;
              else if (current.TimeOfDay >= tradeTimeSpan.start.TimeOfDay && current.TimeOfDay <= tradeTimeSpan.stop.TimeOfDay)
                started = true;
            }
            if (started)
            {
              int stepSize = 1;
              if (periodID >= 12544)
              {
                // The seconds range steps the whole period at once. Minute multiples of 5 step in
                // 5-minute units. Others step by 1 minute.
                stepSize = periodRangeCount;
                periodRangeCount = 1;
              }
              else if (periodRangeCount % 5 == 0)
              {
                stepSize = 5;
                periodRangeCount /= 5;
              }
              bool beforeStop = current.TimeOfDay <= tradeTimeSpan.stop.TimeOfDay;
              while (current <= sourceDateTime)
              {
                // Landing exactly on the target ends the count for intraday sources. Day-or-longer
                // sources keep counting the bar containing the target.
                if (current == sourceDateTime && sourcePeriodID < 16384)
                  return count;
                for (int index = 0; index < periodRangeCount; ++index)
                {
                  if (periodID >= 12544)
                    current = current.AddSeconds((double) stepSize);
                  else
                    current = current.AddMinutes((double) stepSize);
                  if (current >= sourceDateTime)
                    break;
                  if (current.TimeOfDay > tradeTimeSpan.stop.TimeOfDay || current.Hour == 0 && tradeTimeSpan.stop.TimeOfDay.Hours == 23 && tradeTimeSpan.stop.TimeOfDay.Minutes == 59)
                  {
                    if (!overMidnight || beforeStop)
                    {
                      beforeStop = false;
                      if (spanIndex < tradeTimeSpans.Count - 1)
                      {
                        ++spanIndex;
                        tradeTimeSpan = tradeTimeSpans[spanIndex];
                        if (tradeTimeSpan.start.Date > tradeTimeSpans[spanIndex - 1].stop.Date && tradeTimeSpan.start.TimeOfDay < tradeTimeSpans[spanIndex - 1].stop.TimeOfDay && current.Hour != 0)
                          current = DrawLineCommon.AddOneDay(current);
                        current = new DateTime(current.Year, current.Month, current.Day, tradeTimeSpan.start.Hour, tradeTimeSpan.start.Minute, tradeTimeSpan.start.Second);
                        --index;
                        overMidnight = tradeTimeSpan.stop.Date > tradeTimeSpan.start.Date;
                      }
                      else
                      {
                        spanIndex = 0;
                        tradeTimeSpan = tradeTimeSpans[spanIndex];
                        overMidnight = tradeTimeSpan.stop.Date > tradeTimeSpan.start.Date;
                        if (this.CloseTime.Date == this.OpenTime.Date)
                          current = DrawLineCommon.AddOneDay(current);
                        current = new DateTime(current.Year, current.Month, current.Day, tradeTimeSpan.start.Hour, tradeTimeSpan.start.Minute, tradeTimeSpan.start.Second);
                        if (periodID - 12288 > 1)
                        {
                          if ((index != 0 || periodRangeCount <= 1) && periodRangeCount != 1)
                            break;
                          --count;
                          break;
                        }
                        ++count;
                      }
                    }
                  }
                  else
                    beforeStop = true;
                }
                ++count;
              }
              break;
            }
          }
        }
      }
      return count;
    }

    /// <summary>
    /// Only a line that is still being created or dragged is removed. Finished lines stay. The tool
    /// and popups are reset even if no selected line is found.
    /// </summary>
    public void RemoveUnfinishedLine()
    {
      if (this.GraphicsList.Count == 0 || this.Containers == null || !this.CurrentCanvas.IsVisible)
        return;
      if (IsDrawing(this.CurrentState))
      {
        foreach (GraphicsBase graphics in this.GraphicsList)
        {
          if (graphics.IsSelected)
          {
            // Removing inside foreach is safe only because the loop breaks right after.
            this.GraphicsList.Remove(graphics);
            this.RefreshDrawing();
            break;
          }
        }
        this.CurrentState = DrawLineState.None;
        this.HideDrawlineLineTipPopup();
        DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
        DrawlineManager.GetInstance().UnCheckZiZhuButton();
        DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
        AnchorPointValueWindow.GetInstance().HidePointValueWindow();
      }
    }

    /// <summary>
    /// Without candles, the width defaults to 5 and the interval to 2, so one bar step is 7 px.
    /// </summary>
    public double GetStickWidth()
    {
      return this.DataProvider.candleDataCollection == null ? 5.0 : this.DataProvider.candleDataCollection.GetCandleSeriesData().stickWidth;
    }

    public double GetStickInterval()
    {
      return this.DataProvider.candleDataCollection == null ? 2.0 : this.DataProvider.candleDataCollection.GetCandleSeriesData().stickInterval;
    }

    /// <summary>
    /// Magnet snap. The point is moved to the nearest open, high, low or close among the hovered
    /// candle and two neighbours on each side. It is snapped only when one lies within 50 px
    /// (squared distance 2500). Neighbours are clamped at the data edges, so edge candles may be
    /// tested twice.
    /// </summary>
    public Point GetCixiPoint(Point pt)
    {
      if (!this.IsCandle())
        return pt;
      int indexByMouseX = this.DataProvider.candleDataCollection.GetIndexByMouseX(pt.X);
      if (indexByMouseX < 0)
        return pt;
      List<Dictionary<Field, FieldValue>> list = this.DataProvider.candleDataCollection.GetPartialCacheData().Values.ToList<Dictionary<Field, FieldValue>>();
      if (list.Count == 0)
        return pt;
      Dictionary<Field, FieldValue> candlePt1 = list[indexByMouseX];
      // The candle list is assumed to be in the same order as the indices returned by
      // GetIndexByMouseX.
      Dictionary<Field, FieldValue> candlePt2 = list[indexByMouseX - 1 >= 0 ? indexByMouseX - 1 : 0];
      Dictionary<Field, FieldValue> candlePt3 = list[indexByMouseX - 2 >= 0 ? indexByMouseX - 2 : 0];
      Dictionary<Field, FieldValue> candlePt4 = list[indexByMouseX + 1 < list.Count ? indexByMouseX + 1 : list.Count - 1];
      Dictionary<Field, FieldValue> candlePt5 = list[indexByMouseX + 2 < list.Count ? indexByMouseX + 2 : list.Count - 1];
      double yValue1 = 0.0;
      double yValue2 = 0.0;
      double yValue3 = 0.0;
      double yValue4 = 0.0;
      double yValue5 = 0.0;
      double mouseXbyIndex1 = this.DataProvider.candleDataCollection.GetMouseXByIndex(indexByMouseX);
      double minDistance1 = this.GetMinDistance(pt, candlePt1, mouseXbyIndex1, ref yValue1);
      double mouseXbyIndex2 = this.DataProvider.candleDataCollection.GetMouseXByIndex(indexByMouseX - 1 >= 0 ? indexByMouseX - 1 : 0);
      double minDistance2 = this.GetMinDistance(pt, candlePt2, mouseXbyIndex2, ref yValue2);
      double mouseXbyIndex3 = this.DataProvider.candleDataCollection.GetMouseXByIndex(indexByMouseX - 2 >= 0 ? indexByMouseX - 2 : 0);
      double minDistance3 = this.GetMinDistance(pt, candlePt3, mouseXbyIndex3, ref yValue3);
      double mouseXbyIndex4 = this.DataProvider.candleDataCollection.GetMouseXByIndex(indexByMouseX + 1 < list.Count ? indexByMouseX + 1 : list.Count - 1);
      double minDistance4 = this.GetMinDistance(pt, candlePt4, mouseXbyIndex4, ref yValue4);
      double mouseXbyIndex5 = this.DataProvider.candleDataCollection.GetMouseXByIndex(indexByMouseX + 2 < list.Count ? indexByMouseX + 2 : list.Count - 1);
      double minDistance5 = this.GetMinDistance(pt, candlePt5, mouseXbyIndex5, ref yValue5);
      if (minDistance1 > 2500.0 && minDistance2 > 2500.0 && minDistance4 > 2500.0 && minDistance3 > 2500.0 && minDistance5 > 2500.0)
        return pt;
      double x;
      double y;
      if (minDistance1 <= minDistance2 && minDistance1 <= minDistance3 && minDistance1 <= minDistance4 && minDistance1 <= minDistance5)
      {
        x = mouseXbyIndex1;
        y = yValue1;
      }
      else if (minDistance2 <= minDistance1 && minDistance2 <= minDistance3 && minDistance2 <= minDistance4 && minDistance2 <= minDistance5)
      {
        x = mouseXbyIndex2;
        y = yValue2;
      }
      else if (minDistance3 <= minDistance2 && minDistance3 <= minDistance1 && minDistance3 <= minDistance4 && minDistance3 <= minDistance5)
      {
        x = mouseXbyIndex3;
        y = yValue3;
      }
      else if (minDistance4 <= minDistance1 && minDistance4 <= minDistance2 && minDistance4 <= minDistance3 && minDistance4 <= minDistance5)
      {
        x = mouseXbyIndex4;
        y = yValue4;
      }
      else
      {
        x = mouseXbyIndex5;
        y = yValue5;
      }
      return new Point(x, y);
    }

    public Period GetPeriod()
    {
      if (this.DataProvider.candleDataCollection != null)
        return this.DataProvider.candleDataCollection.KlinePeriod;
      return this.DataProvider.trendDataCollection != null ? Periods.trend : Periods.day;
    }

    /// <summary>
    /// Non-candle charts report 8192. With needCompat set, 20480, 24576 and 28672 are stored as
    /// ID+1. GetCrossPeriodLineVisible undoes this mapping.
    /// </summary>
    public int GetPeriodIntID(bool needCompat)
    {
      int realId = this.IsCandle() ? this.DataProvider.candleDataCollection.KlinePeriod.GetRealId() : 8192;
      if (needCompat)
      {
        switch (realId)
        {
          case 20480:
          case 24576:
          case 28672:
            ++realId;
            break;
        }
      }
      return realId;
    }

    public string GetPeriodID(bool needCompat) => this.GetPeriodIntID(needCompat).ToString();

    public double getYOpenPriceFromPoint(DateTime date)
    {
      if (this.IsCandle())
      {
        double openPriceByDateTime = this.DataProvider.candleDataCollection.GetOpenPriceByDateTime(date);
        if (!double.IsNaN(openPriceByDateTime))
          return openPriceByDateTime;
      }
      return double.NaN;
    }

    public List<DateTime> GetAllCandleDateTimes(
      out double firstScreenPointMouseX,
      out DateTime firstScreenPointDate,
      out int firstScreenPointInAllDataIndex)
    {
      try
      {
        if (this.DataProvider != null && this.DataProvider.candleDataCollection != null)
        {
          List<DateTime> list = this.DataProvider.candleDataCollection.GetAllCandleCacheData().Keys.ToList<DateTime>();
          firstScreenPointMouseX = this.GetMouseXByIndex(0);
          firstScreenPointDate = this.GetDateTimeByIndex(0);
          firstScreenPointInAllDataIndex = list.BinarySearch(firstScreenPointDate);
          return list;
        }
        firstScreenPointMouseX = 0.0;
        firstScreenPointDate = DateTime.MinValue;
        firstScreenPointInAllDataIndex = -1;
        return new List<DateTime>();
      }
      catch
      {
        firstScreenPointMouseX = 0.0;
        firstScreenPointDate = DateTime.MinValue;
        firstScreenPointInAllDataIndex = -1;
        return new List<DateTime>();
      }
    }

    public bool IsCandle()
    {
      return this.DataProvider != null && this.DataProvider.candleDataCollection != null;
    }

    public void RefreshDrawing() => this._drawlineOwnerVisual.DrawAllVisual();

    public void RefreshDrawingWhenChangeColor() => this._drawlineOwnerVisual.DrawAllVisual();

    public void DrawCiXiLine(Point point, bool isMouseDown) => this._ciXiVisual.DrawDashedLine(point, isMouseDown);

    public void ClearCixiLine() => this._ciXiVisual.RenderOpen().Close();

    public void SetCursor(Cursor cursor)
    {
      ChartNotifyHostEventHandler notifyHostEvent = this.NotifyHostEvent;
      if (notifyHostEvent == null)
        return;
      notifyHostEvent(EventType.ChartCursor, this, new CursorArgs(cursor));
    }

    public void ScreenShotToFile(string saveDir, string fileName)
    {
      ChartNotifyHostEventHandler notifyHostEvent = this.NotifyHostEvent;
      if (notifyHostEvent == null)
        return;
      notifyHostEvent(EventType.ChartScreenShot, this, new DrawLineScreenShotArgs(saveDir, fileName));
    }

    public void SetOwnerPeriod(string name, int periodID)
    {
      ChartNotifyHostEventHandler notifyHostEvent = this.NotifyHostEvent;
      if (notifyHostEvent == null)
        return;
      notifyHostEvent(EventType.SetOwnerPeriod, this, new DrawLinePeriodChangedArgs(name, periodID));
    }

    public void SetOwnerSecurity(Security security)
    {
      ChartNotifyHostEventHandler notifyHostEvent = this.NotifyHostEvent;
      if (notifyHostEvent == null)
        return;
      notifyHostEvent(EventType.SetOwnerSecurity, this, new SecurityChangedArgs(security));
    }

    /// <summary>
    /// Replaces any history for this ID with a stack holding only this XML.
    /// </summary>
    public void AddDrawLineXmlToStack(long id, string xml)
    {
      ConcurrentStack<string> concurrentStack = new ConcurrentStack<string>();
      concurrentStack.Push(xml);
      if (this.DrawLineHistoryXml.ContainsKey(id))
        this.DrawLineHistoryXml[id] = concurrentStack;
      else
        this.DrawLineHistoryXml.Add(id, concurrentStack);
    }

    /// <summary>
    /// True when the XML went onto the line's history, false when it started the line's history.
    /// </summary>
    public bool UpdateDrawLineHistoryXml(long id, string xml)
    {
      if (this.DrawLineHistoryXml.ContainsKey(id))
      {
        if (this.DrawLineHistoryXml[id] == null)
          this.DrawLineHistoryXml[id] = new ConcurrentStack<string>();
        this.DrawLineHistoryXml[id].Push(xml);
        return true;
      }
      this.AddDrawLineXmlToStack(id, xml);
      return false;
    }

    /// <summary>
    /// The undo stack holds only IDs. The XML for each ID lives in DrawLineHistoryXml and is popped
    /// there during undo.
    /// </summary>
    public void AddDrawlineOperation(HashSet<long> IDs, OperationType operation)
    {
      OperationUnit operationUnit = new OperationUnit();
      operationUnit.DrawLineIDs = IDs;
      operationUnit.OperationType = operation;
      this.OperationRecord.Push(operationUnit);
    }

    public DateTime GetCloseDateTime(DateTime time)
    {
      if (this.GetPeriod().IsOverDay)
        time = this.CloseTime;
      return time;
    }

    public DateTime GetCorrectCloseTime(DateTime realTime)
    {
      if (realTime.TimeOfDay == TimeSpan.Zero && this.CloseTime != DateTime.MinValue)
      {
        if (this.CloseTime.Date > this.OpenTime.Date && !this.IsKlineRepresentNextDay())
          realTime = realTime.AddDays(1.0);
        realTime = new DateTime(realTime.Date.Year, realTime.Date.Month, realTime.Date.Day, this.CloseTime.Hour, this.CloseTime.Minute, 0);
      }
      return realTime;
    }

    /// <summary>
    /// True when the close time, shifted by the security's time-zone and daylight offset, stays on
    /// the same date, so the candle is taken as stamped with the day that session closes. Also true
    /// when the security or the close time is unknown.
    /// </summary>
    public bool IsKlineRepresentNextDay()
    {
      if (Security.IsNullOrBad(this.CurrentSecurity) || this.CloseTime == DateTime.MinValue)
        return true;
      ConvertTimeArg timeConvertArg = Weldalio.Sdk.Helpers.GetTimeConvertArg(this.CurrentSecurity, false, this.CurrentSecurity);
      int hourOffset = -timeConvertArg.TimeZoneConvert / 3600 + (timeConvertArg.IsDayLightConvert ? 1 : 0) - (-timeConvertArg.TimeZone / 3600 + (timeConvertArg.IsDayLight ? 1 : 0));
      return this.CloseTime.AddHours((double) -hourOffset).Date == this.CloseTime.Date;
    }

    /// <summary>
    /// Future bar times needed to draw a line past the last candle. The count is normally the
    /// number of bar steps up to the plot's right edge. Example: right 800, last bar X 730, step 7
    /// gives 10. A line whose points reach beyond the right edge, last modified on another period,
    /// uses its own right-most point instead.
    /// </summary>
    public List<DateTime> GetFutureCandleDataTime(
      GraphicsBase graphic,
      DateTime latestDateTime,
      int basePointIndex)
    {
      int realId = this.GetPeriod().GetRealId();
      if (realId <= 0)
        return new List<DateTime>();
      double maxKeyPointX = 0.0;
      foreach (Point keyPoint in graphic.KeyPoints)
      {
        if (keyPoint.X > maxKeyPointX)
          maxKeyPointX = keyPoint.X;
      }
      double latestMouseX = this.GetMouseXByDatetime(latestDateTime);
      double right = this.PlotAreaData().GetPlotArea().Right;
      int distance = (int) ((right - latestMouseX) / (this.GetStickInterval() + this.GetStickWidth()));
      if (basePointIndex < 0 || maxKeyPointX <= latestMouseX || maxKeyPointX <= right || graphic.XmlBasePoint == null)
      {
        if (right > latestMouseX)
          return this.GetFutureCandleDataTimeByDistance(latestDateTime, distance);
        return new List<DateTime>();
      }
      if (graphic.PeriodID == realId.ToString() && maxKeyPointX <= right)
        return this.GetFutureCandleDataTimeByDistance(latestDateTime, distance);
      int otherDistance = (int) ((maxKeyPointX - latestMouseX) / (this.GetStickInterval() + this.GetStickWidth()));
      return this.GetFutureCandleDataTimeByDistance(latestDateTime, otherDistance);
    }

    public List<DateTime> GetFutureCandleDataTimeByDistance(DateTime baseDateTime, int distance)
    {
      int realId = this.GetPeriod().GetRealId();
      return distance <= 0 || realId <= 0 ? new List<DateTime>() : this.GetAllFutureDateTimes(baseDateTime, distance, realId);
    }

    // IChartFunction's data collections, read and written through DataProvider as the built chart
    // functions do.
    ITrendOuterDataProvider IChartFunction.trendDataCollection { get => this.DataProvider.trendDataCollection; set => this.DataProvider.trendDataCollection = value; }
    ICandleOuterDataProvider IChartFunction.candleDataCollection { get => this.DataProvider.candleDataCollection; set => this.DataProvider.candleDataCollection = value; }
    ITickOuterDataProvider IChartFunction.tickDataCollection { get => this.DataProvider.tickDataCollection; set => this.DataProvider.tickDataCollection = value; }

    /// <summary>
    /// The chart group's grid: the chart group puts each of its charts in it, so a chart's parent
    /// grid is the group's. A chart that stands in no grid gives the nearest grid above its canvas.
    /// </summary>
    /// <summary>A line is being drawn: the library's states of a gesture in progress.</summary>
    private static bool IsDrawing(DrawLineState state)
    {
      return state == DrawLineState.Drawing || state == DrawLineState.DrawingThirdPoint || state == DrawLineState.DrawingFourthPoint;
    }

    public Grid ChartGrid
    {
      get
      {
        if ((this.Containers as IChart)?.AsFrameworkElement()?.Parent is Grid grid)
          return grid;
        DependencyObject element = this._currentCanvas ?? this.Containers?.GetElementMask()?.AsCanvas();
        while (element != null && !(element is Grid))
          element = System.Windows.Media.VisualTreeHelper.GetParent(element);
        return element as Grid;
      }
    }

    public bool IsContainerExist => this.Containers != null;

    /// <summary>The highest and lowest price of the shown candles; on other charts the Y axis's range.</summary>
    public double MaxPrice => this.IsCandle() ? this.DataProvider.candleDataCollection.maxPrice : this.GetYAxisRange().Item2;

    public double MinPrice => this.IsCandle() ? this.DataProvider.candleDataCollection.minPrice : this.GetYAxisRange().Item1;

    /// <summary>The decimals of the chart's price format ("F2" gives 2).</summary>
    public int Decimals => int.TryParse(this.GetDigit()?.TrimStart('F', 'f'), out int decimals) ? decimals : 0;

    /// <summary>Only candles are adjusted for rights, so only their lines follow the adjustment.</summary>
    public bool IsEnableFuquan => this.IsCandle();

    /// <summary>The candle chart's Y axis drawn upside down (the main chart's or the deputy charts' setting).</summary>
    public bool KLineAxisOverTurn => this.IsCandle() && (this.IsDeputyChart ? Weldalio.Sdk.ChartConfigManager.ChartShowConfig.KLineDeputyAxisOverTurn : Weldalio.Sdk.ChartConfigManager.ChartShowConfig.KLineAxisOverTurn);

    /// <summary>The times of all cached candles, or of the cached trend.</summary>
    public List<DateTime> AllDateTimes
    {
      get
      {
        if (this.IsCandle())
          return this.DataProvider.candleDataCollection.GetAllCandleCacheData().Keys.ToList<DateTime>();
        return this.DataProvider?.trendDataCollection?.GetAllTrendCacheData() ?? new List<DateTime>();
      }
    }

    public Rect GetPlotArea() => this.PlotAreaData().GetPlotArea();

    public DateTime GetDatetimeByIndex(int index) => this.GetDateTimeByIndex(index);

    public double GetMouseYbyYValue(double price) => this.GetMouseYbyYValue(price, out double pointY) ? pointY : double.NaN;

    /// <summary>The range of the pane's Y axis (the indicator's on a deputy chart).</summary>
    public (double, double) GetYAxisRange()
    {
      NumericAxis axis = this.DataProvider.indicatorCollection != null ? this.DataProvider.indicatorCollection.GetYAxis() : this.DataProvider.CurDataCollection?.GetYAxis();
      double min = 0.0;
      double max = 0.0;
      axis?.GetRange(out min, out max);
      return (min, max);
    }

    /// <summary>The scales of the trend's time axis (a trend chart spreads its plot over them).</summary>
    public int GetXAxisScalesCount() => this.DataProvider.trendDataCollection?.XAxisDataHandler.GetScalesCount() ?? this.GetXAxisCount();

    /// <summary>The security's price step, fetched with its trade times (GetSecurityTradeInfoAsync).</summary>
    public double GetPriceStep() => this._priceStep;

    public RightArgs GetRightArgs() => this.IsCandle() ? this.DataProvider.candleDataCollection.GetRightArgs() : new RightArgs();

    /// <summary>The days a trend chart shows together; a candle chart shows none.</summary>
    public int GetGlobalMultipleTrendCount() => this.DataProvider?.trendDataCollection?.GetGlobalMultipleTrendCount() ?? 0;

    /// <summary>The times of the first and last candle on the screen.</summary>
    public (DateTime?, DateTime?) GetCurrentScreenTimeRanage()
    {
      if (!this.IsCandle())
        return (null, null);
      SortedDictionary<DateTime, Dictionary<Field, FieldValue>> candles = this.DataProvider.candleDataCollection.GetAllCandleCacheData(out int beginIndex, out int endIndex);
      if (beginIndex < 0 || endIndex < beginIndex || endIndex >= candles.Count)
        return (null, null);
      return (candles.Keys.ElementAt(beginIndex), candles.Keys.ElementAt(endIndex));
    }

    public ICandleCacheData GetAllCandleCacheData() => new CandleCacheData(this.IsCandle() ? this.DataProvider.candleDataCollection.GetAllCandleCacheData() : new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>());

    public ITrendCacheData GetCachedTrendRepliedData() => new TrendCacheData(this.DataProvider?.trendDataCollection?.GetCachedTrendRepliedData());

    public IReadOnlyList<Tuple<DateTime, Dictionary<QuoteField, object>>> GetAllTrendCacheData()
    {
      TrendCacheData trend = new TrendCacheData(this.DataProvider?.trendDataCollection?.GetCachedTrendRepliedData());
      List<Tuple<DateTime, Dictionary<QuoteField, object>>> rows = new List<Tuple<DateTime, Dictionary<QuoteField, object>>>();
      for (int index = 0; index < trend.Totoal; ++index)
      {
        (DateTime time, Dictionary<QuoteField, object> values) = trend.GetCacheValueData(index);
        rows.Add(Tuple.Create(time, values));
      }
      return rows;
    }

    /// <summary>A line's dash kind as the chart settings draw it (0 solid, 1 dashed, 2 dotted).</summary>
    public DashStyle GetDashStyle(int dashLineType) => Weldalio.Sdk.ChartConfigManager.GetDashStyle(dashLineType);

    public RenderTargetBitmap ScreenShot { get; set; }

    /// <summary>Takes a picture of the chart group (the drawing share sends it with the lines).</summary>
    public void NotifyScreenShot()
    {
      Grid grid = this.ChartGrid;
      if (grid == null || grid.ActualWidth <= 0.0 || grid.ActualHeight <= 0.0)
      {
        this.ScreenShot = null;
        return;
      }
      RenderTargetBitmap bitmap = new RenderTargetBitmap((int) Math.Ceiling(grid.ActualWidth), (int) Math.Ceiling(grid.ActualHeight), 96.0, 96.0, PixelFormats.Pbgra32);
      bitmap.Render(grid);
      this.ScreenShot = bitmap;
    }

    /// <summary>
    /// A stored support/pressure (98) or golden-section (99) line keeps its two prices in its points:
    /// its lines are placed again at those prices across the plot.
    /// </summary>
    public void ResetIntelligenceLine(GraphicsBase graphics, ToolType toolType)
    {
      if (graphics.XmlPointData.Count < 2)
        return;
      double firstPrice = graphics.XmlPointData[0].Price;
      double secondPrice = graphics.XmlPointData[1].Price;
      double left = this.GetPlotArea().Left;
      Point first = new Point(left, this.GetMouseYbyYValue(firstPrice));
      Point second = new Point(left, this.GetMouseYbyYValue(secondPrice));
      if (toolType == ToolType.IWC_Press_line && graphics is GraphicsChengyaAnalysis pressLine)
        pressLine.ResetPoints(first, second, firstPrice, secondPrice);
      else if (toolType == ToolType.IWC_Gold_line && graphics is GraphicsGoldenAnalysis goldenLine)
        goldenLine.ResetPoints(first, second, firstPrice, secondPrice);
    }

    /// <summary>A text line's content passes the content check of text lines before it is kept.</summary>
    public Task<bool> ContentSecurityTipAsync(string content, TextBox textBox, (int, int) tipOffset)
    {
      return Weldalio.Sdk.ContentSecurity.ContentSecurityTip.ContentSecurityTipAsync(Weldalio.Sdk.ContentSecurity.SecurityAppId.TextBasedLineDraw, content, textBox, (tipOffset.Item1, tipOffset.Item2));
    }

    /// <summary>
    /// Draws one line of the tool's kind through the given points (time and price each), with the
    /// points' colour and text, and saves it; the result names it by its interaction id.
    /// </summary>
    public Task<DrawLineResult> AddDrawLineAsync(ToolType type, List<LinePointItem> points, int lineThickness, int dashLineType)
    {
      DrawLineResult result = new DrawLineResult();
      DrawLineItemResult item = new DrawLineItemResult();
      result.Results.Add(item);
      GraphicsBase graphics = HelperFunctions.CreateGraphicsById((int) type);
      if (graphics == null || points == null || points.Count == 0)
      {
        item.ErrorType = "UnsupportedType";
        item.Message = $"不支持的画线类型: {type}";
        return Task.FromResult(result);
      }
      List<Point> keyPoints = new List<Point>();
      foreach (LinePointItem point in points)
      {
        double x = this.GetMouseXByDatetime(point.Time, true);
        double y = this.GetMouseYbyYValue(point.ListData.Count > 0 ? point.ListData[0] : double.NaN);
        if (double.IsNaN(x) || double.IsNaN(y))
        {
          item.ErrorType = "PointOutOfChart";
          item.Message = $"画线点不在图表上: {point.Time:yyyy-MM-dd HH:mm}";
          return Task.FromResult(result);
        }
        keyPoints.Add(new Point(x, y));
      }
      LinePointItem firstPoint = points[0];
      graphics.ChartFunction = this;
      graphics.LineThickness = lineThickness;
      graphics.DashLineType = dashLineType;
      if (!string.IsNullOrEmpty(firstPoint.Color))
        graphics.LineBrushKey = firstPoint.Color;
      if (graphics is IGraphicsTextBase && !string.IsNullOrEmpty(firstPoint.Text))
        graphics.TextContent = firstPoint.Text;
      graphics.KeyPoints = keyPoints;
      graphics.ReSetKeyPoints();
      graphics.KeyPointToXmlPoint(-1);
      this.GraphicsList.Add(graphics);
      this.RefreshDrawing();
      DrawlineCloudStorageManager.GetInstance().SaveDataToXml(this, true, true, true);
      item.IsSuccess = true;
      item.LineId = graphics.McpInteractionId;
      item.Message = graphics.Name;
      return Task.FromResult(result);
    }

    /// <summary>Deletes the lines of the given kind's name (such as 水平线); false when none is drawn.</summary>
    public bool DeleteDrawLineAsync(string name)
    {
      bool found = false;
      foreach (GraphicsBase graphics in this.GraphicsList)
      {
        graphics.IsSelected = graphics.Name == name;
        found |= graphics.IsSelected;
      }
      return found && this.DeleteGraphics(false);
    }

    /// <summary>The deputy pane's Y of a value: its axis's ratio of the value over the plot's height.</summary>
    private double GetIndicatorMouseY(double value)
    {
      Rect plotArea = this.PlotAreaData().GetPlotArea();
      return plotArea.Top + (1.0 - this.DataProvider.indicatorCollection.GetYAxis().ConvertValueToRatio(value)) * this.PlotAreaData().PlotAreaHeight;
    }

    /// <summary>The chart's candle cache in the draw-line library's form (values by quote field).</summary>
    private sealed class CandleCacheData : ICandleCacheData
    {
      private readonly SortedDictionary<DateTime, Dictionary<Field, FieldValue>> _candles;

      public CandleCacheData(SortedDictionary<DateTime, Dictionary<Field, FieldValue>> candles) => this._candles = candles;

      public int Totoal => this._candles.Count;

      public List<DateTime> GetTimes() => this._candles.Keys.ToList<DateTime>();

      public Tuple<DateTime, Dictionary<QuoteField, object>> GetCacheValueData(int index)
      {
        KeyValuePair<DateTime, Dictionary<Field, FieldValue>> candle = this._candles.ElementAt(index);
        return Tuple.Create(candle.Key, ToQuoteValues(candle.Value));
      }

      public double GetLastValue(QuoteField field)
      {
        if (this._candles.Count == 0 || !this._candles.Values.Last().TryGetValue(field, out FieldValue value))
          return double.NaN;
        return value.ValueAsDouble();
      }

      public bool GetKlineData(DateTime time, out double high, out double open, out double low, out double close)
      {
        bool found = this.GetKlineData(time, QuoteFields.high, out high);
        found &= this.GetKlineData(time, QuoteFields.open, out open);
        found &= this.GetKlineData(time, QuoteFields.low, out low);
        found &= this.GetKlineData(time, QuoteFields.close, out close);
        return found;
      }

      public bool GetKlineData(DateTime time, QuoteField field, out double value)
      {
        value = double.NaN;
        if (!this._candles.TryGetValue(time, out Dictionary<Field, FieldValue> candle) || !candle.TryGetValue(field, out FieldValue fieldValue))
          return false;
        value = fieldValue.ValueAsDouble();
        return !double.IsNaN(value);
      }
    }

    /// <summary>The chart's trend rows in the draw-line library's form.</summary>
    private sealed class TrendCacheData : ITrendCacheData
    {
      private readonly List<TrendReplyDataItem> _rows;

      public TrendCacheData(TrendReplyData trend) => this._rows = trend?.data ?? new List<TrendReplyDataItem>();

      public int Totoal => this._rows.Count;

      public (DateTime finalDateTime, Dictionary<QuoteField, object> values) GetCacheValueData(int index)
      {
        TrendReplyDataItem row = this._rows[index];
        return (row.date_time, row.field_values.ToDictionary(it => it.Key, it => it.Value.value));
      }
    }

    private static Dictionary<QuoteField, object> ToQuoteValues(Dictionary<Field, FieldValue> values)
    {
      Dictionary<QuoteField, object> quoteValues = new Dictionary<QuoteField, object>();
      foreach (KeyValuePair<Field, FieldValue> value in values)
      {
        if (value.Key is QuoteField quoteField)
          quoteValues[quoteField] = value.Value.value;
      }
      return quoteValues;
    }
  }
}
