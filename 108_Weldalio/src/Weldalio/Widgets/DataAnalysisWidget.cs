/*
 * Lays out a set of data-analysis charts in one interaction grid and exports their plotted series
 * as JSON. Setting the analysis types rebuilds the whole group through the factory, then carries
 * over the stored cell margin and border thickness. Setters and layout calls must run on the
 * thread that constructed the widget. Series data is flattened into uniform records, with fixed
 * fallbacks for missing axes, before it is handed to the result builder.
 */
using GalvoLin.Applications;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using GalvoLin;
using GalvoLin.Charting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using Weldalio.Util;
using System.Threading.Tasks;
using Weldalio.Context.Interface.MCP;
using Newtonsoft.Json.Linq;
using GalvoLin.Abstractions;

namespace Weldalio.Widgets
{
    public class DataAnalysisWidget : Widget, IDataAnalysisConfigurable
    , IDataAnalysisLayoutConfigurable, IMcpGetDataInterface
    {
        /// <summary>
        /// Replaced wholesale each time DataAnalysisTypes is set; it is never mutated chart by
        /// chart.
        /// </summary>
        RectInteractionGroup Current;

        /// <summary>
        /// A field initializer, so it records the thread that constructs the widget, not
        /// necessarily a dispatcher thread.
        /// </summary>
        private int UiThread = Thread.CurrentThread.ManagedThreadId;

        /// <summary>
        /// Throws when called from any thread other than the constructing one; every setter and
        /// layout method calls it first.
        /// </summary>
        void CheckMyAccess()
        {


            if (Thread.CurrentThread.ManagedThreadId != UiThread)
            {
                throw new Exception("不能在非UI线程赋值");
            }
        }
        public override bool isLogicSealMember { get => false; set { } }

        private DataAnalysis[] _data_analysis_type = new DataAnalysis[] { };
        public DataAnalysis[] DataAnalysisTypes
        {
            // The new group starts with its own defaults, so the stored margin and border are
            // applied again before it becomes the visible child.
            set
            {
                CheckMyAccess();
                _data_analysis_type = value;
                RectInteractionGroup gp = MakeGroup(value);
                Current = gp;
                this.Current.CellMargin = cell_margin;
                this.Current.CellBorderThickness = cell_border_thickness;
                Child = gp;
            }
            get => _data_analysis_type;
        }

        /// <summary>
        /// Uses an as-cast, so any container that is not a Chart appears as a null entry instead of
        /// being filtered out.
        /// </summary>
        public List<GalvoLin.Abstractions.Chart> Charts => Current.Containers.Select(it => it as GalvoLin.Abstractions.Chart).ToList();
        private GridLength cell_margin = new GridLength(0);
        public GridLength CellMargin
        {
            get => Current?.CellMargin ?? cell_margin;
            set
            {
                CheckMyAccess();
                if (Current != null)
                {
                    Current.CellMargin = value;
                }
                // Kept even while Current exists, so the next group built by DataAnalysisTypes
                // inherits it.
                cell_margin = value;
            }
        }
        Thickness cell_border_thickness = new Thickness(1);
        public Thickness CellBorderThickness
        {
            get => Current?.CellBorderThickness ?? cell_border_thickness;
            set
            {
                CheckMyAccess();
                if (Current != null)
                {
                    Current.CellBorderThickness = value;
                }
                cell_border_thickness = value;
            }
        }
        private RectInteractionGroup MakeGroup(DataAnalysis[] dataAnalysis)
        {
            ChartPack[] data_analysis_chart_group = dataAnalysis.Select(it => DataAnalysisFactory.GetInstance().CreateDataAnalysis(it)).ToArray();
            return new RectInteractionGroup(null, 1, 1, data_analysis_chart_group);
        }
        public DataAnalysisWidget(ViewableModule viewableModule) : base(viewableModule)
        {
            Init();
        }
        /// <summary>
        /// Starts with an empty group because the type array is empty. The margin of 8 goes through
        /// the property, whose thread check passes because the constructor runs on the recorded
        /// thread.
        /// </summary>
        private void Init()
        {
            Current = MakeGroup(_data_analysis_type);
            this.CellMargin = new GridLength(8);
            this.Child = Current;
        }

        public string ComponentName { get; set; } = "DataAnalysisWidget";

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }

