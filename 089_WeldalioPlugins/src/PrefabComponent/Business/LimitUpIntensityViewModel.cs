using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PrefabComponent.Base;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Plugins;

namespace PrefabComponent.Business
{
    /// <summary>
    /// 涨停强度: today's and yesterday's limit-up and limit-down figures (count, sealing rate, opened boards) of the
    /// Shanghai/Shenzhen shares, with ChiNext/STAR and ST shares counted where the plug-in's settings say so, as
    /// the SDK's limit-up request gives them. The six cards are the limit-up strength plug-in's; asked on start,
    /// on a filter change and every three minutes while running.
    /// </summary>
    public class LimitUpIntensityViewModel : RefreshingViewModel
    {
        private const string FilterHS = "HS";
        private const string FilterGem = "GEM2STAR";
        private const string FilterSt = "ST";

        private readonly List<string> _filter = new List<string> { FilterHS };
        private readonly LimitlabelDataModel _limitUp = Card("Brush.Red6", "Brush.Red2", "LimitUpAnalyse.RaisingLimit");
        private readonly LimitlabelDataModel _limitUpRate = Card("Brush.Red6", "Brush.Red2", "LimitUpAnalyse.LimitUpClosureRate");
        private readonly LimitlabelDataModel _limitUpOpen = Card("Brush.Red6", "Brush.Red2", "LimitUpAnalyse.DailyLimitOpen");
        private readonly LimitlabelDataModel _limitDown = Card("Brush.Green6", "Brush.Green2", "LimitUpAnalyse.LimitDown");
        private readonly LimitlabelDataModel _limitDownRate = Card("Brush.Green6", "Brush.Green2", "LimitUpAnalyse.LimitDownClosureRate");
        private readonly LimitlabelDataModel _limitDownOpen = Card("Brush.Green6", "Brush.Green2", "LimitUpAnalyse.DropLimitOpen");

        public LimitUpIntensityViewModel() : base(TimeSpan.FromMinutes(3))
        {
            Cards = new[] { _limitUp, _limitUpRate, _limitUpOpen, _limitDown, _limitDownRate, _limitDownOpen };
        }

        /// <summary>The cards in their order on the board (limit-up row, then limit-down row).</summary>
        public IReadOnlyList<LimitlabelDataModel> Cards { get; }

        /// <summary>Raised after the cards took a reply.</summary>
        public event EventHandler CardsChanged;

        /// <summary>Whether ChiNext and STAR shares are counted.</summary>
        public void FilterGem2Star(bool statistics) => SetFilter(FilterGem, statistics);

        /// <summary>Whether ST shares are counted.</summary>
        public void FilterST(bool statistics) => SetFilter(FilterSt, statistics);

        public override Task RefreshAsync() => RequestLimitUpperAsync();

        public async Task RequestLimitUpperAsync()
        {
            if (!IsRunning)
            {
                return;
            }
            var parameters = new QueryLimitUpperParameters { Date = new DateTimeOffset(DateTime.Now), Filter = new List<string>(_filter) };
            var result = await DataCenter.DataAccessor.QueryLimitUpperInfoAsync(parameters);
            if (result?.Value?.Data != null)
            {
                Show(result.Value.Data);
            }
        }

        /// <summary>Fills the cards from a reply: counts as whole numbers, sealing rates as whole percents, "--" where a figure is missing.</summary>
        public void Show(ILimitUpAndLimitDownStatistics data)
        {
            Fill(data.LimitUpInfo, _limitUp, _limitUpRate, _limitUpOpen);
            Fill(data.LimitDownInfo, _limitDown, _limitDownRate, _limitDownOpen);
            CardsChanged?.Invoke(this, EventArgs.Empty);
        }

        private static void Fill(ILimitTwoDayInfo info, LimitlabelDataModel count, LimitlabelDataModel rate, LimitlabelDataModel open)
        {
            count.CurrentData = Count(info?.Today?.ToLimitPriceCount);
            count.YesterdayData = Count(info?.Yesterday?.ToLimitPriceCount);
            rate.CurrentData = Percent(info?.Today?.lockingRate);
            rate.YesterdayData = Percent(info?.Yesterday?.lockingRate);
            open.CurrentData = Count(info?.Today?.FaledLimitCount);
            open.YesterdayData = Count(info?.Yesterday?.FaledLimitCount);
        }

        private static string Count(double? value) => value.HasValue && !double.IsNaN(value.Value) ? ((long)value.Value).ToString() : "--";

        private static string Percent(double? value) => value.HasValue && !double.IsNaN(value.Value) ? ((int)Math.Round(value.Value * 100, 0)) + "%" : "--";

        private static LimitlabelDataModel Card(string dataColor, string titleColor, string title)
        {
            return new LimitlabelDataModel { DataColor = dataColor, BoardTitleColor = titleColor, BoardTitle = title };
        }

        private void SetFilter(string filter, bool statistics)
        {
            if (statistics && !_filter.Contains(filter))
            {
                _filter.Add(filter);
            }
            else if (!statistics)
            {
                _filter.Remove(filter);
            }
        }
    }
}
