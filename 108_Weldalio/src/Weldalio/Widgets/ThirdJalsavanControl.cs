/*
 * Registers a module that creates a widget hosting a subdivide index view, which has its own view
 * model. The widget stores Security and Block on that view model. It is visible only while
 * IsShowSubdivide is on and Block is the industry or concept index board. Focus changes raised by
 * the view model are logged through WeldalioBratenor and then re-raised as this widget's events.
 * Starting and stopping the data feed go to the view model, and both market changes and weak
 * events restart it.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;

namespace Weldalio.Widgets
{
    public class ThirdIndustryControlModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.ThirdIndustryControl;

        // 创建视图实例
        public override Weldalio.Sdk.ModuleModel.Widget CreateWidget()
        {
            return new ThirdIndustryControlWidget(this);
        }
    }

    /// <summary>
    /// 行业细分控件, 只在行业页和概念页显示
    /// </summary>
    public class ThirdIndustryControlWidget : Sdk.ModuleModel.Widget, System.Windows.IWeakEventListener, ISecuritySettable, ISecondCastGroup, IBlockSettable, ISecurityFocusChanged, IBlockFocusChanged
    {
        /// <summary>
        /// Without another assignment the widget stays in the standalone group.
        /// </summary>
        public Sdk.ModuleModel.WidgetGroup SecondCastGroup { get; set; } = Sdk.ModuleModel.WidgetGroups.Standalone;

        private readonly PrefabComponent.Business.SubdivideIndexViewModel _subdivideIndexViewModel = new PrefabComponent.Business.SubdivideIndexViewModel();

        public ThirdIndustryControlWidget(Sdk.ModuleModel.ViewableModule parent_module) : base(parent_module)
        {
            this.BorderThickness = new Thickness(0, 1, 0, 0);
            this.SetBorderBrushKey(BrushKeys.L1);
            // The view model calls back through these delegates to check visibility, count a
            // security's related stocks and look up subdivided blocks by block id.
            _subdivideIndexViewModel.IsPluginVisible = () => IsVisible;
            _subdivideIndexViewModel.GetParentConceptStockCount = GetParentConceptStockCount;
            _subdivideIndexViewModel.GetSubdivideConcept = (string blockId) => Sdk.InitTransXml.GetSubdivideBlocks(blockId);
            this.Child = new PrefabComponent.UI.SubdivideIndexView() { Height = 80,DataContext= _subdivideIndexViewModel};
            // The view model reports focus changes through these, so logging and re-raising happen
            // in this class.
            this._subdivideIndexViewModel.BlockFocusChanged = OnBlockFocusChanged;
            this._subdivideIndexViewModel.SecurityFocusChanged = OnSecurityFocusChanged;
        }
        public void OnSecurityFocusChanged(IReadOnlyCollection< Security> securities)
        {
            // Logs the same action record as OnBlockFocusChanged. The label follows the current
            // Block: the concept board is logged as concept, anything else as industry.
            WeldalioBratenor.Current.SendActionNew(29911,
                WeldalioBratenor.NoneKey,
                WeldalioBratenor.LeftButtonDown,
                 "A股板块",
                Block == Blocks.gn_index_bk ? "概念细分" : "行业细分"
                );

            // With no subscribers the null-conditional call does nothing.
            SecurityFocusChanged?.Invoke(securities);
        }

        public void OnBlockFocusChanged(IReadOnlyCollection<Block> blocks)
        {
            // Records a block click. The label depends on whether the current block is the
            // concept index board.
            WeldalioBratenor.Current.SendActionNew(29911,
                WeldalioBratenor.NoneKey,
                WeldalioBratenor.LeftButtonDown,
                 "A股板块",
                Block == Blocks.gn_index_bk ? "概念细分" : "行业细分"
                );

            BlockFocusChanged?.Invoke(blocks);
        }

        public Security Security
        {
            get => _subdivideIndexViewModel.Security;
            set
            {
                // An unchanged security returns early and leaves the view model untouched.
                if (Security == value)
                {
                    return;
                }

                // Only JalsavanIndex securities are accepted, and only while the block is the industry
                // or the concept index board. Anything else is dropped and the previous security
                // is kept.
                if (Security.IsNullOrBad(value) || !value.Market.Equals(Markets.JalsavanIndex) || (Block != Blocks.gn_index_bk && Block != Blocks.hy_index_bk))
                {
                    return;
                }

                _subdivideIndexViewModel.Security = value;
            }
        }

        public override bool isLogicSealMember { get => true; set { } }
        public event Action<IReadOnlyCollection<Security>> SecurityFocusChanged;

        public Block Block
        {
            get => _subdivideIndexViewModel.Block;
            set
            {
                // Block is stored even when this hides the widget, so turning IsShowSubdivide back
                // on can show it without setting Block again. The title key is concept only for
                // the concept board and industry otherwise.
                this.Visibility = IsShowSubdivide && (value == Blocks.hy_index_bk || value == Blocks.gn_index_bk) ? Visibility.Visible : Visibility.Collapsed;
                _subdivideIndexViewModel.Block = value;
                _subdivideIndexViewModel.IndexTitle = value == Blocks.gn_index_bk ? "Subdivide.Concept" : "Subdivide.Industry";
            }
        }

        private bool _isShowSubdivide = true;

        public bool IsShowSubdivide
        {
            get => _isShowSubdivide;
            set
            {
                _isShowSubdivide = value;
                // This is the same visibility rule as the Block setter, so either property can
                // hide the widget.
                this.Visibility = IsShowSubdivide && (Block == Blocks.hy_index_bk || Block == Blocks.gn_index_bk) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public IReadOnlyCollection<Security> FocusedSecurities { get; }
        public IReadOnlyCollection<Block> FocusedBlocks { get; }
        public event Action<IReadOnlyCollection<Block>> BlockFocusChanged;

        /// <summary>
        /// Asks the data center for the security's related securities, sorted by rise percentage
        /// ascending, and returns only how many came back.
        /// </summary>
        private async Task<int> GetParentConceptStockCount(Security security)
        {
            var reply_msg = await Sdk.NewProtocol.DataCenter.RequestRelatedSecuritiesV2(security, 0, 0, QuoteFields.rise_percentage, SortOrder.Ascending, "");
            SortedCollectionReplyData sortedQuote = new SortedCollectionReplyData(reply_msg);
            return sortedQuote.securities.Count;
        }

        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Exceptions are swallowed and true is always returned, so the event counts as
            // handled. A restart happens only while the widget is visible.
            try
            {
                if (IsVisible)
                    RestartDataFeed();
            }
            catch (Exception)
            {
            }

            return true;
        }

        public override void StartDataFeed()
        {
            _subdivideIndexViewModel.Start();
        }
        public override void StopDataFeed()
        {
            _subdivideIndexViewModel.Stop();
        }

        public override void MarketChanged(string market)
        {
            // A market change restarts the feed whether or not the widget is visible.
            RestartDataFeed();
        }
    }
}
