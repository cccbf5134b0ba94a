using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Plugins;
using Xunit;

namespace Weldalio.Tests.Plugins
{
    /// <summary>
    /// The block cloud plug-in's items: the replied blocks with stocks at their limit, the most first, and a
    /// click on one handed on as its block (which the plug-in casts to its group).
    /// </summary>
    public class AigcBlockCloudViewModelTests
    {
        private sealed class Quotes : IQuerySecurityData
        {
            public readonly Dictionary<Security, (string Name, double Count)> Blocks = new Dictionary<Security, (string, double)>();
            public double GetDoubleValue(Security security, Field field) => Blocks.TryGetValue(security, out var b) && field == QuoteFields.rise_limit_count ? b.Count : double.NaN;
            public Dictionary<T, double> GetDoubleValues<T>(Security security, IReadOnlyCollection<T> fields) where T : Field => fields.ToDictionary(f => f, f => GetDoubleValue(security, f));
            public string GetStringValue(Security security, Field field) => Blocks.TryGetValue(security, out var b) ? b.Name : null;
            public bool IsExists(Security security) => Blocks.ContainsKey(security);
        }

        [Fact]
        public void BlocksWithLimitUpStocksAreShownMostFirstAndClicksHandOnTheBlock()
        {
            var chips = new Security("USHI1B0001");
            var banks = new Security("USHI1B0002");
            var none = new Security("USHI1B0003");
            var quotes = new Quotes();
            quotes.Blocks[chips] = ("芯片", 5);
            quotes.Blocks[banks] = ("银行", 7);
            quotes.Blocks[none] = ("煤炭", 0);

            var vm = new AigcBlockCloudViewModel();
            vm.Show(new[] { chips, none, banks, new Security("USHI1B0004") }, quotes);

            Assert.Equal(new[] { "银行(7)", "芯片(5)" }, vm.Items.Select(item => item.ToString()));

            Security clicked = null;
            vm.ClickHandler += security => clicked = security;
            vm.Click(vm.Items[1]);
            Assert.Equal(chips, clicked);
        }
    }
}
