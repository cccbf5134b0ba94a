/*
 * Holds an order-detail reply as plain text, either read from a DataResponseV3 with its statistics
 * recorded or passed in directly with none recorded.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    public class OrderDetailReplyData : ReplyData
    {
        public string data { get; }

        /// <param name="data_response"></param>
        public OrderDetailReplyData(DataResponseV3 data_response)
        {
            DateTime now = DateTime.Now;
            data = data_response.AsString();
            AddStatisticInfo(new List<DataResponseV3>() { data_response }, now);
        }

        public OrderDetailReplyData(string data)
        {
            this.data = data;
        }
    }
}
