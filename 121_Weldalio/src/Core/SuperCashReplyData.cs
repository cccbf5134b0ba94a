/*
 * Parses a big-trade response into lists of field-id-to-text rows keyed by code, and passes limit
 * through to the parser.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
	public class SuperCashReplyData : ReplyData
	{
		public Dictionary<string, List<Dictionary<uint, string>>> Dic_Code_To_List_Data = new Dictionary<string, List<Dictionary<uint, string>>>();

        public SuperCashReplyData(DataResponseV3 data_response, int limit = 0)
		{
			DateTime responseParsingStartTime = DateTime.Now;
			// A response with no layout, or with a data length of 4 or less, leaves the dictionary
			// empty.
			if (data_response.PackLayout != null && data_response.PackLayout.DataLength > 4)
			{
				Dic_Code_To_List_Data = data_response.AsSecurityDicForBigTrade(limit);
			}
			AddStatisticInfo(new List<DataResponseV3> { data_response }, responseParsingStartTime);
		}
	}
}
