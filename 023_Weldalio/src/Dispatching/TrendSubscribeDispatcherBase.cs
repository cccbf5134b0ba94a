/*
 * Shared base for trend dispatchers that open one push job per security and convert pushed
 * responses into subscribe data. DoSubScribe fans every request out to the abstract CreatePushJob,
 * which each derived class implements. BuildSubscribeData accepts a push only when the full_code
 * it carries matches the expected security. That security is optionally mapped through
 * GetActualSecurityV2, as chosen by SetUseActualSecurity. It then converts each row's date_time
 * into a DateTime.
 */
#nullable enable
using Api.Quotes.OrdersLevel;
using App.Parsing;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Trend;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dispatching
{
	internal abstract class TrendSubscribeDispatcherBase : ITrendSubscribeDispatcher
	{
		/// <summary>
		/// When true, BuildSubscribeData compares the pushed code against the security mapped
		/// through GetActualSecurityV2 instead of against the subscribed security itself.
		/// </summary>
		private bool useActualSecurity;

		public bool IsEnable { get; set; } = true;

		public Guid OwenerUId { get; set; }

		public string Name { get; set; } = UiStrings.Text03;

		public bool GetUseActualSecurity() => useActualSecurity;

		public void SetUseActualSecurity(bool value) => useActualSecurity = value;

		/// <summary>
		/// Fields and securities are copied to lists once per request, so every security of a
		/// request is subscribed with the same field list.
		/// </summary>
		public virtual IList<DataPushJob>? DoSubScribe(DataCenter dataCenter, IList<ITrendQuotePamameters> dataModelList)
		{
			var jobList = new List<DataPushJob>();
			foreach (var dataModel in dataModelList)
			{
				var fields = dataModel.Fields.ToList();
				var securities = dataModel.Securities.ToList();
				foreach (var security in securities)
				{
					var job = CreatePushJob(dataCenter, security, fields);
					jobList.Add(job!);
				}
			}
			return jobList;
		}

		public virtual IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
		{
			var outData = new ParamsTable<ITrendQuotePamameters>();
			outData.RequstModels.Add(dataModel);
			return outData;
		}

		protected abstract DataPushJob? CreatePushJob(DataCenter dataCenter, Security security, List<QuoteField> fields);

		/// <summary>
		/// Returns an empty TrendSubScribeData, never null, when the push lacks full_code or
		/// belongs to another security. Callers can tell a match by whether Data contains the
		/// security.
		/// </summary>
		public IQuoteSubscribeData BuildSubscribeData(DataResponseV2? response, Security security)
		{
			var subscribeData = new TrendSubScribeData();
			var rows = response!.AsListDictionary();
			if (!response.GetExtraDic().TryGetValue(QuoteFields.full_code, out FieldValue code))
			{
				return subscribeData;
			}

			var pushedSecurity = new Security(code.ValueAsString());
			var expectedSecurity = security;
			if (GetUseActualSecurity())
			{
				expectedSecurity = expectedSecurity.GetActualSecurityV2();
			}
			// Pushes for other securities are dropped here, so a job only reports rows for the
			// security it was created for.
			if (expectedSecurity != pushedSecurity)
			{
				return subscribeData;
			}

			var securityData = new QuoteSecuritySubscribeData(rows.Count);
			foreach (var row in rows)
			{
				var item = row.ToDictionary(kv => (QuoteField)kv.Key, kv => kv.Value.value);
				if (item.TryGetValue(QuoteFields.date_time, out var time))
				{
					// date_time arrives as an Int32 in GarvitiaMinuteTime form. It is converted to
					// Unix seconds and then to a DateTime, which replaces the raw value under the
					// same key. Rows without date_time are kept unchanged.
					long seconds = GarvitiaMinuteTime.GarvitiaToUnixTimestamp(FieldValueExtension.ValueAsInt32(time));
					item[QuoteFields.date_time] = DateTimeOffset.FromUnixTimeSeconds(seconds).DateTime;
				}
				securityData.Add(item);
			}
			// Results are keyed by the subscribed security, not by the pushed code, even when the
			// actual-security mapping was used for the comparison.
			subscribeData.Data.Add(security, securityData);
			return subscribeData;
		}
	}
}
