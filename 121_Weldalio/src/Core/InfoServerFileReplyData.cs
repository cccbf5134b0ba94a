/*
 * Holds one version-2 response as a string and records statistics for it. The second constructor
 * wraps a string given directly, without statistics.
 */
using System;
using System.Collections.Generic;

using Weldalio.Core.Data;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    public class InfoServerFileReplyData : ReplyData
    {
        public string data { get; }
        public InfoServerFileReplyData(DataResponseV2 data_response)
        {
            var dtStart = DateTime.Now;
            data = data_response.AsString();
            AddStatisticInfo(new List<DataResponseV2>() { data_response }, dtStart);
        }
        public InfoServerFileReplyData(string data)
        {
            this.data = data;
        }
    }
}
