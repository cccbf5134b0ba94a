/*
 * Turns the text of a DataResponseV2 into a flat list of securities, pairing every code with the
 * market named at the start of its segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    public class BlockContent
    {
        public List<Security> Securities { get; } = new List<Security>();

        public static BlockContent ParseFromDataResponseV2(DataResponseV2 data_response)
        {
            var block_content = new BlockContent();
            // Semicolons separate market segments, and RemoveEmptyEntries drops empty ones, such
            // as the one after a trailing ';'.
            var markets = data_response.AsString().Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);

            foreach (string market in markets)
            {
                // All three delimiters count the same, so "A(x,y)" and "A,x,y" both give [A, x,
                // y]. A segment made only of delimiters leaves parts empty, and parts[0] then
                // throws.
                var parts = market.Split(new char[]{'(', ',', ')'}, StringSplitOptions.RemoveEmptyEntries).ToList();

                var market2 = Market.Parse(parts[0]);
                parts.RemoveAt(0);
                // A segment with a market but no codes adds nothing. Duplicate codes are added
                // once for each time they appear.
                foreach (var item in parts)
                {
                    var item2 = new Code(item);
                    block_content.Securities.Add(new Security(market2, item2));

                }
            }
            return block_content;
        }
    }
}
