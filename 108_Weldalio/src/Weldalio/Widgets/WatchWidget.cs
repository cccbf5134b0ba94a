/*
 * Builds a fixed three-row layout with a watch-list plugin widget on top and two SummaryRank
 * widgets below it, set for the sh_sz_a block and the BLOCK_ACCER field. A security set on this
 * widget is passed to the plugin when the plugin accepts one. The data-feed and market overrides
 * do nothing here.
 */
using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using IQuoteFieldsSettable = Weldalio.Context.IQuoteFieldsSettable;

namespace Weldalio.Widgets
{
    public class WatchWidget : Weldalio.Sdk.ModuleModel.Widget, ISecuritySettable 
    {
        public override bool isLogicSealMember { get ; set ; }

        /// <summary>
        /// Null or bad securities are ignored and the previous one is kept. A valid one is stored
        /// and passed on to the watch plugin if that plugin implements ISecuritySettable.
        /// </summary>
        public Weldalio.Core.Security Security {
            get
            {
                return _security;
            }

            set
            {
                if (Weldalio.Core.Security.IsNullOrBad(value))
                {
                    return;
                }
                _security = value;
                if (_watchAssist is { }) {
                    _watchAssist.Security = _security;
                }
            }
        } 
        //与监测关联的证券
        Weldalio.Core.Security _security;

        //自选股
        ISecuritySettable? _watchAssist;

        public WatchWidget(Weldalio.Sdk.ModuleModel.ViewableModule parent_module)
            :base(parent_module)
        {
            WidgetKey = Sdk.ModuleModel.WidgetKeys.Watch;
            // The layout and its child widgets are created once, in the constructor.
            Child = GetWatchTagGrid();
        }

        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }


        /// <summary>
        /// 标签网格
        /// </summary>
        /// <returns></returns>
        Grid GetWatchTagGrid()
        {
            Grid grid = new Grid();
            // All three rows share the same 7-star weight, so they split the height equally. Rows
            // 1 and 2 are also capped at 179 pixels.
            for (int i=0;i< 3;i++)
            {
                var rowdefinition = new RowDefinition();
                //第一行为自选股
                if (i == 0)
                {
                    rowdefinition.Height = new GridLength(7, GridUnitType.Star);
                }
                else
                {
                    //第二行和第三行为排行榜
                    rowdefinition.MaxHeight = 179;
                    rowdefinition.Height = new GridLength(7, GridUnitType.Star);
                }
                grid.RowDefinitions.Add(rowdefinition);
            }
            //查询自选股
            var widget = Sdk.Plugin.IPluginBusinessExtension.AsWidget(Plugin.Interface.PluginInfoFactory.CreatePlugin("WatchAssistMT"));
            widget.flag = "1";
            widget.CastGroup = Sdk.ModuleModel.WidgetGroups.InLayout;
            // This is null if the plugin does not implement ISecuritySettable, and then Security
            // changes are not passed on.
            _watchAssist = widget as ISecuritySettable;
            Grid.SetRow(widget, 0);
            grid.Children.Add(widget);

            // Each `as` cast below assumes the created widget implements that interface; if it
            // does not, the member access throws NullReferenceException.
            var rank0 = Sdk.ModuleModel.ModuleHost.CreateWidget(Sdk.ModuleModel.WidgetKeys.SummaryRank);
            rank0.Name = "Rank0";
            Grid.SetRow(rank0, 1);
            (rank0 as IBlockSettable).Block = Blocks.sh_sz_a;
            (rank0 as IQuoteFieldsSettable).QuoteFields = new[] { QuoteFields.BLOCK_ACCER };
            //显示设置下拉框
            (rank0 as ISummaryRankAndWatchAssistConfigurable).is_show_set_combobox = true;
            //边框异动资金不同高亮
            (rank0 as ISummaryRankAndWatchAssistConfigurable).set_border_thickness = true;
            grid.Children.Add(rank0);

            var rank1 = Sdk.ModuleModel.ModuleHost.CreateWidget(Sdk.ModuleModel.WidgetKeys.SummaryRank);
            rank1.Name = "Rank1";
            Grid.SetRow(rank1, 2);
            (rank1 as ISummaryRankAndWatchAssistConfigurable).is_descending =false;
            (rank1 as IBlockSettable).Block = Blocks.sh_sz_a;
            (rank1 as IQuoteFieldsSettable).QuoteFields = new[] { QuoteFields.BLOCK_ACCER };
            //显示设置下拉框
            (rank1 as ISummaryRankAndWatchAssistConfigurable).is_show_set_combobox = true;
            //边框异动资金不同高亮
            (rank1 as ISummaryRankAndWatchAssistConfigurable).set_border_thickness = true;
            grid.Children.Add(rank1);

            return grid;
        }
    }
}
