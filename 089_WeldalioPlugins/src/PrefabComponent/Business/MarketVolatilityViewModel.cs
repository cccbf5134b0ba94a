using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PrefabComponent.Base;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.DataModel.Business;
using Weldalio.Plugins;
using Weldalio.Sdk;

namespace PrefabComponent.Business
{
    /// <summary>One market move on the timeline: its time and title.</summary>
    public class EventTimelineModel
    {
        public EventTimelineModel(string time, string description)
        {
            Time = time;
            Description = description;
        }

        public string Time { get; }

        public string Description { get; }
    }

    /// <summary>One entry of the market-move timeline: the move and the tags of the stocks it names.</summary>
    public class EventTimelineItem
    {
        public EventTimelineItem(string time, string description)
        {
            EventTimelineModel = new EventTimelineModel(time, description);
        }

        public EventTimelineModel EventTimelineModel { get; }

        public MultiTagsCollectionViewModel Content { get; } = new MultiTagsCollectionViewModel();
    }

    /// <summary>
    /// 大盘异动, for the market-volatility plug-in: the market-move file that 108's watch-tools widget
    /// reads (a list of moves: maintitle, stocklist as "code:value" pairs, rtime), shown as a timeline of the
    /// selected day, newest first, each move with a tag per stock (name and live rise rate; its security as the
    /// tag's extension, which a click hands on through HandleAction). Asked on start and every 30 seconds while
    /// running (the watch-tools widget's period).
    /// </summary>
    public class MarketVolatilityViewModel : RefreshingViewModel
    {
        public const string MarketChangeFile = "/zx/freeclient/homepage/marketchange.json";

        private static readonly List<QuoteField> TagFields = new List<QuoteField> { QuoteFields.security_name, QuoteFields.rise_percentage };

        private readonly List<(DateTime Time, string Title, List<string> Codes)> _moves = new List<(DateTime, string, List<string>)>();
        private readonly Dictionary<string, Security> _securities = new Dictionary<string, Security>();
        private readonly Dictionary<Security, (string Name, double Rise)> _quotes = new Dictionary<Security, (string, double)>();
        private DateTime? _selectedDate;

        public MarketVolatilityViewModel() : base(TimeSpan.FromSeconds(30))
        {
        }

        /// <summary>A stock tag was clicked: its security as text.</summary>
        public event Action<string> HandleAction;

        public ObservableCollection<EventTimelineItem> TimeLineCollection { get; } = new ObservableCollection<EventTimelineItem>();

        /// <summary>The day shown; null shows every move of the file.</summary>
        public DateTime? SelectedDate
        {
            get => _selectedDate;
            set
            {
                if (SetProperty(ref _selectedDate, value?.Date))
                {
                    Rebuild();
                }
            }
        }

        public override async Task RefreshAsync()
        {
            if (!IsRunning)
            {
                return;
            }
            await LoadMovesAsync();
            var securities = _securities.Values.Distinct().ToList();
            if (securities.Count == 0)
            {
                return;
            }
            var quotes = await RequestQuotesAsync(securities, TagFields);
            if (quotes != null && IsRunning)
            {
                ShowQuotes(securities, quotes);
            }
        }

        /// <summary>The day of the latest move in the file, else the server's day.</summary>
        public async Task<DateTime> GetTradeTimeAsync()
        {
            if (_moves.Count == 0)
            {
                await LoadMovesAsync();
            }
            return _moves.Count > 0 ? _moves.Max(move => move.Time).Date : DataCenter.Current.ServerTimeV2.Date;
        }

        private async Task LoadMovesAsync()
        {
            var reply = new InfoServerFileReplyData(await NewProtocol.DataCenter.RequestInfoServerFileV2(MarketChangeFile));
            if (string.IsNullOrEmpty(reply.data))
            {
                return;
            }
            ShowMoves(reply.data);
            var unknown = _moves.SelectMany(move => move.Codes).Distinct().Where(code => !_securities.ContainsKey(code)).ToList();
            if (unknown.Count > 0)
            {
                ShowSecurities(new SearchLikeSecurityReplyData(await NewProtocol.DataCenter.RequestFuzzySecurityV2(unknown)).securities);
            }
        }

        /// <summary>The moves of the market-move file (a JSON list); a move without its three values is skipped.</summary>
        public void ShowMoves(string file)
        {
            _moves.Clear();
            using (var document = System.Text.Json.JsonDocument.Parse(file))
            {
                foreach (var move in document.RootElement.EnumerateArray())
                {
                    if (move.TryGetProperty("maintitle", out var title) && move.TryGetProperty("stocklist", out var stocks)
                        && move.TryGetProperty("rtime", out var time) && time.TryGetInt64(out var seconds))
                    {
                        var codes = stocks.ToString().Split(',').Select(pair => pair.Split(':'))
                            .Where(pair => pair.Length == 2).Select(pair => pair[0]).ToList();
                        _moves.Add((Weldalio.Sdk.Misc.converter.to_datetime(seconds), title.ToString(), codes));
                    }
                }
            }
            Rebuild();
        }

        /// <summary>The securities the codes of the moves stand for.</summary>
        public void ShowSecurities(IEnumerable<Security> securities)
        {
            foreach (var security in securities.Where(security => !Security.IsNullOrBad(security)))
            {
                _securities[security.Code.ToString()] = security;
            }
            Rebuild();
        }

        /// <summary>The tagged stocks' names and rise rates.</summary>
        public void ShowQuotes(IEnumerable<Security> securities, IQuerySecurityData quotes)
        {
            foreach (var security in securities.Where(quotes.IsExists))
            {
                _quotes[security] = (quotes.GetStringValue(security, QuoteFields.security_name), quotes.GetDoubleValue(security, QuoteFields.rise_percentage));
            }
            Rebuild();
        }

        private void Rebuild()
        {
            TimeLineCollection.Clear();
            var moves = _moves.Where(move => _selectedDate == null || move.Time.Date == _selectedDate).OrderByDescending(move => move.Time);
            foreach (var move in moves)
            {
                var item = new EventTimelineItem(move.Time.ToString("HH:mm"), move.Title);
                foreach (var code in move.Codes)
                {
                    _securities.TryGetValue(code, out var security);
                    var quote = security != null && _quotes.TryGetValue(security, out var held) ? held : (Name: null, Rise: double.NaN);
                    // Stock names and figures, not texts to translate: set as SetTagsInfo sets them, without its language lookup.
                    var tag = new MultiTagsViewModel { KeyClickedAction = text => HandleAction?.Invoke(text) };
                    tag.MultiTagsModel.Key = quote.Name ?? code;
                    tag.MultiTagsModel.Value = double.IsNaN(quote.Rise) ? "--" : quote.Rise.ToString("+0.00;-0.00;0.00") + "%";
                    tag.MultiTagsModel.Extension = security?.ToString() ?? string.Empty;
                    tag.MultiTagsModel.KeyForegroundKey = "Brush.SecurityName";
                    tag.MultiTagsModel.FontSize = 12;
                    item.Content.MultiTagsCollection.Add(tag);
                }
                TimeLineCollection.Add(item);
            }
        }
    }
}
