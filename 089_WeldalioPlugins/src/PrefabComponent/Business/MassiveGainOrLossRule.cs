using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace PrefabComponent.Business
{
    /// <summary>One A share's quote as the 大肉大面 count reads it.</summary>
    public struct MassiveGainOrLossQuote
    {
        public bool MainBoard;
        /// <summary>The rise rate in percent (during the auction: the auction's).</summary>
        public double Rise;
        public double Latest;
        public double High;
        public double Low;
        public double UpperLimit;
        public double LowerLimit;
    }

    /// <summary>
    /// The rules of the 大肉大面 plug-in, as its tip states them: before the open (the call auction, 09:15 to
    /// 09:30) a share counts as 大肉 when its auction rise is at least 8% (Shanghai/Shenzhen main board) or 10%
    /// (other boards), as 大面 when it is at most -8%/-10%; in trading, 大肉 when it is at its limit-up price or
    /// its attack wave (latest - low) / low is at least 10%/15%, 大面 when it is at its limit-down price or its
    /// turn-back wave (latest - high) / high is at most -10%/-15%.
    /// </summary>
    public static class MassiveGainOrLossRule
    {
        public static readonly TimeSpan AuctionStart = new TimeSpan(9, 15, 0);
        public static readonly TimeSpan AuctionEnd = new TimeSpan(9, 25, 0);
        private static readonly (TimeSpan Start, TimeSpan End)[] Sessions =
        {
            (new TimeSpan(9, 30, 0), new TimeSpan(11, 30, 0)),
            (new TimeSpan(13, 0, 0), new TimeSpan(15, 0, 0)),
        };

        /// <summary>
        /// A Shanghai/Shenzhen main-board share: a Shanghai A share but the STAR Market's 68xxxx, a
        /// Shenzhen A share but ChiNext's 30xxxx; Beijing shares are no main board.
        /// </summary>
        public static bool IsMainBoard(Security security)
        {
            string code = security.Code.ToString();
            return security.Market.Equals(Markets.ShanghaiStockA) ? !code.StartsWith("68")
                : security.Market.Equals(Markets.ShenzhenStockA) && !code.StartsWith("30");
        }

        /// <summary>Whether the time of day is in the call auction (09:15 to 09:25 inclusive, by minute).</summary>
        public static bool IsAuction(TimeSpan time) => time >= AuctionStart && time < Sessions[0].Start;

        /// <summary>Whether the time of day is counted: in the auction or in a trading session.</summary>
        public static bool IsCounted(TimeSpan time) => IsAuction(time) || Sessions.Any(s => time >= s.Start && time <= s.End);

        /// <summary>1 for 大肉, -1 for 大面, 0 for neither; a missing value counts as no move.</summary>
        public static int Classify(MassiveGainOrLossQuote quote, bool auction)
        {
            if (auction)
            {
                double line = quote.MainBoard ? 8 : 10;
                return quote.Rise >= line ? 1 : quote.Rise <= -line ? -1 : 0;
            }
            double wave = quote.MainBoard ? 0.10 : 0.15;
            if (quote.Latest > 0 && (quote.UpperLimit > 0 && quote.Latest >= quote.UpperLimit || quote.Low > 0 && (quote.Latest - quote.Low) / quote.Low >= wave))
            {
                return 1;
            }
            if (quote.Latest > 0 && (quote.LowerLimit > 0 && quote.Latest <= quote.LowerLimit || quote.High > 0 && (quote.Latest - quote.High) / quote.High <= -wave))
            {
                return -1;
            }
            return 0;
        }

        /// <summary>The numbers of 大肉 and 大面 shares among the quotes.</summary>
        public static (int Gain, int Loss) Count(IEnumerable<MassiveGainOrLossQuote> quotes, bool auction)
        {
            int gain = 0, loss = 0;
            foreach (var quote in quotes)
            {
                int kind = Classify(quote, auction);
                gain += kind > 0 ? 1 : 0;
                loss += kind < 0 ? 1 : 0;
            }
            return (gain, loss);
        }

        /// <summary>The minutes of the day's time axis (HH:mm): the auction's when asked, then the two sessions'.</summary>
        public static List<string> TimeLabels(bool withAuction)
        {
            var labels = new List<string>();
            if (withAuction)
            {
                AddMinutes(labels, AuctionStart, AuctionEnd);
            }
            foreach (var session in Sessions)
            {
                AddMinutes(labels, session.Start, session.End);
            }
            return labels;
        }

        private static void AddMinutes(List<string> labels, TimeSpan start, TimeSpan end)
        {
            for (var time = start; time <= end; time += TimeSpan.FromMinutes(1))
            {
                labels.Add(DateTime.Today.Add(time).ToString("HH:mm", CultureInfo.InvariantCulture));
            }
        }
    }
}
