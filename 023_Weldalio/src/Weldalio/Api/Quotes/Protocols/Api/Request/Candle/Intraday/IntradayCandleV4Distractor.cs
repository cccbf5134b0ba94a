/*
 * Turns intraday candle request models into requests against a V4 data center. GetRequestParam
 * wraps every model into one parameter object and picks a single- or multi-security model type for
 * each input. GetDataAsync serializes each model and awaits one V4 request per model in turn.
 * Default properties mark the class as enabled, name it MarketV4, tie it to the IntradayCandle
 * identifier and attach a V4 candle parser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.DataModel.Request.Candle.Intraday;
using Weldalio.Api.Quotes.Protocols.Dto.Candle;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Distractor;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Distractor;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Candle.Intraday
{
	class IntradayCandleV4Distractor : ICandelMarketRequestDistractor, IDataDistractor
	{

		/// <summary>
		/// Requests run one after another, so responses come back in the same order as the input
		/// models; an empty list yields an empty result and sends no request.
		/// </summary>
		public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<ICandleMarketModel> dataModelList)
		{
			List<IResponseMessage> result = new List<IResponseMessage>();
			foreach (ICandleMarketModel data in dataModelList)
			{
				string serilizeData = WeldalioSerialization.ToSerializer(data);
				IResponseMessage response = await dataCenter.RequestDataV4Async(ProtocolV4TagsDefines.HqBase, (ushort) 10, serilizeData);
				result.Add(response);
			}

			return result;
		}

		/// <summary>
		/// Chooses by security count: two or more securities give the multi model, one or none give
		/// the single model; all other fields are copied across unchanged.
		/// </summary>
		private ICandleMarketModel CreateSingleModel(ICandleMarketModel source)
		{
			if (source.Securities.Count() > 1)
			{
				return new CandleIntradayMultiRequestModelV4()
				{
					Securities = source.Securities,
					BeginTime = source.BeginTime,
					EndTime = source.EndTime,
					TradeDate = source.TradeDate,
					TimePeriod = source.TimePeriod
				};
			}
			else
			{
				return new CandleIntradaySingleRequestModelV4()
				{
					Securities = source.Securities,
					BeginTime = source.BeginTime,
					EndTime = source.EndTime,
					TradeDate = source.TradeDate,
					TimePeriod = source.TimePeriod
				};
			}
		}

		public IList<ICandleRequestParam> GetRequestParam(IList<ICandleMarketModel> dataModelList)
		{
			CandleRequestParam param = new CandleRequestParam();
			foreach (ICandleMarketModel data in dataModelList)
			{
				param.RequstModels.Add(CreateSingleModel(data));
			}

			// Example: three models holding 1, 2 and 1 securities become one parameter with
			// single, multi and single models, returned as a one-item list.
			return new List<ICandleRequestParam> { param };
		}

		public bool IsEnable { get; set; } = true;
		public string Name { get; set; } = DistractorDefine.MarketV4;

		public Weldalio.Core.Interfaces.Parser.ICandleParser ParserOperation { get; set; } = new CandleV4ParserOperation();
		public Guid OwenerUId { get; set; } = ApiUidDefine.IntradayCandle;
	}
}
