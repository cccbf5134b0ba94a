/*
 * Fetches order-level quote data for a data center, with every call passing through one shared
 * sliding-window limiter. The public entry point runs the service lookup inside the limiter. The
 * lookup walks the API's protocol list and takes the first online service whose convertor has a
 * dispatcher. It then parses every returned response into one reply object.
 */
using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static Weldalio.Api.Quotes.Protocols.Api.DataCenterService;

namespace Api.Quotes.OrdersLevel
{
	internal static class OrdersLevelExtensions
	{
		/// <summary>
		/// A single static instance, so all order-level requests from every data center share the
		/// same throttling window.
		/// </summary>
		private static SlidingWindowLimiter limiter = new SlidingWindowLimiter(StringTable.Text109(), 30, 30);

		private readonly static List<IDataDispatcher> dispatchers = new List<IDataDispatcher>
		{
			new OrdersLevelRequestDispatcher()
		};

		internal static List<IDataDispatcher> GetDispatchers => dispatchers;

		public static async Task<IOrdersLevelReplyData> RequestOrdersLevelAsync(this Weldalio.Core.DataCenter dataCenter, Weldalio.Core.Interfaces.DataAccess.Business.IOrdersLevelParameters parameters)
		{
			// If the limiter call yields null, the caller gets a reply with StatusCode -1 rather
			// than a null reference.
			return await limiter.CallAsync(() => RequestOrdersLevelByServiceAsync(dataCenter, Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.OrdersLevel, parameters)) ?? new OrdersLevelReplyData
			{
				StatusCode = -1
			};
		}

		private static async Task<IOrdersLevelReplyData> RequestOrdersLevelByServiceAsync(this Weldalio.Core.DataCenter dataCenter, Guid apiGuid, Weldalio.Core.Interfaces.DataAccess.Business.IOrdersLevelParameters parameters)
		{
			OrdersLevelReplyData reply = new OrdersLevelReplyData();
			Weldalio.Api.Quotes.Protocols.Api.ApiInfo apiInfo = Weldalio.Api.Quotes.Protocols.Api.DataCenterService.Current.GetApiInfo(apiGuid);
			// Protocols are tried in list order; an offline service or a convertor with no
			// dispatcher moves on to the next entry.
			foreach (ProtocolNode protocol in apiInfo.ProtocolList)
			{
				if (IsServiceOnline(dataCenter, protocol.Service, protocol.Tag))
				{
					IOrdersLevelRequestDispatcher dispatcher = Weldalio.Api.Quotes.Protocols.Api.DataCenterService.Current.GetDispatcher<IOrdersLevelRequestDispatcher>(apiGuid, protocol.Convertor);
					if (dispatcher != null)
					{
						IList<IResponseMessage> data = await dispatcher.GetDataAsync(dataCenter, parameters);
						foreach (IResponseMessage item in data)
						{
							// Every response is parsed into the same reply, so data from several
							// messages accumulates in one object.
							item.ForEach(response => dispatcher.ParserOperation.Parse(response, reply));
						}
						// Stops after the first usable protocol, even if it returned no messages.
						break;
					}
				}
			}
			// When no protocol qualified, this is the freshly constructed reply with nothing
			// parsed into it.
			return reply;
		}
	}
}
