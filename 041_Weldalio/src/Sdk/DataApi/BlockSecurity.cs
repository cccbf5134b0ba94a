/*
 * Represents a block as a Security whose market is the BLOCK tag and whose code is the block id,
 * and tests a Security for that tag.
 */
using Weldalio.Core;
using Weldalio.Core.Data;
using System.Text.Json;

namespace Weldalio.Sdk.DataApi
{
    public static class BlockSecurity
    {
        private static readonly string BLOCKSECURITYTAG = "BLOCK";

        public static Security MakeBlockSecurity(Block block)
        {
            return new Security(BLOCKSECURITYTAG, $"{block.id}");
        }

        public static bool IsBlockSecurity(this Security security)
        {
            return $"{security.Market}" == BLOCKSECURITYTAG;
        }
    }
}
