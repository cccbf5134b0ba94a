/*
 * Holds one trend reply for a security: quote rows as an ordered list, the same rows keyed by
 * time, extra fields and response headers, plus trend parameters that can be set after
 * construction. The sized constructor creates every collection, while the parameterless one leaves
 * all but the headers null, so IsBad reports such a reply as bad.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace App.Dispatchers
{
	internal class TrendReply : ITrendReplyData, ITimeTableReplyData, IReplyData
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		readonly IDictionary<DateTime, IDictionary<QuoteField, object>> _TimeToDictionary;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		readonly IList<IDictionary<QuoteField, object>> _Data;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		readonly IDictionary<QuoteField, object> _DataEx;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ITrendQuotePamameters _parameters;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		readonly Security _security;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		readonly IList<IResponseHeader> _headers = new List<IResponseHeader>();
		/// <summary>
		/// Capacity only presizes the time dictionary and the row list; it does not limit how many
		/// entries they can take later.
		/// </summary>
		internal TrendReply(Security security, int capacity)
		{
			_TimeToDictionary = new Dictionary<DateTime, IDictionary<QuoteField, object>>(capacity);
			_Data = new List<IDictionary<QuoteField, object>>(capacity);
			_DataEx = new Dictionary<QuoteField, object>();
			_headers = new List<IResponseHeader>();
			_security = security;
		}

		/// <summary>
		/// Leaves the readonly collections and the security null, so Data is null and IsBad returns
		/// true.
		/// </summary>
		internal TrendReply()
		{
		}

		public bool IsBad { get { return Data == null; } }

		public IDictionary<DateTime, IDictionary<QuoteField, object>> TimeToDictionary { get { return _TimeToDictionary; } }

		public IList<IDictionary<QuoteField, object>> Data { get { return _Data; } }

		public IDictionary<QuoteField, object> DataEx { get { return _DataEx; } }

		public IList<IResponseHeader> Headers { get { return _headers; } }
		public ITrendQuotePamameters GetTrendParameters()
		{
			return _parameters;
		}
		public void SetTrendParameters(ITrendQuotePamameters value)
		{
			_parameters = value;
		}

		public Security Security { get { return _security; } }
	}
}
