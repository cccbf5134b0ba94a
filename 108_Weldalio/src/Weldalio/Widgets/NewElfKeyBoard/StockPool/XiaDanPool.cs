/*
 * Offers order-entry shortcut texts as keyboard-elf results when the XIADAN_PANZI feature is
 * enabled. QueryKey matches the typed key against a fixed table of shortcuts. Each hit is returned
 * as a SPECIAL item whose code and display value are the shortcut itself.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Widgets.NewElfKeyBoard.StockPool
{
    public class XiaDanPool : StockPoolAbstraction
    {
        public XiaDanPool(StockFromWhereType type, PoolDisplayType responsetype) : base(type, responsetype)
        {
        }

        public override void InitPool()
        {
        }

        /// <summary>
        /// Holds 44 shortcuts: 22 built from ++, --, and + or - followed by 1 to 5 or 01 to 05,
        /// plus the same 22 with a leading dot. Each shortcut maps to its description text.
        /// </summary>
        private Dictionary<string, string> Queck_XD_Dic { get; } = new Dictionary<string, string>()
        {
            {"++","涨停价买入（慎）"},
            {"+1","卖一价买入"},
            {"+2","卖二价买入"},
            {"+3","卖三价买入"},
            {"+4","卖四价买入"},
            {"+5","卖五价买入"},
            {"+01","买一价买入"},
            {"+02","买二价买入"},
            {"+03","买三价买入"},
            {"+04","买四价买入"},
            {"+05","买五价买入"},
            {"--","跌停价卖出"},
            {"-1","买一价卖出"},
            {"-2","买二价卖出"},
            {"-3","买三价卖出"},
            {"-4","买四价卖出"},
            {"-5","买五价卖出"},
            {"-01","卖一价卖出"},
            {"-02","卖二价卖出"},
            {"-03","卖三价卖出"},
            {"-04","卖四价卖出"},
            {"-05","卖五价卖出"},
            {".++","涨停价买入（慎）"},
            {".+1","卖一价买入"},
            {".+2","卖二价买入"},
            {".+3","卖三价买入"},
            {".+4","卖四价买入"},
            {".+5","卖五价买入"},
            {".+01","买一价买入"},
            {".+02","买二价买入"},
            {".+03","买三价买入"},
            {".+04","买四价买入"},
            {".+05","买五价买入"},
            {".--","跌停价卖出"},
            {".-1","买一价卖出"},
            {".-2","买二价卖出"},
            {".-3","买三价卖出"},
            {".-4","买四价卖出"},
            {".-5","买五价卖出"},
            {".-01","卖一价卖出"},
            {".-02","卖二价卖出"},
            {".-03","卖三价卖出"},
            {".-04","卖四价卖出"},
            {".-05","卖五价卖出"}
        };

        public override async Task<ResponseDataModel<CodeListItem>> QueryKey(string key)
        {
            var PoolResultCache = new ResponseDataModel<CodeListItem>()
            {
                DisPlayNames = PoolDisplayType
            };
            // Nothing is offered unless the XIADAN_PANZI special config is on.
            if (!Helpers.GetSpecialConfig(Functions.XIADAN_PANZI))
            {
                return PoolResultCache;
            }
            // Also requires a current security that is not null or bad and whose market is not
            // Shanghai B, Shenzhen B or Shanghai CDR.
            if (!Security.IsNullOrBad(Helpers._Security) && Helpers._Security.Market != Weldalio.DataModel.Business.Markets.ShanghaiStockB && Helpers._Security.Market != Weldalio.DataModel.Business.Markets.ShenzhenStockB && Helpers._Security.Market != Weldalio.DataModel.Business.Markets.ShanghaiCDR)
            {
                foreach (var item in Queck_XD_Dic)
                {
                    // Substring match on the shortcut: key +0 hits +01 to +05 and .+01 to .+05,
                    // and an empty key matches all 44 entries because IndexOf returns 0.
                    if (item.Key.IndexOf(key) >= 0)
                    {
                        var codeitem = new CodeListItem("SPECIAL", item.Key, item.Value, item.Key);
                        PoolResultCache.Add(codeitem);
                    }
                }
            }
            return PoolResultCache;
        }
    }
}
