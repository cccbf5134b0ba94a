/*
 * Provides one-shot requests and push subscriptions for code status on a data center. Both paths
 * look up the API's protocol list, skip offline services, and use only the first protocol whose
 * convertor resolves to a dispatcher. A request parses each response message into one reply and
 * also keeps each message's header. A subscription collects that dispatcher's push jobs and wraps
 * them for the caller.
 */
using App.Parsing;
using KlineRequests;
using Snapshots;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Dto.CodeStatus;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols.CodeStatus
{
	public static class CodeStatusExtention
	{
		/// <summary>
		/// Two request dispatchers are registered; the one used for a call is looked up by API guid
		/// and the protocol's convertor.
		/// </summary>
		private readonly static List<IDataDispatcher> dispatchers = new List<IDataDispatcher>
		{
			new CodeStatusV4RequestDispatcher(),
			new CodeStatusRequestDispatcher()
		};

		internal static List<IDataDispatcher> GetDispatchers => dispatchers;

		private static async Task<ICodeStatusReplyData> RequestCodeStatusByServiceAsync(this Weldalio.Core.DataCenter dataCenter, Guid apiGuid, ICodeParameters parameters)
		{
			CodeStatusReplyData codeStatusReplyData = new CodeStatusReplyData();
			ApiInfo apiInfo = DataCenterService.Current.GetApiInfo(apiGuid);
			// Protocols are tried in list order, and later ones are never queried once one has
			// answered.
			foreach (ProtocolNode protocol in apiInfo.ProtocolList)
			{
				if (DataCenterService.IsServiceOnline(dataCenter, protocol.Service, protocol.Tag))
				{
					ICodeStatusRequestDispatcher dispatcher = DataCenterService.Current.GetDispatcher<ICodeStatusRequestDispatcher>(apiGuid, protocol.Convertor);
					if (dispatcher != null)
					{
						IList<IResponseMessage> data = await dispatcher.GetDataAsync(dataCenter, parameters);
						foreach (IResponseMessage item in data)
						{
							// All responses land in the single reply object, so several messages
							// accumulate into one result.
							item.ForEach(response => dispatcher.ParserOperation.Parse(response, codeStatusReplyData));
							// Headers are appended once per message, so the header list has as
							// many entries as messages were returned.
							codeStatusReplyData.Headers.Add(item.Header);
						}
						break;
					}
				}
			}
			// If no protocol qualified, the reply comes back empty rather than null.
			return codeStatusReplyData;
		}

		internal static async Task<ICodeStatusReplyData> RequestCodeStatusAsync(this Weldalio.Core.DataCenter dataCenter, ICodeParameters parameters)
		{
			// Always resolves protocols for the fixed code-status API guid.
			return await dataCenter.RequestCodeStatusByServiceAsync(ApiGuids.CodeStatus, parameters);
		}

		private readonly static List<IDataDispatcher> subscribeDispatchers = new List<IDataDispatcher>
		{
			new CodeStatusSubscriber()
		};

		internal static List<IDataDispatcher> GetSubscribeDispatchers => subscribeDispatchers;

		private static IPushWrapper<ICodeStatusSubscribeData> SubscribeCodeStatusByService(this Weldalio.Core.DataCenter dataCenter, Guid apiGuid, ICodeParameters parameters)
		{
			List<DataPushJob> list = new List<DataPushJob>();
			ApiInfo apiInfo = DataCenterService.Current.GetApiInfo(apiGuid);
			// Subscriptions follow the same first-online-protocol rule as requests.
			foreach (ProtocolNode protocol in apiInfo.ProtocolList)
			{
				if (DataCenterService.IsServiceOnline(dataCenter, protocol.Service, protocol.Tag))
				{
					ICodeStatusSubscribeDispatcher dispatcher = DataCenterService.Current.GetDispatcher<ICodeStatusSubscribeDispatcher>(apiGuid, protocol.Convertor);
					if (dispatcher != null)
					{
						// Only the chosen dispatcher's jobs are collected, because the loop breaks
						// right after this call.
						list.AddRange(dispatcher.DoSubScribe(dataCenter, parameters));
						break;
					}
				}
			}
			// With no qualifying protocol the wrapper is still built around an empty job list, so
			// callers never receive null.
			return new PushWrapper<Weldalio.Core.Interfaces.Interface.Reponse.ICodeStatusSubscribeData>(list);
		}

		internal static IPushWrapper<ICodeStatusSubscribeData> SubscribeCodeStatus(this Weldalio.Core.DataCenter dataCenter, ICodeParameters parameters)
		{
			// Uses the subscription guid, which is separate from the request guid, so protocol
			// lists for pushing and polling are resolved independently.
			Guid subscribeCodeStatus = ApiGuids.SubscribeCodeStatus;
			return dataCenter.SubscribeCodeStatusByService(subscribeCodeStatus, parameters);
		}
	}
}
