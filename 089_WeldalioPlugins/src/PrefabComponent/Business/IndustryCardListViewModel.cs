using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PrefabComponent.Base;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.DataModel.Business;

namespace PrefabComponent.Business
{
    /// <summary>One card of the Hong Kong leading sectors: the industry index, its name and change.</summary>
    public class IndustryCard
    {
        public IndustryCard(Security security, string name, double change)
        {
            Security = security;
            Name = name;
            Change = change;
        }

        public Security Security { get; }

        public string Name { get; }

        public double Change { get; }

        public string ChangeText => double.IsNaN(Change) ? "--" : Change.ToString("+0.00;-0.00;0.00") + "%";

        /// <summary>The index as text, what the plug-in opens on the quotation page.</summary>
        public string Tag => Security.ToString();
    }

    /// <summary>
    /// 港股领涨板块: the Hong Kong industry indexes (Blocks.HK_HY, the hot-block plug-in's 港股行业) that rise
    /// most, for the industry card plug-in. A click on a card hands its index on through
    /// HandleSecurityChanged (the plug-in casts it to its group), a double click through HandleAction (the
    /// plug-in opens it on the quotation page). Asked on start and every minute while running.
    /// </summary>
    public class IndustryCardListViewModel : RefreshingViewModel
    {
        public const int CardCount = 8;

        private static readonly List<QuoteField> CardFields = new List<QuoteField> { QuoteFields.security_name, QuoteFields.rise_percentage };

        public IndustryCardListViewModel() : base(TimeSpan.FromMinutes(1))
        {
        }

        public event EventHandler<Security> HandleSecurityChanged;

        public event Action<string> HandleAction;

        public ObservableCollection<IndustryCard> Cards { get; } = new ObservableCollection<IndustryCard>();

        public override async Task RefreshAsync()
        {
            if (!IsRunning)
            {
                return;
            }
            var indexes = await RequestTopAsync(Blocks.HK_HY, QuoteFields.rise_percentage, CardCount);
            if (indexes.Count == 0)
            {
                return;
            }
            var quotes = await RequestQuotesAsync(indexes, CardFields);
            if (quotes != null && IsRunning)
            {
                Show(indexes, quotes);
            }
        }

        /// <summary>The cards of the replied indexes, the largest rise first.</summary>
        public void Show(IEnumerable<Security> indexes, IQuerySecurityData quotes)
        {
            var cards = indexes.Where(quotes.IsExists)
                .Select(index => new IndustryCard(index,
                    quotes.GetStringValue(index, QuoteFields.security_name) ?? index.Code.ToString(),
                    quotes.GetDoubleValue(index, QuoteFields.rise_percentage)))
                .OrderByDescending(card => double.IsNaN(card.Change) ? double.MinValue : card.Change)
                .Take(CardCount)
                .ToList();
            Cards.Clear();
            foreach (var card in cards)
            {
                Cards.Add(card);
            }
        }

        public void Select(IndustryCard card)
        {
            HandleSecurityChanged?.Invoke(this, card.Security);
        }

        public void Open(IndustryCard card)
        {
            HandleAction?.Invoke(card.Tag);
        }
    }
}
