/*
 * Computes the percentage change of a custom index made from a block's securities and writes it to
 * the block's Zdf. The index is keyed by a per-instance ID and the user id, created or updated on
 * a remote quote service over HTTP, then queried for its previous close and latest price. Init
 * acts only on its first call: it hooks the instance to the shared Calculator timer for its
 * interval and starts the first check, after which each tick polls again while
 * KycTimers.IsTimesEnabled is set. The isHasCheckTable and isHasCreateTable flags stop the setup
 * request being sent once it succeeds.
 */
using Weldalio.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using System.Timers;

namespace Weldalio.Widgets
{
    public class ZdfCaluculator
    {
        /// <summary>
        /// Slots: {0} user id, {1} index ID, {2} grouped code list, {3} action such as create or
        /// change.
        /// </summary>
        static string CreateUrl = "http://zdyzs.quotes.example/index/?reqtype=1&action={3}&userid={0}&indexid={1}&codelist={2}";
        /// <summary>
        /// Slots: {0} user id, {1} index ID, {2} field list, {3} an increasing counter so
        /// successive URLs differ.
        /// </summary>
        static string QueryUrl = "http://zdyzs.quotes.example/index/?reqtype=2&userid={0}&indexid={1}&version=0&datetime=0(0-0)&rettype=4&datatype={2}&temp={3}";

        int tempid = 0;
        const string baseUri = "http://zdyzs.quotes.example";
        RecommendBlockData Block;

        List<Security> Securities { get;  set; } = new List<Security>();
        string _id = string.Empty;
        TimeSpan TimeSpan;

        bool isFirst = true;
        bool isHasCreateTable = false;
        bool isHasCheckTable = false;

        public ZdfCaluculator(List<Security> securities,RecommendBlockData block,TimeSpan span)
        {
            TimeSpan = span;
            this.Block = block;
            this.Securities = securities;
        }
        /// <summary>
        /// Other calculators sharing this interval's timer add their own handlers, so when polling
        /// is disabled this stops the timer for all of them.
        /// </summary>
        private async void Timer_Elapsed( object sender, ElapsedEventArgs e)
        {
            if (KycTimers.IsTimesEnabled)
            {
                await GetRisePercentageAsync(false);
            }
            else
            {
                (sender as System.Timers.Timer).Stop();
            }
        }
        public string ID
        {
            get
            {
                // Built once per instance: a GlobalId value of 26 is hex 1a, lack = max(0, 6 - 2 -
                // 1) = 3, giving h1 + 000 + 1a = h10001a; shorter hex parts are padded to five
                // digits.
                if (string.IsNullOrEmpty(_id))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("h1");
                    string str = Convert.ToString(Util.Singleton<GlobalId>.GetInstance().GetId(),16);
                    int lack=Math.Max(0, 6-str.Length-1 );
                    for (int i = 0; i < lack; i++)
                        sb.Append("0");
                    sb.Append(str);
                    _id = sb.ToString();
                    return _id;
                }
                else 
                    return _id;
            }
        }

        public void Init()
        {
            // Only the first call proceeds; later calls return at once.
            if (!isFirst)
                return;

            var timer = KycTimers.AddOrGetTimer(new TimerKey(TimeSpan,KycTimerType.Calculator));
            timer.Stop();
            isFirst = false;
            // Removing before adding keeps this handler from being attached twice to the shared
            // timer.
            timer.Elapsed -= Timer_Elapsed;
            timer.Elapsed += Timer_Elapsed;
            timer.Start();
            if (!isHasCheckTable)
            {
                // Not awaited, so Init returns before the first request finishes. The else branch
                // runs only if GetRisePercentageAsync already completed the check before Init.
                GetRisePercentageAsync(true);
            }
            else 
            { 
                if(!isHasCreateTable)
                    ActionSecuritiesToCustomTable("create");
                else
                    ActionSecuritiesToCustomTable("change");
            }

        }