        public override void MarketChanged(string market)
        {
        }


        public void Resize(int col, int row)
        {
            this.CheckMyAccess();
            this.Current?.Resize(col, row);
            // Only the packs that ResetVisibility reports as visible redraw their plots after the
            // resize.
            var visibleList = this.Current?.ResetVisibility();
            if (visibleList != null)
            {
                foreach (ChartPack visibleChart in visibleList)
                {
                    visibleChart.ResizePlot();
                }
            }
        }

        public void ResetLayout()
        {
            this.CheckMyAccess();
            this.Current?.ResetLayout();

        }

        /// <summary>
        /// Creates one record per series of each assembly and keeps only points that are not bad. A
        /// null X becomes "09:20", and missing axis data falls back to an X range of 09:20–16:10
        /// and a Y range of -15 to 20.
        /// </summary>
        List<UnifiedSeriesData> ExtractFromChartAssembly(IEnumerable<ChartAssembly> chartAssemblies)
        {
            List<UnifiedSeriesData> rst = new List<UnifiedSeriesData>();

            foreach (ChartAssembly assembly in chartAssemblies)
            {
                      foreach (GalvoLin.Abstractions.SeriesVisual Title in assembly.SeriesCollection?.ToList() ?? new List<SeriesVisual>())
                {
                    TwoDimensionalContextData? context = Title.VisualData as TwoDimensionalContextData;

                    List<(string, double)> poll = context?.ChartCroods?.Where(c => !c.IsBad)
                        .Select(c => (c.X?.ToString() ?? "09:20", (double)c.Y.Data)).ToList() ?? new List<(string, double)>();

                    string must1 = context?.XContextData?.Data?.FirstOrDefault()?.ToString() ?? "09:20";
                    string must2 = context?.XContextData?.Data?.LastOrDefault()?.ToString() ?? "16:10";
                    double v1 = context?.YContextData?.Range?.Min?.Data ?? -15;
                    double v2 = context?.YContextData?.Range?.Max?.Data ?? 20;
                    rst.Add(new UnifiedSeriesData()
                    {
                        Title = Title.Name ?? "",
                        Tag = Title.Tag?.ToString(),
                        DataPoints = poll,
                        XRange = (must1, must2),
                        YRange = (v1, v2),
                    });
                }
            }
            return rst;
        }

        /// <summary>
        /// Reads charts through the configurable interface, skips any chart whose components are
        /// not a ChartAssembly, and passes moduleName through to the builder unchanged.
        /// </summary>
        public async Task<JArray> GetDataToMcpServiceAsync(
            string moduleName = "kline",
            bool includeDataConfig = false,
            bool includeCurrentData = false
        )
        {
            var target = ((IDataAnalysisConfigurable)this)?.Charts;
            if (target == null)
            {
                return new JArray();
            }

            List<ChartAssembly> charts = new List<ChartAssembly>();
            foreach (GalvoLin.Abstractions.Chart chart in target)
            {
                if (chart?.Components is ChartAssembly ca)
                {
                    charts.Add(ca);
                }
            }
            return BuildPlotResultData.BuildResultFromUnifiedData(ExtractFromChartAssembly(charts), moduleName);
        }

        private string _componentId;
        /// <summary>
        /// Created lazily on first read, and the same GUID string is returned for the rest of the
        /// widget's lifetime.
        /// </summary>
        public string ComponentId
        {
            get
            {
                if (_componentId == null)
                {
                    _componentId = Guid.NewGuid().ToString();
                }

                return _componentId;
            }
        }

        public bool IsCanVisble => base.IsVisible;
    }
}
