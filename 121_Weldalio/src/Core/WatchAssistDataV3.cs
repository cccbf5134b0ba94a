/*
 * Wraps a version-3 watch-assistant response. The constructor copies each field dictionary from
 * AsSecurityListComPression into data in order, then passes the response and start time to
 * AddStatisticInfo.
 */
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.Protocols;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Weldalio.Core
{
    /// <summary>
    /// 查看助手API数据格式 V3版本
    /// </summary>
    public class WatchAssistDataV3 : ReplyData
    {
        /// <summary>
        /// Never null; it starts empty.
        /// </summary>
        public List<Dictionary<Field, object>> data { get; } = new List<Dictionary<Field, object>>();

        public WatchAssistDataV3(DataResponseV3 data_response_v3)
        {
            DateTime handle_start_time = DateTime.Now;

            LoadResponseV3(data_response_v3);

            AddStatisticInfo(new List<DataResponseV3> { data_response_v3 }, handle_start_time);
        }

        private void LoadResponseV3(DataResponseV3 data_response_v3)
        {
            foreach (var item in data_response_v3.AsSecurityListComPression())
            {
                data.Add(item);
            }
        }
    }
}