        public async Task GetRisePercentageAsync(bool Force)
        { 
            // Force lets the first check run even with no securities; timer polls skip an empty or
            // null list.
            if(!Force)
            {
                if (Securities == null || Securities.Count == 0)
                    return;
            }
            var userID = Weldalio.Sdk.NewProtocol.CurrentToken.Info.UserID;
            var hex_id = ID;
            // Each call sends a new counter value; an empty or null reply returns with Zdf
            // unchanged.
            var str_reply = await Globals.HttpGetStringAsync(string.Format(QueryUrl, userID, hex_id, "1,6,10", ++tempid), false);
            if (string.IsNullOrEmpty(str_reply))
                return;
            // On the first reply, an unknown index is created; otherwise its code list is replaced
            // with "change". Both flags are then set, unless that request failed, so this runs
            // until it succeeds once.
            if (!isHasCheckTable)
            {
                bool success;
                if (str_reply.Contains("ud-index not found"))
                { 
                    success = await ActionSecuritiesToCustomTable("create");
                }
                else
                {
                    success = await ActionSecuritiesToCustomTable("change");
                }
               
                if (success)
                {
                    isHasCheckTable = true;
                    isHasCreateTable = true;
                }

            }
            // The reply's first line holds field ids and the second line holds values at the same
            // positions. Field 6 is the previous close and field 10 is the latest price. A previous
            // close that fails to parse is left as 0; a missing or unparsable latest price is NaN.
            var arr = str_reply.Split('\n');
            if (arr.Length > 1)
            {
                var args = arr[0].Split(',');
                var reply = arr[1].Split(',');
                double preclose = 0, latest = double.NaN;
                var index = 0;
                foreach (var arg in args)
                {
                    if (arg == "6")
                    {
                        // A missing field 6 also leaves preclose at 0, which makes SetPercentage
                        // return NaN.
                        double.TryParse(reply[index], out preclose);
                    }
                    else if (arg == "10")
                    {
                        if (!double.TryParse(reply[index], out latest))
                            latest = double.NaN;
                    }
                    index++;
                }
                // Written on every reply with at least two lines, so block subscribers are
                // notified on each such poll.
                Block.Zdf = SetPercentage(latest, preclose);
            }
        }

        /// <summary>
        /// Builds the codes grouped by market as "market(code1,code2);market2(...)". A failed
        /// request returns false and leaves the block's Zdf unchanged.
        /// </summary>
        async Task<bool> ActionSecuritiesToCustomTable(string Action)
        {
            try
            {
                var userID = Weldalio.Sdk.NewProtocol.CurrentToken.Info.UserID;
                var hex_id = ID;
                var JalsavanMarketCache = new Dictionary<string, List<string>>();
                // Example: c1 and c2 in market M1 and c3 in M2 give M1(c1,c2);M2(c3).
                foreach(var it in Securities)
                {
                    string market =it.Market.ToString();
                    if (!JalsavanMarketCache.ContainsKey(market))
                        JalsavanMarketCache.Add(market, new List<string>());
                    JalsavanMarketCache[market].Add(it.Code.ToString());
                }

                var JalsavanSecuritySet = string.Empty;
                foreach (var it in JalsavanMarketCache)
                { 
                    string chunk = string.Empty;
                    foreach (var code in it.Value)
                    {
                        if (!string.IsNullOrEmpty(chunk))
                            chunk += ",";
                        chunk += code;
                    }

                    if (!string.IsNullOrEmpty(JalsavanSecuritySet))
                        JalsavanSecuritySet += ";";
                    JalsavanSecuritySet += $"{it.Key}({chunk})";
                }
                var str_reply = await Globals.HttpGetStringAsync(string.Format(CreateUrl, userID, hex_id,JalsavanSecuritySet, Action), false);
                // Only a null reply counts as failure; an empty string still returns true.
                if (str_reply == null)
                {
                    return false;
                }
                if (!isHasCreateTable)
                {
                    isHasCreateTable = true;
                }
                // Not awaited: a non-forced poll starts right after the table update so Zdf
                // refreshes.
                GetRisePercentageAsync(false);
                return true;
            }
            catch (Exception)
            {
                // Any exception, such as one from reading the current token, returns false.
                return false;
            }
        }

        double SetPercentage(double latest, double preclose)
        {
            var invalidRedMask = new OutputView();
            // NaN when either input is NaN or preclose is zero or negative, which also avoids
            // dividing by zero.
            if (double.IsNaN(latest) || double.IsNaN(preclose) || preclose <= 0)
            {
                return double.NaN;
            }

            // Example: latest 10.5 and preclose 10 give 0.5 / 10 * 100 = 5 percent; latest 9 gives
            // -10.
            return ((latest - preclose) / preclose) * 100;
        }
    }

}
