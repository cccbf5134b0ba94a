/*
 * Wraps a host-created data-analysis widget and feeds its OptionSentiveChart pack with the current
 * option strategy, the selected legs and the displayed field. Strategy and leg list are only
 * stored by their setters and Change methods. They reach the chart through
 * SetStrategyAndModelList, which the security setter (while visible) and
 * CancleOrChangeSelectedMoedl run, or through StartDataFeed, which MarketChanged restarts when a
 * leg's market matches. For option-strategy securities or single-leg strategies,
 * SetStrategyAndModelList first fetches the legs asynchronously, and _fetchVersion lets only the
 * newest fetch apply.
 */
using Weldalio.Core;
using Weldalio.CompositeControl.OptionControl;
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;
using System.Collections.Generic;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 期权敏感字段分析图
    /// </summary>
    public class OptionSenstiveChartWidget : Widget, IOptionStrategySecuritiesSettable, IFieldSettable, ISecuritySettable
    {
        private Widget _analysisWidget;

        /// <summary>
        /// 设置当前策略下的期权合约列表
        /// </summary>
        private List<OptionStrategySelectModel> _selectModels = new List<OptionStrategySelectModel>();

        /// <summary>
        /// 期权策略类型
        /// </summary>
        private OptionStrategy _optionStrategy = OptionStrategyManage.Instance.NoneStrategy;

        /// <summary>
        /// 期权字段
        /// </summary>
        private Field _optionSenstiveField = QuoteFields.delta;

        /// <summary>
        /// 单腿时合约
        /// </summary>
        private Security _security;

        /// <summary>
        /// Each fetch takes the next number and checks it after its await. Example: fetch A gets 1,
        /// fetch B gets 2, A finishes first, sees 1 != 2 and drops its result.
        /// </summary>
        private int _fetchVersion;

        public override bool isLogicSealMember { get; set; } = true;

        /// <summary>
        /// 当前选择的期权策略
        /// </summary>
        public OptionStrategy CurOptionStrategy
        {
            get { return _optionStrategy; }
            // Storing a strategy does not refresh the chart; it shows up on the next
            // SetStrategyAndModelList or StartDataFeed.
            set { _optionStrategy = value; }
        }

        /// <summary>
        /// 当前选择的期权合约
        /// </summary>
        public List<OptionStrategySelectModel> SelectModelList
        {
            get { return _selectModels; }
            // Swaps the list reference only, with no push to the chart.
            set { _selectModels = value; }
        }

        /// <summary>
        /// 当前选择的股票合约
        /// </summary>
        public Security security
        {
            get { return _security; }
            set
            {
                _security = value;
                // While hidden the security is just stored, and StartDataFeed later pushes the
                // stored legs without fetching for it.
                if (!IsVisible) return;
                SetStrategyAndModelList();
            }
        }

        /// <summary>
        /// 当前期权合约变化时，组合合约
        /// </summary>
        private async void SetStrategyAndModelList()
        {
            // If the child widget lacks IChartPackGettable or has no such pack, nothing is pushed
            // and _fetchVersion stays unchanged.
            var chartpack = (_analysisWidget as Weldalio.BusinessModule.IChartPackGettable)?.GetChartPack<OptionSentiveChart>();
            if (chartpack != null)
            {
                int version = ++_fetchVersion;
                // Otherwise no fetch runs, and the list last given through ChangeSelectedModelList
                // is pushed as is. In the fetch branch the push happens after the await.
                if ((_security != null && _security.Market == Markets.OptionStrategy) || CurOptionStrategy.LegCount == 1)
                {
                    // Async void: exceptions are not observable by callers. A fetch superseded by
                    // a later selection change returns without applying its legs.
                    var models = await OptionCommon.GetOptionStrategyModelsAsync(_security, CurOptionStrategy);
                    if (version != _fetchVersion)
                    {
                        return;
                    }
                    SelectModelList = models;
                }
                (chartpack as OptionSentiveChart).ChangeOptionStrategy(CurOptionStrategy, SelectModelList);
            }
        }

        /// <summary>
        /// 当前图表变化的期权字段
        /// </summary>
        public Field Field
        {
            get { return _optionSenstiveField; }
            set
            {
                if (_optionSenstiveField != value)
                {
                    _optionSenstiveField = value;
                }
                // Runs even when the value is unchanged, so setting the same field re-applies it
                // to the chart.
                var itemWidget = (_analysisWidget as Weldalio.BusinessModule.IChartPackGettable)?.GetChartPack<OptionSentiveChart>();
                if (itemWidget != null)
                {
                    (itemWidget as IFieldSettable).Field = value;
                }
            }
        }

        public OptionSenstiveChartWidget()
            : base()
        {
            // The next lines cast with as and then assign, so the created widget must be both
            // IDataAnalysisConfigurable and DataAnalysisWidget or they dereference null.
            _analysisWidget = Weldalio.Sdk.ModuleModel.ModuleHost.CreateWidget(WidgetKeys.DataAnalysis, null);
            _analysisWidget.MinHeight = 155;
            (_analysisWidget as IDataAnalysisConfigurable).DataAnalysisTypes = new DataAnalysis[] { DataAnalysis.OptionSenstive };
            (_analysisWidget as DataAnalysisWidget).CellMargin = new System.Windows.GridLength(4);
            (_analysisWidget as DataAnalysisWidget).CellBorderThickness = new System.Windows.Thickness(0);
            // Attached only after the analysis type and cell styling are set.
            Child = _analysisWidget;
        }

        /// <summary>
        /// 改变期权策略
        /// </summary>
        /// <param name="strategy"></param>
        public void ChangeOptionStrategy(OptionStrategy strategy)
        {
            // Only stores; call CancleOrChangeSelectedMoedl or StartDataFeed to update the chart.
            CurOptionStrategy = strategy;
        }

        /// <summary>
        /// 改变组合合约
        /// </summary>
        /// <param name="selectModelList"></param>
        public void ChangeSelectedModelList(List<OptionStrategySelectModel> selectModelList)
        {
            SelectModelList = selectModelList;
        }

        /// <summary>
        /// 单合约或者期权策略发生变化
        /// </summary>
        public void CancleOrChangeSelectedMoedl()
        {
            // Unlike the security setter, this runs the fetch-and-push path whether or not the
            // widget is visible.
            SetStrategyAndModelList();
        }

        /// <summary>
        /// 将当前期权策略和期权合约传给图表
        /// </summary>
        public override void StartDataFeed()
        {
            // StopDataFeed has an empty body here, so this call changes nothing unless a subclass
            // overrides it.
            StopDataFeed();
            // Pushes the stored _selectModels without fetching, so the chart shows whichever list
            // was last stored.
            var chartpack = (_analysisWidget as Weldalio.BusinessModule.IChartPackGettable)?.GetChartPack<OptionSentiveChart>();
            if (chartpack != null)
            {
                (chartpack as OptionSentiveChart).ChangeOptionStrategy(CurOptionStrategy, _selectModels);
            }
        }

        public override void MarketChanged(string market)
        {
            // Market codes of any length other than two are ignored.
            if (market.Length != 2) return;
            foreach (var item in SelectModelList)
            {
                // The code must first occur at index 1 of the leg's market text. If that text were
                // "ABC", "BC" would match (1) but "AB" would not (0). Only the first matching leg
                // triggers a restart.
                if (item.OptionSecurity.Market.ToString().IndexOf(market) == 1)
                {
                    StartDataFeed();
                    return;
                }
            }
        }

        public override void StopDataFeed()
        {

        }
    }
}
