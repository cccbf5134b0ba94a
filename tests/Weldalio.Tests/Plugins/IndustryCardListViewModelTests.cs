using System.Collections.Generic;
using System.Linq;
using PrefabComponent.Business;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Reponse;
using Xunit;

namespace Weldalio.Tests.Plugins
{
    /// <summary>
    /// The Hong Kong leading-sector cards: the replied industry indexes, the largest rise first, a click handing
    /// the index on to be cast and a double click handing on the text the plug-in opens.
    /// </summary>
    public class IndustryCardListViewModelTests
    {
        private sealed class Quotes : IQuerySecurityData
        {
            public readonly Dictionary<Security, (string Name, double Change)> Indexes = new Dictionary<Security, (string, double)>();
            public double GetDoubleValue(Security security, Field field) => Indexes.TryGetValue(security, out var i) && field == QuoteFields.rise_percentage ? i.Change : double.NaN;
            public Dictionary<T, double> GetDoubleValues<T>(Security security, IReadOnlyCollection<T> fields) where T : Field => fields.ToDictionary(f => f, f => GetDoubleValue(security, f));
            public string GetStringValue(Security security, Field field) => Indexes.TryGetValue(security, out var i) ? i.Name : null;
            public bool IsExists(Security security) => Indexes.ContainsKey(security);
        }

        [Fact]
        public void CardsRiseMostFirstAndClicksHandOnTheIndex()
        {
            var energy = new Security("USHI1B0001");
            var tech = new Security("USHI1B0002");
            var quotes = new Quotes();
            quotes.Indexes[energy] = ("能源", -0.5);
            quotes.Indexes[tech] = ("科技", 2.25);

            var vm = new IndustryCardListViewModel();
            vm.Show(new[] { energy, tech, new Security("USHI1B0003") }, quotes);

            Assert.Equal(new[] { ("科技", "+2.25%"), ("能源", "-0.50%") }, vm.Cards.Select(card => (card.Name, card.ChangeText)));

            Security selected = null;
            string opened = null;
            vm.HandleSecurityChanged += (sender, security) => selected = security;
            vm.HandleAction += tag => opened = tag;
            vm.Select(vm.Cards[1]);
            vm.Open(vm.Cards[0]);
            Assert.Equal(energy, selected);
            Assert.Equal(tech, Security.FromString(opened));
        }
    }
}
