/*
 * Turns an auction-period push response into a list of timestamped field dictionaries, one per
 * record that carries a date_time field, plus a merged DataTable and the optional full code from
 * the extra dictionary. Record keys are remapped to share-class quote fields through
 * DataModelConstants, while the original keys stay in each dictionary holding bad_value.
 * Timestamps pass through to_datetime with a fixed offset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Weldalio.Core.Data;
using Weldalio.Core.Protocols;

namespace Weldalio.Core;

//Hs_Auction_Push_List//竞价撮合期间的盘口数据推送返回结果数据对象
// collection of a record
public class AuctionPushDataItemV2
{
    public AuctionPushDataItemV2(DateTime                            date_time,
                                 Dictionary<QuoteField, FieldValue> field_values)
    {
        this.date_time    = date_time;
        this.field_values = field_values;
    }

    public DateTime                              date_time    { get; private set; }
    public Dictionary<QuoteField, FieldValue>? field_values { get; set; }
}

// collection of a curve (includs unit/expend  data )
public class AuctionPushDataV2
{
    public List<AuctionPushDataItemV2> data { get; private set; }
    public DataTable            table;
    public Security?            FullCode;
    public DataResponseV2?      cache { get; set; }

    public AuctionPushDataV2(List<AuctionPushDataItemV2> data)
    {
        this.data = data;
    }

    /// <summary>
    /// Adds timestamp seconds to the Unix epoch, then shifts by minus timezone seconds, plus one
    /// hour when isdaylight is set. For example, timezone -28800 without daylight adds 28800
    /// seconds, which is eight hours.
    /// </summary>
    public DateTime to_datetime(long timestamp, int timezone, bool isdaylight)
    {
        var unix_begin_datetime = DateTime.SpecifyKind(new DateTime(1970, 1, 1, 0, 0, 0), DateTimeKind.Utc)
                                          .AddSeconds(timestamp);
        var offsetsec = -timezone + (isdaylight ? 3600 : 0);
        return unix_begin_datetime.AddSeconds(offsetsec);
    }

    public AuctionPushDataV2(DataResponseV2 rsp_v2)
    {
        // unit part
        var listd = rsp_v2.GetDataSetToDictionaryList();
        table = rsp_v2.AsMergedSingleDataTable();
        data = new List<AuctionPushDataItemV2>();
        // With no records, data stays empty and FullCode stays null, but table is already filled.
        if (listd.Count == 0)
            return;

        // expend part
        var dic_e = rsp_v2.GetExtraDic();
        if (dic_e.ContainsKey(QuoteFields.full_code))
            FullCode = new Security(dic_e[QuoteFields.full_code].ValueAsString());

        bool isDaylight = false;
        data = new List<AuctionPushDataItemV2>();
        foreach (var item in listd)
            if (item.ContainsKey(QuoteFields.date_time)) // first field
            {
                var transTime = to_datetime((int)(item[QuoteFields.date_time].value!), -28800, isDaylight);

                // we need convert all of the field into quote feild
                var dic = new Dictionary<QuoteField, FieldValue>();
                foreach (var i in item.Keys)
                    dic[i as QuoteField] = FieldValue.bad_value;

                // Runs after the placeholders, so a remapped key that equals an original key ends
                // up with the real value instead of bad_value.
                foreach (var pair in item)
                    dic[DataModelConstants.GetQuoteField(pair.Key.FieldID, TradeClass.shares)] = new FieldValue(pair.Value.value);

                data.Add(new AuctionPushDataItemV2(transTime, dic));
            }
    }
}
