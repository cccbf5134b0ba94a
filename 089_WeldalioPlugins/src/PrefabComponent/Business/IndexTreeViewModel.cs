using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PrefabComponent.Base;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.DataModel.Business;
using Weldalio.Plugin.Interface;
using Weldalio.Plugins;
using Weldalio.Plugins.ViewModel;
using Weldalio.Sdk;

namespace PrefabComponent.Business
{
    /// <summary>
    /// 指数热力图: the index heat map's data, for the plug-in that shows it. Three groups under the
    /// names of the plug-in's environment: the Jalsavan indexes, the sector (industry) indexes and the concept
    /// indexes, the blocks the hot-block plug-in lists under the same three names. Each group shows its
    /// indexes of the largest turnover; a tile's area is its turnover, its value its change. A click or a double
    /// click on a tile is handed on through ClickEventHandler/DoubleClickEventHandler, the index in the node's
    /// "Extension" (where the plug-in reads it). Asked on start and every minute while running.
    /// </summary>
    public class IndexTreeViewModel : RefreshingViewModel
    {
        public const string ExtensionKey = "Extension";

        public const int IndexesPerGroup = 20;

        public static readonly IReadOnlyList<(string NameKey, Block Block)> Groups = new[]
        {
            (IndexHeatmapMTEnvironment.JalsavanIndexName, Blocks.jalsavan_hs_bk),
            (IndexHeatmapMTEnvironment.SectorIndexName, Blocks.hy_index_bk),
            (IndexHeatmapMTEnvironment.ConceptIndexName, Blocks.gn_index_bk),
        };

        private static readonly List<QuoteField> TileFields = new List<QuoteField>
        {
            QuoteFields.security_name, QuoteFields.rise_percentage, QuoteFields.transaction_amount,
        };

        private readonly DataKeyManager _keys = new DataKeyManager
        {
            DisplayKey = QuoteFields.rise_percentage,
            WeightKey = QuoteFields.transaction_amount,
        };

        private IEnvironment _environment;

        /// <param name="settings">The plug-in's group settings (the group's casts reach the plug-in itself).</param>
        public IndexTreeViewModel(IndexHeatmapMTGeneralSettings settings) : base(TimeSpan.FromMinutes(1))
        {
            var aggregator = MultiLevelTreeMapViewModel.EventAggregator;
            aggregator.Subscribe<ClickEvent>(e => ClickEventHandler?.Invoke(this, e));
            aggregator.Subscribe<DoubleClickEvent>(e => DoubleClickEventHandler?.Invoke(this, e));
        }

        public NestedTreeMapViewModel MultiLevelTreeMapViewModel { get; } = new NestedTreeMapViewModel();

        public event EventHandler<ClickEvent> ClickEventHandler;

        public event EventHandler<DoubleClickEvent> DoubleClickEventHandler;

        /// <summary>Each group's indexes sorted by turnover, then their names, changes and turnovers.</summary>
        public override async Task RefreshAsync()
        {
            if (!IsRunning)
            {
                return;
            }
            var groups = new List<(string Name, IReadOnlyList<Security> Indexes)>();
            foreach (var (nameKey, block) in Groups)
            {
                groups.Add((GroupName(nameKey), await RequestTopAsync(block, QuoteFields.transaction_amount, IndexesPerGroup)));
            }
            var all = groups.SelectMany(group => group.Indexes).Distinct().ToList();
            if (all.Count == 0)
            {
                return;
            }
            var quotes = await RequestQuotesAsync(all, TileFields);
            if (quotes != null && IsRunning)
            {
                Show(groups, quotes);
            }
        }

        /// <summary>
        /// The map's tree: a node per group that has indexes in the reply (its area the sum of theirs), a tile
        /// per index.
        /// </summary>
        public void Show(IEnumerable<(string Name, IReadOnlyList<Security> Indexes)> groups, IQuerySecurityData quotes)
        {
            var root = NewNode(null, null);
            root.SetRoot(true);
            foreach (var (name, indexes) in groups)
            {
                var groupNode = NewNode(name, null);
                double groupWeight = 0;
                foreach (var index in indexes.Where(quotes.IsExists))
                {
                    var tile = NewNode(quotes.GetStringValue(index, QuoteFields.security_name) ?? index.Code.ToString(), index);
                    var model = tile.Value.NodeModel;
                    var amount = quotes.GetDoubleValue(index, QuoteFields.transaction_amount);
                    var change = quotes.GetDoubleValue(index, QuoteFields.rise_percentage);
                    model.NodeDataDirectory[QuoteFields.transaction_amount] = amount;
                    if (!double.IsNaN(change))
                    {
                        model.NodeDataDirectory[QuoteFields.rise_percentage] = change;
                        model.DisplayDataDirectory[QuoteFields.rise_percentage] = change.ToString("+0.00;-0.00;0.00") + "%";
                    }
                    model.NodeDataDirectory[ExtensionKey] = index.ToString();
                    groupNode.AddChild(tile);
                    groupWeight += model.NodeWeight;
                }
                if (groupNode.Children.Count > 0)
                {
                    groupNode.Value.NodeModel.NodeDataDirectory[QuoteFields.transaction_amount] = groupWeight;
                    root.AddChild(groupNode);
                }
            }
            MultiLevelTreeMapViewModel.DataModel.TreeData = root;
            MultiLevelTreeMapViewModel.RefreshNode();
        }

        private TreeNode<IconNodeViewModel> NewNode(string name, Security security)
        {
            var model = new IconNodeModel(_keys)
            {
                NameKey = QuoteFields.security_name,
                NodeSecurity = security,
                Tag = security?.ToString() ?? name,
            };
            model.NodeDataDirectory[QuoteFields.security_name] = name;
            return new TreeNode<IconNodeViewModel>(new IconNodeViewModel { NodeModel = model });
        }

        private string GroupName(string nameKey)
        {
            return (_environment ??= new IndexHeatmapMTEnvironment())[nameKey];
        }
    }
}
