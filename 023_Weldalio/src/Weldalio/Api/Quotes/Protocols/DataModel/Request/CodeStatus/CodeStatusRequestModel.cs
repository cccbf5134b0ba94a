using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Request.CodeStatus
{
	/// <summary>
	/// 请求证券状态（之前不在板块或其成份股中的证券需要此接口来请求一次后方可获取到数据）
	/// </summary>
	[Protocol("V4")]
	[ProtocolJsonGMSReq("code_status")]
	public class CodeStatusRequestModel : ICodeStatusModel
	{
		/// <summary>
		/// 证券索引数组
		/// </summary>
		[ProtocolCodeListV4("code_list")]
		public IEnumerable<Security> Securities { get; set; }
	}
}
