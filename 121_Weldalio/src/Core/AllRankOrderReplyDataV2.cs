/*
 * Builds a rank-order reply from a DataResponseV2. Each stock-order item in the response becomes
 * one RankOrder_ReplyDataV2 in list, and statistics are recorded for the response whether or not
 * it loaded. Price and count use the push conversion for push responses and the response
 * conversion for every other response.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Weldalio.Core.Data;
using Weldalio.Core.Protocols;

namespace Weldalio.Core;

public class AllRankOrderReplyDataV2 : ReplyData
{
    public int                     ErrorCode;
    public List<RankOrder_ReplyDataV2> list = new();

    public AllRankOrderReplyDataV2()
    {
    }

    public AllRankOrderReplyDataV2(DataResponseV2 data_response_v2)
    {
        // Taken before loading so the recorded statistics cover the conversion time. A bad
        // response leaves list empty but still gets statistics.
        var startTime = DateTime.Now;
        if (!data_response_v2.IsBad) LoadResponseV2(data_response_v2);

        AddStatisticInfo(new List<DataResponseV2> { data_response_v2 }, startTime);
    }

    private void LoadResponseV2(DataResponseV2 data_response)
    {
        try
        {
            var conversion = HxLongConversion.AsResponse;
            if (data_response.IsPushResponse) conversion = HxLongConversion.AsPush;

            // An exception thrown while converting escapes the constructor, so AddStatisticInfo is
            // then skipped.
            foreach (var item in data_response.AsStockOrderDataList())
            {
                var order = new RankOrder_ReplyDataV2((uint)item.info.m_lTime,
                                                      item.info.m_hxPrice.ToDouble(conversion),
                                                      item.info.m_hxCount.ToDouble(conversion),
                                                      (uint)item.info.m_nRecord,
                                                      (uint)item.info.m_nTotal,
                                                      (uint)item.info.m_nOrderLength,
                                                      item.volumes)
                {
                    old_market = item.Market,
                    old_code   = item.code
                };
                list.Add(order);
            }
        }
        catch (Exception)
        {
            // pass conversion failures on to the caller
            throw;
        }
    }
}
