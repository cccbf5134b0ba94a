using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
	/// <summary>
	/// Members that 023's dispatchers call on the built DataCenterExtension and no built file holds:
	/// the level-2 order and one-by-one requests with their time range (isRequestAll, start, end).
	/// </summary>
	public static partial class DataCenterExtension
	{
		/// <summary>
		/// The one-by-one request over a time range: the whole list when isRequestAll is set (the
		/// plain request), otherwise the same request with the start and end keys.
		/// </summary>
		public static async Task<DataResponseV2> RequestLevel2OneByeOneV2(this DataCenter data_center, int requestId, Security security, ICollection<QuoteField> fields, bool isRequestAll, string start, string end, string pageId = "", DateTime? businessSendTime = null)
		{
			if (isRequestAll || Security.IsNullOrBad(security))
			{
				return await data_center.RequestLevel2OneByeOneV2(requestId, security, fields, pageId, businessSendTime);
			}
			businessSendTime = businessSendTime ?? DateTime.Now;
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				"id=" + requestId.ToString(),
				$"market={security.Market}",
				$"code={security.Code}",
				DataCenterExtension.MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString())),
				DataCenterExtension.MakeKeyValue("start", start),
				DataCenterExtension.MakeKeyValue("end", end)
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// The level-2 order request over a time range, in the form of the one-by-one request
		/// above: the plain request when isRequestAll is set, otherwise with the start and end keys.
		/// </summary>
		public static async Task<DataResponseV2> RequestLevel2OredrV2(this DataCenter data_center, Security security, ICollection<QuoteField> fields, bool isRequestAll, string start, string end, string pageId = "", DateTime? businessSendTime = null)
		{
			if (isRequestAll || Security.IsNullOrBad(security))
			{
				return await data_center.RequestLevel2OredrV2(security, fields, false, pageId, businessSendTime);
			}
			businessSendTime = businessSendTime ?? DateTime.Now;
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				"id=225",
				$"market={security.Market}",
				$"code={security.Code}",
				DataCenterExtension.MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString())),
				DataCenterExtension.MakeKeyValue("start", start),
				DataCenterExtension.MakeKeyValue("end", end)
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}
	}
}
