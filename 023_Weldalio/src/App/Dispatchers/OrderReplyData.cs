/*
 * Collects parsed order reply items together with an error code and response headers; a reply
 * counts as bad when its item list is null or empty.
 */
using System.Collections.Generic;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Reponse;
using IReplyData = Weldalio.Core.Interfaces.Dto.IReplyData;

namespace App.Dispatchers
{
	internal class OrderReplyData : IOrderReplyData, IReplyData
	{
		private readonly IList<IResponseHeader> _headers = new List<IResponseHeader>();

		internal OrderReplyData()
		{
		}

		public bool IsBad => Data == null || Data.Count <= 0;

		public int ErrorCode
		{
			get;
			set;
		}

		public List<IOrderReplyItem>? Data { get; set; }

		public IList<IResponseHeader> Headers => _headers;
	}
}
