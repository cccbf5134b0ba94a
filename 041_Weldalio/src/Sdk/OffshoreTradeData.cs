using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The currency that a security trades in where it is not its market's own (108's header tags show it on their
    /// currency label). The quotes server's currency blocks (人民币, 美元, 欧元, 英镑, 日元) name the securities
    /// of each currency, as SecurityToBlock reads 人民币 for the Hong Kong CNY counter. The blocks are asked for once,
    /// on the first question, and kept until a restart asks for them again; a restart tells ReceiveDataChanged.
    /// </summary>
    public class OffshoreTradeData
    {
        public static readonly OffshoreTradeData instance = new OffshoreTradeData(LoadBlock);

        private static readonly KeyValuePair<Block, string>[] CurrencyBlocks =
        {
            new KeyValuePair<Block, string>(Blocks.RMB, "CNY"),
            new KeyValuePair<Block, string>(Blocks.MY, "USD"),
            new KeyValuePair<Block, string>(Blocks.OY, "EUR"),
            new KeyValuePair<Block, string>(Blocks.YB, "GBP"),
            new KeyValuePair<Block, string>(Blocks.RY, "JPY"),
        };

        private readonly Func<Block, Task<IEnumerable<Security>>> load_block;
        private readonly object sync = new object();
        private Task<Dictionary<Security, OffshoreTradeItem>> loading;

        /// <summary>The data of a block source (the quotes server's block content for the instance).</summary>
        public OffshoreTradeData(Func<Block, Task<IEnumerable<Security>>> load_block)
        {
            this.load_block = load_block;
        }

        public event EventHandler ReceiveDataChanged;

        public async Task<bool> HasDataAsync(Security security)
        {
            return await GetDataAsync(security) != null;
        }

        /// <summary>The security's currency, or null where it trades in none of the blocks' currencies.</summary>
        public async Task<OffshoreTradeItem> GetDataAsync(Security security)
        {
            if (security == null)
            {
                return null;
            }
            var data = await Load();
            return data.TryGetValue(security, out var item) ? item : null;
        }

        /// <summary>Asks for the blocks again (a market's data was restarted) and tells the listeners once they came.</summary>
        public async Task RestartDataFeedAsync()
        {
            lock (sync)
            {
                loading = null;
            }
            await Load();
            ReceiveDataChanged?.Invoke(this, EventArgs.Empty);
        }

        private Task<Dictionary<Security, OffshoreTradeItem>> Load()
        {
            lock (sync)
            {
                return loading ?? (loading = Fetch());
            }
        }

        private async Task<Dictionary<Security, OffshoreTradeItem>> Fetch()
        {
            var data = new Dictionary<Security, OffshoreTradeItem>();
            foreach (var pair in CurrencyBlocks)
            {
                // A security in two blocks keeps the first block's currency.
                foreach (var security in await load_block(pair.Key) ?? Enumerable.Empty<Security>())
                {
                    if (!data.ContainsKey(security))
                    {
                        data[security] = new OffshoreTradeItem(security.Code.ToString(), pair.Value);
                    }
                }
            }
            return data;
        }

        private static Task<IEnumerable<Security>> LoadBlock(Block block)
        {
            var done = new TaskCompletionSource<IEnumerable<Security>>();
            new RequestSecuritiy(block).RequestNewMarketIni((request, reply) =>
                done.TrySetResult((reply as MarketSecurities)?.securities ?? Enumerable.Empty<Security>()));
            return done.Task;
        }
    }

    /// <summary>A security's code and the code of the currency it trades in (CNY, USD, ...).</summary>
    public class OffshoreTradeItem
    {
        public OffshoreTradeItem(string stock_code, string cur_code)
        {
            StockCode = stock_code;
            CurCode = cur_code;
        }

        public string StockCode { get; }

        public string CurCode { get; }
    }
}
