/*
 * Subscribes securities to realtime data in batches: the securities are grouped by a shared key
 * computed from each market, each group is wrapped in a new code subscription, and the data center
 * starts one push job per group that supports the V4 subscribe interface.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes.Protocols;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core.Interfaces.Dispatcher;
using App.Parsing;
using App.Text;
using PackLayouts;
using Snapshots;

namespace KlineRequests
{
	class CodeStatusSubscriber : ICodeStatusSubscribeDispatcher
	{
		bool _IsEnable = true;
		public bool IsEnable
		{
			get => _IsEnable;
			set => _IsEnable = value;
		}
		Guid _OwenerUId = ApiGuids.SubscribeRealtime;
		public Guid OwenerUId
		{
			get => _OwenerUId;
			set => _OwenerUId = value;
		}

		string _Name = UiStrings.Text01;


		public string Name
		{
			get => _Name;
			set => _Name = value;
		}
		public List<DataPushJob> DoSubScribe(DataCenter dataCenter, ICodeParameters parameters)
		{
			List<DataPushJob> newjobs = new List<DataPushJob>();
			var groupBy = parameters.Securities.GroupBy(x => SubscriptionUtils.ResolveSharedKey(x.Market, StringTable.Text162()));
			foreach (var item in groupBy)
			{
				ICodeParameters codeParams = Convert(item.ToList());
				// A group whose converted parameters do not implement ISubscribeV4 is skipped
				// silently, so the returned list can hold fewer jobs than groups, or none when the
				// input has no securities.
				if (codeParams is ISubscribeV4 apiClientSubscribeRealtime)
				{
					var newjob = dataCenter.SubscribeDataV4Async(apiClientSubscribeRealtime);
					newjobs.Add(newjob);
				}

			}
			return newjobs;
		}

		private static ICodeParameters Convert(List<Security> securities)
		{
			var newparams = new CodeSubscription()
			{
				Securities = securities
			};
			return newparams;
		}
	}

}
