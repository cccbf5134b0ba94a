/*
 * Turns a position-query reply into a list of securities, each paired with a dictionary of its
 * field values. LoadPositionInfoData must be awaited before Calc: it reads table rows, passes the
 * requested fields through IntradeUtility.ResetCalculatorIds, then asks the data center to resolve
 * the raw codes into securities. Calc afterwards merges optional extra per-security values and
 * fills the computed fields in place.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Product.B2B;

/// <summary>
/// Securities, Count and their distinct forms are recomputed from SecurityFieldsList on every read,
/// so duplicates of one security count separately in Count but once in DistinctCount.
/// </summary>
public class PositionInfoItem : IntradeResponseItem<PositionInfoReplyData>
{
    /// <summary>
    /// 出现的证券列表
    /// </summary>
    public List<Security> Securities => SecurityFieldsList.Select(s => s.Key).ToList();

    /// <summary>
    /// 出现过的不重复证券列表
    /// </summary>
    public List<Security> DistinctSecurities => Securities.Distinct().ToList();

    /// <summary>
    /// 持仓的数量
    /// </summary>
    public int Count => SecurityFieldsList.Count;

    /// <summary>
    /// 持仓不同的证券数量
    /// </summary>
    public int DistinctCount => Securities.Distinct().Count();

    /// <summary>
    /// 持仓的总数量
    /// </summary>
    public int Total { get; set; }

    /// <summary>
    /// 每个持仓及其数据
    /// </summary>
    public List<KeyValuePair<Security, Dictionary<Field, object>>> SecurityFieldsList { get; } = new List<KeyValuePair<Security, Dictionary<Field, object>>>();

    public PositionInfoItem(IntradeResponse rsp) : base(rsp)
    {
        if (IsBad)
        {
            return;
        }
        // Total takes the server's "total"; a count reply, which carries only "count", gives that.
        if (int.TryParse(Data?.Total ?? Data?.Count, out int count))
        {
            Total = count;
        }
    }

    /// <summary>
    /// 填充SecurityFieldsList字段
    /// </summary>
    /// <param name="fields"></param>
    /// <returns></returns>
    public async Task LoadPositionInfoData(ICollection<IntradeField> fields)
    {
        if (IsBad)
        {
            return;
        }
        // Clearing first makes reloading replace earlier results instead of appending.
        SecurityFieldsList.Clear();
        Total = 0;
        if (int.TryParse(Data?.Total ?? Data?.Count, out int count))
        {
            Total = count;
        }

        var table = Data?.Table?.TableItems;
        // No table leaves the list empty with Total still set.
        if (table == null) return;
        // 这里的Fields 为 PositionInfo, PositionInfoTrader, PositionInfoCustom 之类，
        // 由PositionView传过来, 有可能带 AverageCostPrice, MarketValue, BalanceCount, ProfitLoss, LastPrice, StockTradeType 这样的自算字段，需要过滤掉
        fields = IntradeUtility.ResetCalculatorIds(fields.ToList());
        // 股票代码列表
        List<string> stock_codes = new List<string>();
        // 营业部,股东代码,市场  转 spotcode
        List<KeyValuePair<Security, Dictionary<Field, object>>> code_field_kv_list = new List<KeyValuePair<Security, Dictionary<Field, object>>>();
        // Rows without a code (xd_2102) are skipped; each code is queued once for resolution, but
        // every row keeps its own entry.
        foreach (var row in table)
        {
            if (row.TryGetValue("xd_2102", out string code))
            {
                if (!stock_codes.Contains(code))
                {
                    stock_codes.Add(code);
                }

                Security sec;
                if (row.TryGetValue("xd_2290", out string market))
                {
                    sec = new Security(market, code);
                }
                else
                {
                    // Without a market column the security gets BadMarket, which later makes the
                    // match use the code alone.
                    sec = new Security(Market.BadMarket, code);
                }

                Dictionary<Field, object> fieldDictionary = new Dictionary<Field, object>();
                // Only requested fields present in the row are copied, as raw strings; absent ones
                // are left out rather than set to null.
                foreach (var field in fields)
                {
                    if (row.TryGetValue(field.IntradeID, out string value))
                    {
                        fieldDictionary[field] = value;
                    }
                }
                code_field_kv_list.Add(new KeyValuePair<Security, Dictionary<Field, object>>(sec, fieldDictionary));
            }
        }
        // No usable codes means no data-center request and an empty list.
        if (stock_codes.Count == 0)
        {
            return;
        }
        var reply = new SearchLikeSecurityReplyData(await NewProtocol.DataCenter.RequestFuzzySecurityV2(stock_codes, "", null)); // 申请转换代码
        // SecurityFieldsList 为转共代码后的证券列表
        foreach (var code_field_kv in code_field_kv_list)
        {
            var code = code_field_kv.Key.Code.ToString();
            Security fuzzy_sec;
            // Example: a row with code 600000 and no market takes the first returned security with
            // that code; with a market, both the parent market's id and the code must match.
            if (Market.IsNullOrBad(code_field_kv.Key.Market))
            {
                fuzzy_sec = reply.securities.FirstOrDefault(sec => sec.Code.ToString() == code);
            }
            else
            {
                var market = code_field_kv.Key.Market.ParentMarket.OldIdOrNewMarket;
                fuzzy_sec = reply.securities.FirstOrDefault(sec => sec.Market.ParentMarket.OldIdOrNewMarket == market && sec.Code.ToString() == code);
            }

            // Unresolved rows are kept as BadSecurity so the row count and order still match the
            // table.
            if (fuzzy_sec == null)
            {
                fuzzy_sec = Security.BadSecurity;
            }
            SecurityFieldsList.Add(new KeyValuePair<Security, Dictionary<Field, object>>(fuzzy_sec, code_field_kv.Value));
        }
    }

    /// <summary>
    /// 计算自算字段
    /// </summary>
    /// <param name="fields"></param>
    /// <param name="sec_dic"></param>
    public void Calc(ICollection<IntradeField> fields, Dictionary<Security, Dictionary<Field, object>> sec_dic = null)
    {
        foreach (var kv in SecurityFieldsList)
        {
            var sec = kv.Key;
            var field_dic = kv.Value;
            // Extra values for this security are merged into its dictionary before calculating, so
            // computed fields can use them; the dictionaries are changed in place.
            if (sec_dic != null && sec_dic.TryGetValue(sec, out var field_dic_temp))
            {
                IntradeUtility.MergeFieldDictionary(field_dic, field_dic_temp);
            }
            IntradeUtility.Calculate(fields, sec, field_dic);
        }
    }
}
