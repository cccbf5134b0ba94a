using System.Collections.Generic;
using System.Linq;
using PrefabComponent.Business;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Plugins;
using Xunit;

namespace Weldalio.Tests.Plugins
{
    /// <summary>
    /// The index heat map's tree as its plug-in shows it: a node per group with the indexes the reply holds,
    /// their turnover as area and change as value, the index in the node's "Extension" that the plug-in casts,
    /// and a click on a tile handed on to the plug-in.
    /// </summary>
    public class IndexTreeViewModelTests
    {
        private sealed class Quotes : IQuerySecurityData
        {
            public readonly Dictionary<(Security, Field), double> Values = new Dictionary<(Security, Field), double>();
            public readonly Dictionary<Security, string> Names = new Dictionary<Security, string>();
            public double GetDoubleValue(Security security, Field field) => Values.TryGetValue((security, field), out var v) ? v : double.NaN;
            public Dictionary<T, double> GetDoubleValues<T>(Security security, IReadOnlyCollection<T> fields) where T : Field => fields.ToDictionary(f => f, f => GetDoubleValue(security, f));
            public string GetStringValue(Security security, Field field) => Names.TryGetValue(security, out var name) ? name : null;
            public bool IsExists(Security security) => Names.ContainsKey(security);
        }

        [Fact]
        public void GroupsHoldTheirRepliedIndexesByTurnoverAndHandOnClicks()
        {
            var first = new Security("USHI1B0001");
            var second = new Security("USHI1B0002");
            var missing = new Security("USHI1B0003");
            var quotes = new Quotes();
            quotes.Names[first] = "一号";
            quotes.Names[second] = "二号";
            quotes.Values[(first, QuoteFields.transaction_amount)] = 3e9;
            quotes.Values[(first, QuoteFields.rise_percentage)] = 1.5;
            quotes.Values[(second, QuoteFields.transaction_amount)] = 1e9;
            quotes.Values[(second, QuoteFields.rise_percentage)] = -0.25;

            var vm = new IndexTreeViewModel(new IndexHeatmapMTGeneralSettings());
            vm.Show(new[]
            {
                ("指数", (IReadOnlyList<Security>)new[] { first, second, missing }),
                ("概念", (IReadOnlyList<Security>)new[] { missing }),
            }, quotes);

            var root = vm.MultiLevelTreeMapViewModel.DataModel.TreeData;
            var group = Assert.Single(root.Children);
            Assert.Equal("指数", group.Value.NodeModel.NodeName);
            Assert.Equal(4e9, group.Value.NodeModel.NodeWeight);
            var tiles = group.Children.Select(node => node.Value.NodeModel).ToList();
            Assert.Equal(new[] { "一号", "二号" }, tiles.Select(tile => tile.NodeName));
            Assert.Equal(new[] { 3e9, 1e9 }, tiles.Select(tile => tile.NodeWeight));
            Assert.Equal(new[] { "+1.50%", "-0.25%" }, tiles.Select(tile => tile.DisplayValue));
            Assert.Equal(first, Security.FromString((string)tiles[0].NodeDataDirectory[IndexTreeViewModel.ExtensionKey]));

            ClickEvent clicked = null;
            vm.ClickEventHandler += (sender, e) => clicked = e;
            var click = new ClickEvent { NodeData = group.Children[1] };
            Weldalio.Sdk.IEventAggregatorExtension.Publisher(vm.MultiLevelTreeMapViewModel.EventAggregator, click);
            Assert.Same(click, clicked);
        }
    }
}
