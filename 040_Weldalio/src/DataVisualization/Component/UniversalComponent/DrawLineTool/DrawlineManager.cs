/*
 * Keeps one process-wide registry of chart drawing surfaces and drawing-tool controls, and applies
 * tool-wide actions across all of them: tool type, visibility, continue mode, button sync, bulk
 * delete and sharing. The private constructor loads the custom tool list and saved button states,
 * then merges the control resource dictionary into the running WPF application, so the first touch
 * of the class needs Application.Current. Controls register through AddDrawlineControl, which also
 * hooks their visibility so that hiding one resets the tool to Pointer. Bulk delete and share both
 * start from CurrentFunc and widen to related charts before calling cloud storage or the share
 * service.
 */
using ToolSet = Weldalio.Measurablity.ToolSet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Sdk.Util;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml;
using Weldalio.DrawLineLib;
using Weldalio.DrawLineLib.Util;
using Weldalio.DrawLineLib.Graphics;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.DataVisualization.Interface;
using System.Threading.Tasks;
using Weldalio.DataVisualization.Component.UniversalComponent.Util;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Util;
using JsonHelper = Weldalio.Util.JsonHelper;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public class DrawlineManager
    {
        /// <summary>
        /// Created eagerly with the type, so the constructor's config loading and resource merge
        /// run on the first access to any static member.
        /// </summary>
        private static DrawlineManager instance = new DrawlineManager();

        /// <summary>
        /// Backing field for DrawlineShare, filled on first read.
        /// </summary>
        private IDrawlineShare _drawlineShare;

        /// <summary>
        /// Largest number of lines DeleteAllDrawline packs into one cloud delete request; a single
        /// chart with more unlocked lines than this is deleted on its own through
        /// DrawLineActions.DeleteLines.
        /// </summary>
        public static int DrawlineRequestBatchSize => 299;

        public static int DrawlineDownloadBatchSize => 1999;

        /// <summary>
        /// Every chart function the tool manages; the ToolType setter pushes the new tool to each,
        /// and the show, hide, delete, continue and share paths scan this list.
        /// </summary>
        public List<IDrawLineChartFunction> DrawLineChartFunctions = new List<IDrawLineChartFunction>();

        /// <summary>
        /// Filled through AddDrawlineControl and RemoveDrawlineControl; the ButtonDisplayChanged
        /// and DrawlineVisibleChanged branches of DrawlineContorlStateSync cast each entry to
        /// DrawlineControl in their foreach, so entries are expected to be that concrete type.
        /// </summary>
        public List<IDrawlineControl> DrawLineControls = new List<IDrawlineControl>();

        public bool IsSelectedMoving { get; set; }

        /// <summary>
        /// Raised to true by LoadDrawlineToolBtnState when the cixi profile value reads "true";
        /// nothing in this class lowers it again.
        /// </summary>
        public bool IsCixiState { get; set; }

        /// <summary>
        /// Raised to true by LoadDrawlineToolBtnState when the crossperioddrawline profile value
        /// reads "true".
        /// </summary>
        public bool EnableCrossPeriodDrawline { get; set; } = false;

        /// <summary>
        /// Lowered by the config value "hide" and by HideAllDrawlines, raised by ShowAllDrawlines.
        /// </summary>
        public bool IsVisibleState { get; set; } = true;

        /// <summary>
        /// Updated by SetDrawlineContinue only after the button sync has run, and raised from
        /// config in LoadDrawlineToolBtnState.
        /// </summary>
        public bool IsContinueState { get; set; }

        public string ProductName { get; set; } = "jalsavan-pc-voyage";

        public string Version { get; set; } = string.Empty;

        public bool IsFixed { get; set; } = true;

        /// <summary>
        /// Chart function that DeleteAllDrawline, GetAllChartRemoveGraphics and sharing act on;
        /// GetShareableCharts may replace it with the first matching candidate chart.
        /// </summary>
        public IDrawLineChartFunction CurrentFunc { get; set;}

        public IDrawlineShare DrawlineShare 
        {
            get
            {
                if(_drawlineShare == null)
                {
                    // Resolved from the DrawLineControler container on first use and cached; if
                    // resolution yields null, the next read tries again.
                    _drawlineShare = DrawLineControler.Current.Resolve<IDrawlineShare>();
                }
                return _drawlineShare;
            }
        }

        private ToolType _toolType;
        public ToolType ToolType
        {
            get
            {
                return _toolType;
            }
            set
            {
                // Only a real change has effects, so setting the same tool twice does not
                // re-notify the chart functions.
                if (_toolType != value)
                {
                    _toolType = value;
                    // Pointer maps the global chart function to None; any other tool maps it to
                    // Drawline, so a drawing tool switches the chart into drawing mode.
                    ChartFunctionManager.GetInstance().CurrentChartFuntion = _toolType == ToolType.Pointer? ChartFunctionManager.ChartFunctionName.None : ChartFunctionManager.ChartFunctionName.Drawline;
                    DrawLineChartFunctions.ForEach(item => { item.CurrentToolType = _toolType; });
                }
            }
        }

        public Action<bool> OnAutoCheckBoxChecked { get; set;}

        public static DrawlineManager GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Created on first read of DrawLineHttpHelper and reused for every later read.
        /// </summary>
        DrawLineHttpHelper _drawlineHttpHelper;
        /// <summary>
        /// 画线工具http 助力类
        /// </summary>
        public IDrawLineHttpHelper DrawLineHttpHelper
        {
            get
            {
                if (_drawlineHttpHelper == null)
                {
                    _drawlineHttpHelper = new DrawLineHttpHelper();
                }
                return _drawlineHttpHelper;
            }
        }

        /// <summary>
        /// Order matters: the custom tool list is loaded before button states are read, and the
        /// resource dictionary is merged last.
        /// </summary>
        private DrawlineManager()
        {
            DrawlineConfigSetting.LoadCustomDrawlineToolList();
            LoadDrawlineToolBtnState();
            // Adds the DrawLineLib control resources to the application-wide dictionaries so that
            // styles used by the drawing controls can be found.
            System.Windows.Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://Application:,,,/Weldalio.DrawLineLib;component/DrawLineTool/DrawLineResources/DrawLineControlResources.xaml") });
        }

        /// <summary>
        /// Attached by AddDrawlineControl to every registered FrameworkElement; it acts only when a
        /// DrawlineControl becomes invisible, then returns the tool to Pointer and unchecks the sub
        /// buttons in every control.
        /// </summary>
        void DrawLineTool_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var item = sender as DrawlineControl;
            if (item != null && !item.IsVisible)
            {
                ToolType = ToolType.Pointer;
                UnCheckZiZhuButton();
            }
        }

        /// <summary>
        /// 加载画线工具 按钮显示状态
        /// </summary>
        public void LoadDrawlineToolBtnState()
        {
            // Each profile value is lower-cased before comparing, so "True" and "TRUE" also match;
            // flags are only raised here, so a second call cannot turn one off.
            if (DrawlineConfigSetting.GetInitProfile(DrawlineConfigNames.cixi.ToString()).ToLower() == "true")
            {
                IsCixiState = true;
            }
            if (DrawlineConfigSetting.GetInitProfile(DrawlineConfigNames.crossperioddrawline.ToString()).ToLower() == "true")
            {
                EnableCrossPeriodDrawline = true;
            }
            if (DrawlineConfigSetting.GetInitProfile(DrawlineConfigNames.lianxu.ToString()).ToLower() == "true")
            {
                IsContinueState = true;
            }
            // Unlike the other settings, visibility is switched off by the value "hide" rather
            // than switched on by "true".
            if (DrawlineConfigSetting.GetInitProfile(DrawlineConfigNames.visible.ToString()).ToLower() == "hide")
            {
                IsVisibleState = false;
            }
        }


        /// <summary>
        /// The same sync with its values in one args object, as 063's measuring tool calls it.
        /// </summary>
        public void DrawlineContorlStateSync(DrawlineControlStateChartEventArgs args) => DrawlineContorlStateSync(args.DrawlineButtonStateType, args.IsVisible, args.SelectedButtonName, args.IsChecked, args.DrawlineControl);

        /// <summary>
        /// 画线控件状态同步
        /// </summary>
        /// <param name="drawlineButtonStateType"></param>
        /// <param name="isVisible"></param>
        public void DrawlineContorlStateSync(DrawlineControlStateType drawlineButtonStateType, bool isVisible = false, string selectedButtonName = "", bool isChecked = false, object drawlineControl = null)
        {
            // Values other than the three handled cases return without touching any control.
            switch (drawlineButtonStateType)
            {
                case DrawlineControlStateType.ButtonDisplayChanged:
                    {
                        foreach (DrawlineControl item in DrawLineControls)
                        {
                            // The control that raised the display change is passed in and skipped,
                            // so only the other controls reload their custom selected line
                            // buttons.
                            if (item != drawlineControl)
                            {
                                item.LoadCutsomSelectedLineButton();
                            }
                        }
                    }
                    break;
                case DrawlineControlStateType.SelectedChanged:
                    {
                        // In each DrawlineControl, the first button in each of the two lists whose
                        // Name equals selectedButtonName takes isChecked; the break stops the
                        // search after one match per list. SetDrawlineContinue uses this with the
                        // lianxu name.
                        foreach (var item in DrawLineControls)
                        {
                            var control = item as DrawlineControl;
                            if (control != null)
                            {
                                foreach (var button in control.BtnZiZhuList)
                                {
                                    if (button.Name == selectedButtonName)
                                    {
                                        button.IsChecked = isChecked;
                                        break;
                                    }
                                }
                                foreach (var button in control.BtnToolBarList)
                                {
                                    if (button.Name == selectedButtonName)
                                    {
                                        button.IsChecked = isChecked;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    break;
                case DrawlineControlStateType.DrawlineVisibleChanged:
                    {
                        foreach (DrawlineControl item in DrawLineControls)
                        {
                            if (item != null)
                            {
                                var control = item as DrawlineControl;
                                // When isVisible is true, the element named hide is shown and the
                                // element named visible collapsed; false swaps them, so exactly
                                // one of the pair is shown.
                                if (isVisible)
                                {
                                    control.hide.Visibility = Visibility.Visible;
                                    control.visible.Visibility = Visibility.Collapsed;
                                }
                                else
                                {
                                    control.hide.Visibility = Visibility.Collapsed;
                                    control.visible.Visibility = Visibility.Visible;
                                }
                            }
                        }
                    }
                    break;
                default:
                    return;

            }
        }


        /// <summary>
        /// 添加画线控件到集合
        /// </summary>
        /// <param name="drawlineControl"></param>
        public void AddDrawlineControl(IDrawlineControl drawlineControl)
        {
            // The Contains check stops duplicate entries and stops the visibility handler being
            // attached twice.
            if (!DrawLineControls.Contains(drawlineControl))
            {
                DrawLineControls.Add(drawlineControl);
                var control = drawlineControl as FrameworkElement;
                if (control != null)
                {
                    control.IsVisibleChanged += new DependencyPropertyChangedEventHandler(DrawLineTool_IsVisibleChanged);
                }
            }
        }

        /// <summary>
        /// 删除画线控件从集合
        /// </summary>
        /// <param name="drawlineControl"></param>
        public void RemoveDrawlineControl(IDrawlineControl drawlineControl)
        {
            if (DrawLineControls.Contains(drawlineControl))
            {
                DrawLineControls.Remove(drawlineControl);
                var control = drawlineControl as FrameworkElement;
                if (control != null)
                {
                    // A new delegate instance can still detach the handler, since delegates
                    // compare equal when their target and method match.
                    control.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(DrawLineTool_IsVisibleChanged);
                }
            }
        }

        /// <summary>
        /// 反选其他图形选中状态
        /// </summary>
        public void UnselectedOtherGraphics(IDrawLineChartFunction chartFunction)
        {
            // Charts whose canvas is null or not visible keep their selection, as does the chart
            // passed in.
            foreach (IDrawLineChartFunction fun in DrawLineChartFunctions)
            {
                if (fun != chartFunction && fun.CurrentCanvas != null && fun.CurrentCanvas.IsVisible)
                {
                    fun.GraphicsList.ForEach(g => { g.IsSelected = false; });
                }
            }

        }

        /// <summary>
        /// 反选其他子按钮选中状态
        /// </summary>
        public void UnCheckZiZhuButton(string exceptBtnName = "")
        {
            foreach (IDrawlineControl control in DrawLineControls)
            {
                control.UnCheckZiZhuButton(exceptBtnName);
            }
        }

        /// <summary>
        /// 显示所有可见画线
        /// </summary>
        public void ShowAllDrawlines()
        {
            // The flag is set even when no chart has lines; only charts with at least one graphic
            // and a visible canvas are changed and redrawn.
            IsVisibleState = true;
            foreach (IDrawLineChartFunction fun in DrawLineChartFunctions)
            {
                if (fun.GraphicsList.Count > 0 && fun.CurrentCanvas.IsVisible)
                {
                    foreach (GraphicsBase g in fun.GraphicsList)
                    {
                        g.IsVisible = true;
                    }
                    fun.RefreshDrawing();
                }
            }
        }

        /// <summary>
        /// 隐藏所有可见画线
        /// </summary>
        public void HideAllDrawlines()
        {
            // Mirrors ShowAllDrawlines: the flag drops first, then every graphic on visible
            // non-empty charts is hidden and each such chart redrawn.
            IsVisibleState = false;
            foreach (IDrawLineChartFunction fun in DrawLineChartFunctions)
            {
                if (fun.GraphicsList.Count > 0 && fun.CurrentCanvas.IsVisible)
                {
                    foreach (GraphicsBase g in fun.GraphicsList)
                    {
                        g.IsVisible = false;
                    }
                    fun.RefreshDrawing();
                }
            }
        }
        
        /// <summary>
        /// 设置画线连续状态
        /// </summary>
        /// <param name="isContinueState"></param>
        public void SetDrawlineContinue(bool isContinueState)
        {
            // Leaving continue mode cancels work in progress: Pointer tool, unfinished lines
            // dropped and selection cleared on visible charts, sub buttons unchecked, every
            // chart's state reset to None, and hover toolbar and anchor value window hidden.
            if (!isContinueState)
            {
                ToolType = ToolType.Pointer;
                foreach (IDrawLineChartFunction fun in DrawLineChartFunctions)
                {
                    if (fun.CurrentCanvas.IsVisible)
                    {
                        fun.RemoveUnfinishedLine();
                        fun.GraphicsList.ForEach(item => { item.IsSelected = false; });
                    }
                }
                UnCheckZiZhuButton();
                DrawLineChartFunctions.ForEach(fun => { fun.CurrentState = DrawLineState.None; });
                DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                AnchorPointValueWindow.GetInstance().HidePointValueWindow();
            }
            // In both modes the lianxu button's checked state is mirrored across all controls
            // before the flag is stored.
            DrawlineContorlStateSync(DrawlineControlStateType.SelectedChanged, false, DrawlineConfigNames.lianxu.ToString(), isContinueState);
            IsContinueState = isContinueState;
        }

        /// <summary>
        /// 删除整周期画线
        /// </summary>
        public void DeleteAllDrawline()
        {
            // Deleting needs a current chart with a visible canvas; otherwise only the prompt is
            // shown below and its answer is ignored.
            if (CurrentFunc != null && CurrentFunc.CurrentCanvas != null && CurrentFunc.CurrentCanvas.IsVisible)
            {
                Security currentSecurity = CurrentFunc.CurrentSecurity;
                Period currentPeriod = CurrentFunc.GetPeriod();
                var removeDrawlines = new Dictionary<IDrawLineChartFunction, List<GraphicsBase>>();
                var containCrossLine = false;
                var containLockedLine = false;
                foreach (IDrawLineChartFunction fun in DrawLineChartFunctions)
                {
                    // && binds tighter than ||, so a chart qualifies when it is the current one or
                    // shares both security and period with it.
                    if (fun == CurrentFunc || fun.CurrentSecurity == currentSecurity && fun.GetPeriod() == currentPeriod)
                    {
                        var lines = new List<GraphicsBase>();
                        foreach (GraphicsBase g in fun.GraphicsList)
                        {
                            // Locked lines are never queued for removal; they only set
                            // containLockedLine so a tip can follow.
                            if (!g.Locked)
                            {
                                if (g.IsCrossPeriodLine)
                                {
                                    containCrossLine = true;
                                }
                                lines.Add(g);
                            }
                            else
                            {
                                containLockedLine = true;
                            }
                        }
                        if (lines.Count > 0)
                        {
                            removeDrawlines.Add(fun, lines);
                        }
                    }
                }
                // Any unlocked cross-period line switches the prompt to the all-periods text; the
                // result is true only when the dialog confirms.
                var result = containCrossLine ? ShowDeleteLineNotify(textKey: "aipc_drawline_tip_remove_all_periods") : ShowDeleteLineNotify("aipc_drawline_tip_remove_all");
                if (result)
                {
                    // The unlock tip is shown after confirmation even when every matching line was
                    // locked and nothing is deleted.
                    if (containLockedLine)
                    {
                        ShowUnlockTipBox("aipc_tip_drawline_unlock", "");
                    }
                    if (removeDrawlines.Count > 0)
                    {
                        string market = CurrentFunc.CurrentSecurity.Market.ToString();
                        string code = CurrentFunc.CurrentSecurity.Code.ToString();
                        string period = CurrentFunc.GetPeriodID(true);
                        //get removed information and send request
                        var sendDrawLine = new Dictionary<IDrawLineChartFunction, List<GraphicsBase>>();
                        int removeCount = 0;
                        foreach (var funPair in removeDrawlines)
                        {
                            // Each affected chart's operation record and history XML are cleared
                            // before its lines are sent.
                            funPair.Key.OperationRecord.Clear();
                            funPair.Key.DrawLineHistoryXml.Clear();
                            // Worked batching with a limit of 299 and chart sizes 100, 250, 400,
                            // 50: 100 is queued; 250 would make 350, so {100} is sent and 250
                            // starts a new batch; 400 is deleted alone here; 250+50 makes 300, so
                            // {250} is sent and 50 starts a batch, which the final send after the
                            // loop delivers.
                            if (funPair.Value.Count > DrawlineRequestBatchSize)
                            {
                                DrawLineActions.DeleteLines(funPair.Key, funPair.Value, market, code, period, updateOtherChartFunction: false);
                                continue;
                            }

                            if (removeCount + funPair.Value.Count > DrawlineRequestBatchSize)
                            {
                                // The pending batch is copied into its own dictionary and sent,
                                // then the accumulator restarts holding only the current chart's
                                // lines.
                                var batchToSend = new Dictionary<IDrawLineChartFunction, List<GraphicsBase>>();
                                foreach (var fun in sendDrawLine)
                                {
                                    batchToSend.Add(fun.Key, fun.Value);
                                }
                                DrawlineCloudStorageManager.GetInstance().DeleteChartDrawlines(batchToSend, string.Empty, String.Empty, false);
                                sendDrawLine = new Dictionary<IDrawLineChartFunction, List<GraphicsBase>>();
                                removeCount = funPair.Value.Count;
                                sendDrawLine.Add(funPair.Key, funPair.Value);
                                continue;
                            }
                            removeCount += funPair.Value.Count;
                            sendDrawLine.Add(funPair.Key, funPair.Value);
                        }

                        if (sendDrawLine.Count > 0)
                        {
                            DrawlineCloudStorageManager.GetInstance().DeleteChartDrawlines(sendDrawLine, string.Empty, String.Empty, false);
                        }

                        //reload graphics for other charts
                        foreach (IDrawLineChartFunction func in DrawLineChartFunctions)
                        {
                            // Visible charts that had nothing removed are reloaded from storage;
                            // charts with removals are left to the delete calls above.
                            if (!removeDrawlines.ContainsKey(func))
                            {
                                if (func.CurrentCanvas.IsVisible)
                                {
                                    DrawlineCloudStorageManager.GetInstance().LoadGraphicsFromFile(func, false);
                                }
                            }
                        }
                    }
                    //关闭删除按钮
                    UnCheckZiZhuButton();
                    // Only after confirmation: the tool returns to Pointer and the hover toolbar
                    // and anchor value window are hidden.
                    ToolType = ToolType.Pointer;
                    DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                    AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                }
            }
            else
            {
                ShowDeleteLineNotify("aipc_drawline_tip_remove_all");
            }
        }
        /// <summary>
        /// True when pGrid appears among the Grid descendants found under element; a null element
        /// gives false.
        /// </summary>
        private static bool IsChildOfGrid(UIElement element, Grid pGrid)
        {
            return element is not null && Weldalio.Widgets.UIExtension.FindVisualChildren<Grid>(element)?.Contains(pGrid) == true; 
        }

        //获取同板块（同一只股票）的品种列表
        private List<IDrawLineChartFunction> GetAllChartsInGroup(UIElement element)
        {
            // Returns the visible chart functions with a security whose ChartGrid equals the given
            // element; a null element gives an empty list.
            var result = new List<IDrawLineChartFunction>();
            if (element is null) return result;
            foreach (IDrawLineChartFunction fun in DrawLineChartFunctions)
            {
                if (fun.CurrentSecurity != null && fun.CurrentCanvas.IsVisible && fun.ChartGrid.Equals(element))
                {
                    result.Add(fun);
                }
            }
            return result;
        }

        private List<IDrawLineChartFunction>  GetShareableCharts(UIElement element)
        {
            // The current chart is preferred when its grid lies under the clicked element;
            // otherwise the first non-deputy visible chart under it becomes CurrentFunc, and with
            // no candidate an empty list comes back.
            if(CurrentFunc is not null && CurrentFunc.CurrentCanvas.IsVisible && IsChildOfGrid(element,CurrentFunc.ChartGrid))
            {
                return GetAllChartsInGroup(CurrentFunc.ChartGrid);
            }
            var candidates = new List<IDrawLineChartFunction>();
            foreach (IDrawLineChartFunction fun in DrawLineChartFunctions)
            {
                if (fun.CurrentSecurity != null && fun.CurrentCanvas.IsVisible && IsChildOfGrid(element,fun.ChartGrid) && !fun.IsDeputyChart)
                {
                    candidates.Add(fun);
                }
            }
            if (candidates.Count > 0)
            {
                CurrentFunc = candidates.First();
                return GetAllChartsInGroup(CurrentFunc.ChartGrid);
            }
            return new List<IDrawLineChartFunction>();
        }

        /// <summary>
        /// Checks run in order and each failure stops the share: guest account opens the
        /// registration window, failed auth request or disabled sharing shows the auth guide, and
        /// no shareable line shows a prompt.
        /// </summary>
        public async Task ShareDrawline(FrameworkElement element)
        {
            if (DrawLineControler.Current.AccountStorage.IsGuest)
            {
                Business.BusinessServices.Services?.WindowsService?.ShowWechartRegWindow();
                return;
            }

            if (!(await DrawlineShare.DoUserAuthRequest()))
            {
                DrawlineShare.DoUserAuthGuide();
                return;
            }
            if (!DrawlineShare.IsShareEnabled())
            {
                DrawlineShare.DoUserAuthGuide();
                return;
            }
            var chartFuncs = GetShareableCharts(element);
            if (!IsShareableGraphicExisted(chartFuncs))
            {
                DrawlineShare.ShowPrompt("Drawline.NoShareableGraphic", element);
                return;
            }

            // When no time range can be found, the payload is an empty string and the dialog is
            // still opened with it.
            var url = await GetDrawlineShareData(chartFuncs);
            DrawlineShare.OpenShareWebDialog("Drawline.Share", url, 635, 470, element);
        }

        /// <summary>
        /// True at the first chart holding a Shareable graphic and a non-empty indicator ID; an
        /// empty list gives false.
        /// </summary>
        private static bool IsShareableGraphicExisted(List<IDrawLineChartFunction> chartFuncs)
        {
            if(!chartFuncs.Any())
            {
                return false;
            }
            foreach(var func in chartFuncs)
            {
                if (func.GraphicsList.Where(it => it.Shareable).Any() && !String.IsNullOrEmpty(IndicatorKeyHelper.GetInditorID(func.IsCandle(), func.IndicatorKey)))
                {
                    return true;
                }
            }
            return false;
        }

        private async Task<string?> GetDrawlineShareData(List<IDrawLineChartFunction> chartFuncs)
        {
            // The time range is checked first, so with no range there is no screenshot and no line
            // data.
            if(!TryGetStart2EndTime(out string start,out string end))
            {
                return string.Empty;
            }
            Security code = CurrentFunc.CurrentSecurity;
            // MarketNumber takes the market's OldID only when it is positive and is empty
            // otherwise.
            var info = new DrawLineShareInfoModel
            {
                StartTime = start,
                EndTime = end,
                CodeName = await GetSecurityNameAsync(code) ?? String.Empty,
                Code = code.Code.ToString(),
                Market = code.Market.ToString(),
                MarketNumber = code.Market.Info.OldID > 0 ? code.Market.Info.OldID.ToString() : String.Empty,
                Period = CurrentFunc.GetPeriodID(true),
                PeriodName = CurrentFunc.GetPeriod().name
            };
            // After the screenshot request, ScreenShot is read, encoded as PNG base64 and set to
            // null; a null ScreenShot leaves Picture as an empty string.
            CurrentFunc.NotifyScreenShot();

            info.Picture = GetPngImageBase64Str(CurrentFunc.ScreenShot);
            CurrentFunc.ScreenShot = null;
            // Uses the same filter as IsShareableGraphicExisted: charts without shareable graphics
            // or without an indicator ID add nothing.
            foreach (var func in chartFuncs)
            {
                var shareableGraphics = func.GraphicsList.Where(it => it.Shareable);
                var page = IndicatorKeyHelper.GetInditorID(func.IsCandle(), func.IndicatorKey);
                if (!shareableGraphics.Any() || String.IsNullOrEmpty(page)) continue;
                var datas = GetShareDrawlineData(func, page);
                info.Lines.AddRange(datas);
            }
            return JsonHelper.SerializeObjectByModel(info);
        }

        /// <summary>
        /// All shareable graphics of a chart are written as DrawLine elements under one root in a
        /// shared XmlDocument; each element's OuterXml becomes one record carrying the page and the
        /// graphic's ID.
        /// </summary>
        private static List<SharedDrawlineXMLData> GetShareDrawlineData(IDrawLineChartFunction func, string page)
        {
            var datas = new List<SharedDrawlineXMLData>();
            XmlDocument xmlDocument = new XmlDocument();
            var dec = xmlDocument.CreateXmlDeclaration("1.0", "utf-8", "");
            xmlDocument.AppendChild(dec);
            var root = xmlDocument.CreateElement(DrawlineCloudStorageManager.DrawlineDataRoot);
            xmlDocument.AppendChild(root);
            foreach (GraphicsBase graphic in func.GraphicsList)
            {
                if (!graphic.Shareable) continue;
                var data = new SharedDrawlineXMLData
                {
                    Page = page,
                    LineType = graphic.ID
                };
                var ele = xmlDocument.CreateElement(DrawlineConfigNames.DrawLine);
                root.AppendChild(ele);
                // The graphic is deselected before its node is filled, and each graphic gets a
                // fresh empty Stack<long>.
                graphic.IsSelected = false;
                DrawlineCloudStorageManager.SetDrawlineNodeValue(xmlDocument, ele,  graphic, new Stack<long>());
                if (!String.IsNullOrEmpty(ele.OuterXml))
                {
                    data.XmlData = ele.OuterXml;
                    datas.Add(data);
                    // Logs the graphic's runtime type with its XML for each shared line.
                    ToolSet.Current.Logger?.Info($"画线分享{graphic.GetType()} {data.XmlData}");
                }
            }
            return datas;
        }

        /// <summary>
        /// A null bitmap gives an empty string; otherwise a single-frame PNG is encoded into memory
        /// and returned as base64.
        /// </summary>
        private static string GetPngImageBase64Str(RenderTargetBitmap targetBitmap)
        {
            string base64Str = String.Empty;
            if (targetBitmap is null)
            {
                return base64Str;
            }
            var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
            encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(targetBitmap));
            using (System.IO.MemoryStream imageStream = new System.IO.MemoryStream())
            {
                encoder.Save(imageStream);
                base64Str = Convert.ToBase64String(imageStream.ToArray());
            }
            return base64Str;
        }

        /// <summary>
        /// Returns false with both strings empty when no range is found, and formats times as
        /// year-month-day and 24-hour time.
        /// </summary>
        private bool TryGetStart2EndTime(out string startTime,out string endTime)
        {
            bool hasValidTime = false;
            startTime = String.Empty;
            endTime = String.Empty;
            string formatStr = "yyyy-MM-dd HH:mm:ss";
            // Candle charts use the on-screen time range and need both ends; other charts use the
            // cached trend data from index 0 to Totoal - 1, so a cache of 3 entries uses indices 0
            // and 2.
            if (CurrentFunc.IsCandle())
            {
                var time = CurrentFunc.GetCurrentScreenTimeRanage();
                if (time.Item1 is not null && time.Item2 is not null)
                {
                    startTime = time.Item1.Value.ToString(formatStr);
                    endTime = time.Item2.Value.ToString(formatStr);
                    hasValidTime = true;
                }
            }
            else
            {
                var cacheData = CurrentFunc.GetCachedTrendRepliedData();
                if (cacheData is not null && cacheData.Totoal > 0)
                {
                    startTime = cacheData.GetCacheValueData(0).finalDateTime.ToString(formatStr);
                    endTime = cacheData.GetCacheValueData(cacheData.Totoal - 1).finalDateTime.ToString(formatStr);
                    hasValidTime = true;
                }
            }
            return hasValidTime;
        }

        /// <summary>
        /// Asks the cached realtime request for security_name only; an empty reply or one without
        /// this security gives an empty string.
        /// </summary>
        private static async Task<string?> GetSecurityNameAsync(Security? code)
        {
            var data = await DataCenter.Current.RequestRealTimeV2WithCache(new List<Security> { code }, new List<QuoteField> { QuoteFields.security_name });
            RealtimeReplyDataWithCache reply = new(data, 
                new List<QuoteField> { QuoteFields.security_name });
            if(reply.Data.Count == 0 || reply.Data.ContainsKey(code) is false)
            {
                return String.Empty;
            }
            return reply.Data[code][QuoteFields.security_name].ToString();
        }

        public void ShowUnlockTipBox(string textKey, string text)
        {
            // Shows the tip centred on the main window; nothing happens when the services or
            // window service is null.
            Business.BusinessServices.Services?.WindowsService?.TipBoxShow(textKey, text, Application.Current.MainWindow, PlacementMode.Center);
        }

        /// <summary>
        /// Builds a confirmation window from a theme string key; returns false when the window
        /// service is missing or the dialog does not return true.
        /// </summary>
        public bool ShowDeleteLineNotify(string textKey)
        {
            var notifyStyle = new Weldalio.Notification.NotifyWindowStyle();
            notifyStyle.ShowText = Weldalio.UI.Theme.Strings[textKey];
            notifyStyle.LeftText = "aipc_btn_confirm";//"操作";
            notifyStyle.RightText = "aipc_btn_cancel";//"取消";
            notifyStyle.IsMainOnLeft = true;
            notifyStyle.IconKey = "DrawingGroup.About";
            notifyStyle.Height = 150;
            var dialog = Business.BusinessServices.Services?.WindowsService?.MakeNotifyWindow(notifyStyle);
            return dialog?.ShowDialog() ?? false;
        }

        public void UpdateOtherChartLines(IDrawLineChartFunction drawLineChartFunction)
        {
            // Every visible chart other than the given one reloads its graphics from storage;
            // charts with a null or hidden canvas are skipped.
            foreach (IDrawLineChartFunction func in DrawLineChartFunctions)
            {
                if (func != drawLineChartFunction && func.CurrentCanvas != null && func.CurrentCanvas.IsVisible)
                {
                    DrawlineCloudStorageManager.GetInstance().LoadGraphicsFromFile(func, false);
                }
            }
        }

        /// <summary>
        /// 计算点到直线最短距离
        /// </summary>
        /// <param name="point3"></param>
        /// <returns></returns>
        public static double GetMinDistance(double k,Point point1,Point point2, Point point3)
        {
            // k is the caller's slope and point2 only decides the vertical case; otherwise the
            // line is y = kx + b with b taken from point1. Example: k = 1, point1 (0,0), point3
            // (1,0) gives b = 0 and |1 - 0 + 0| / sqrt(2), about 0.707.
            double distance;
            if (point1.X == point2.X)
            {
                distance = Math.Abs(point3.X - point1.X);
            }
            else
            {
                double b = point1.Y - k * point1.X;
                distance = Math.Abs(k * point3.X - point3.Y + b) / Math.Sqrt(k * k + 1);
            }
            return distance;
        }

        /// <summary>
        /// 计算已知圆心与半径的圆与已知直线的交点(位于p0p1上的交点为p)
        /// </summary>
        /// <param name="p0"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static Point GetCircleLineCrossPoint(Point p0, Point p1, Point p2)
        {
            // r is the length p0 to p2 and r1 the length p0 to p1; the result lies r1 from p0 on
            // the line through p0 and p2, away from p2 when p1.X >= p0.X and toward it otherwise.
            // Example: p0 (0,0), p2 (2,0), p1 (3,4) gives r1 = 5 and result (-5,0).
            Point p = new Point();
            double r = Math.Sqrt((p2.X - p0.X) * (p2.X - p0.X) + (p2.Y - p0.Y) * (p2.Y - p0.Y));
            double r1 = Math.Sqrt((p1.X - p0.X) * (p1.X - p0.X) + (p1.Y - p0.Y) * (p1.Y - p0.Y));
            Point pA = new Point((p2.X - p0.X) / r, (p2.Y - p0.Y) / r);
            if (p1.X >= p0.X)//p在p0的右边
            {
                p.X = p0.X - pA.X * r1;
                p.Y = p0.Y - pA.Y * r1;
            }
            else              //p在p0的左边
            {
                p.X = p0.X + pA.X * r1;
                p.Y = p0.Y + pA.Y * r1;
            }
            return p;
        }


        #region 换品种
        /// <summary>
        /// 获得可删除的画线，若检测到跨周期画线或锁定画线则返回相应提示
        /// </summary>
       
        public Dictionary<IDrawLineChartFunction, List<GraphicsBase>> GetAllChartRemoveGraphics(out int unLockedCount, out bool containCrossLine, out bool containLockedLine)
        {
            // Uses the same selection as DeleteAllDrawline but only collects and counts lines,
            // deleting nothing. The canvas test reads Visibility rather than IsVisible, so a
            // canvas set Visible inside a hidden parent still passes. With no current chart, the
            // dictionary is empty and every out value keeps its default.
            unLockedCount = 0;
            containCrossLine = false;
            containLockedLine = false;
            var removeDrawlines = new Dictionary<IDrawLineChartFunction, List<GraphicsBase>>();
            if (CurrentFunc != null && CurrentFunc.CurrentCanvas.Visibility == Visibility.Visible)
            {
                Security currentSecurity = CurrentFunc.CurrentSecurity;
                Period currentPeriod = CurrentFunc.GetPeriod();
                foreach (IDrawLineChartFunction fun in DrawLineChartFunctions)
                {
                    if (fun == CurrentFunc || fun.CurrentSecurity == currentSecurity && fun.GetPeriod() == currentPeriod)
                    {
                        var lines = new List<GraphicsBase>();
                        foreach (GraphicsBase g in fun.GraphicsList)
                        {
                            if (!g.Locked)
                            {
                                if (g.IsCrossPeriodLine)
                                {
                                    containCrossLine = true;
                                }
                                lines.Add(g);
                                // Counts only unlocked lines, so unLockedCount equals the total of
                                // all list lengths in the returned dictionary.
                                unLockedCount++;
                            }
                            else
                            {
                                containLockedLine = true;
                            }
                        }
                        if (lines.Count > 0)
                        {
                            removeDrawlines.Add(fun, lines);
                        }
                    }
                }
            }
            return removeDrawlines;
        }

        #endregion
    }
}
