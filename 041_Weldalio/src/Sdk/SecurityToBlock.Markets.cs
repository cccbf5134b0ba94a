using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk
{
    /// <summary>
    /// What a block covers, in markets and entries: the futures boards that stand for a whole market (the
    /// quote table's block-to-market map), and for every other block the
    /// securities that the quotes server gave for it (see <see cref="IsInBlock"/>).
    /// </summary>
    public partial class SecurityToBlock
    {
        /// <summary>How an entry of a block names its securities: all of a market, a code prefix, or one security.</summary>
        public enum WildCardsType
        {
            AllSecurity,
            WildCardType,
            Security,
        }

        /// <summary>One entry of a block within a market.</summary>
        public class BlockRegexInfo
        {
            public WildCardsType WildCards;
            public string RegexString;
        }

        /// <summary>The futures boards that stand for a whole market: the quote table's own map (068).</summary>
        private static Dictionary<Block, Market> MarketBlocks => Weldalio.Table.TableFieldHelper.BlockMarketMap;

        /// <summary>A block that stands for a whole market.</summary>
        public bool IsMarketBlock(Block block) => block != null && MarketBlocks.ContainsKey(block);

        /// <summary>The market a market block stands for; else the markets of the block's securities known so far.</summary>
        public IEnumerable<Market> GetMarkets(Block block)
        {
            if (block == null)
            {
                return Enumerable.Empty<Market>();
            }
            if (MarketBlocks.TryGetValue(block, out var market))
            {
                return new[] { market };
            }
            return GetKnownSecurities(block).Select(security => security.Market).Distinct().ToList();
        }

        /// <summary>
        /// The block's entries by market: a market block is all of its market, every other block lists each
        /// security known so far on its own.
        /// </summary>
        public IReadOnlyDictionary<Market, List<BlockRegexInfo>> GetBlockRegexs(Block block)
        {
            var result = new Dictionary<Market, List<BlockRegexInfo>>();
            if (block == null)
            {
                return result;
            }
            if (MarketBlocks.TryGetValue(block, out var market))
            {
                result[market] = new List<BlockRegexInfo> { new BlockRegexInfo { WildCards = WildCardsType.AllSecurity } };
                return result;
            }
            foreach (var group in GetKnownSecurities(block).GroupBy(security => security.Market))
            {
                result[group.Key] = group.Select(security => new BlockRegexInfo { WildCards = WildCardsType.Security, RegexString = security.Code.ToString() }).ToList();
            }
            return result;
        }

        /// <summary>The securities of the block that have arrived; the first call asks the server for them.</summary>
        private ICollection<Security> GetKnownSecurities(Block block)
        {
            var securities = members.GetOrAdd(block.id, id =>
            {
                Load(block);
                return null;
            });
            return (ICollection<Security>)securities ?? new Security[0];
        }
    }
}
