/*
 * Searches the locally cached block index for a key and returns the matching entries as 板块 items
 * under the SPECIAL market.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Threading.Tasks;

namespace Weldalio.Widgets.NewElfKeyBoard.StockPool
{
    public class ElfBoardCachePool : StockPoolAbstraction
    {
        public ElfBoardCachePool(StockFromWhereType type, PoolDisplayType responsetype) : base(type, responsetype)
        {
        }

        public override void InitPool()
        {
        }

        public override async Task<ResponseDataModel<CodeListItem>> QueryKey(string key)
        {
            var PoolResultCache = new ResponseDataModel<CodeListItem>()
            {
                DisPlayNames = PoolDisplayType
            };
            try
            {
                // Iterates a copy of the cache, so the loop never enumerates the live collection.
                foreach (var item in KeyElfCache.index_key_list.ToArray())
                {
                    // The block code is the id in hex, left-padded to four digits and prefixed: id
                    // 26 gives 1A, then 001A, then BK001A.
                    var blockcodeStr = item.Value.id.ToString("X2");
                    var zeroZeroLength = blockcodeStr.Length;
                    for (int i = 0; i < 4 - zeroZeroLength; i++)
                    {
                        blockcodeStr = blockcodeStr.Insert(0, "0");
                    }
                    blockcodeStr = "BK" + blockcodeStr;
                    // Substring match against the block code, the upper-cased name or the cache
                    // key; the key itself is not case-folded.
                    if (blockcodeStr.IndexOf(key) >= 0 || item.Value.name.ToUpper().IndexOf(key) >= 0 || item.Key.IndexOf(key) >= 0)
                    {
                        // The item code is the unpadded hex id, while the padded BK form is its
                        // display value.
                        var codeitem = new CodeListItem("SPECIAL", item.Value.id.ToString("X2"), item.Value.name, blockcodeStr,"板块");
                        PoolResultCache.Add(codeitem);
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return PoolResultCache;
        }
    }
}
