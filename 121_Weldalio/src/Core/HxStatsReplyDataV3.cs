/*
 * Merges several version-3 data responses into one table keyed by security, holding per-field
 * values, and keeps the reported total count. Bad responses are skipped. A later response
 * overwrites a security's fields and the TotalCount set by an earlier one.
 */
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;

namespace Weldalio.Core
{
    public class HxStatsReplyDataV3 : ReplyData
    {
        public Dictionary<Security, Dictionary<Field, object>> Data { get; } = new Dictionary<Security, Dictionary<Field, object>>();
        public int TotalCount = 0;
        public HxStatsReplyDataV3(IEnumerable<DataResponseV3> dataResponseV3)
        {
            var dtStart = DateTime.Now;
            foreach (var respV3 in dataResponseV3)
            {
                if (respV3.IsBad)
                    continue;
                LoadResponseV3(respV3);
            }
            AddStatisticInfo(dataResponseV3, dtStart);
        }

        void LoadResponseV3(DataResponseV3 dataResponseV3)
        {
            try
            {
                string total;
                int n;
                if (dataResponseV3.PackLayout != null &&
                    dataResponseV3.PackLayout.ResponseInfo != null &&
                    dataResponseV3.PackLayout.ResponseInfo.TryGetValue("sorttotal", out total)
                    && int.TryParse(total, out n))
                {
                    // Only a present, integer "sorttotal" changes TotalCount, so it stays 0 when
                    // no response reports one.
                    TotalCount = n;
                }
                foreach (var kv in dataResponseV3.AsSecurityDic())
                {
                    Data[kv.Key] = kv.Value;
                }
            }
            catch (Exception ex)
            {
                // A parse failure is logged and ends only this response; data already merged is
                // kept.
                Logger.Info("计算指标数据V3解析失败 " + ex.ToString());
            }
        }
    }
}
