/*
 * DTOs for the rule file: a Data list of JsonData records, each wrapping a DataInfo that carries
 * the stock code, condition and value.
 */
using System.Collections.Generic;

namespace Weldalio.Sdk.StockWarn.Storage.Dto
{
	/// <summary>预警规则的文件内容。</summary>
	public sealed class WarnJson
	{
		public List<JsonData> Data { get; set; } = new List<JsonData>();
	}

	/// <summary>预警规则的缓存文件里的一个数据内中元素。</summary>
	public sealed class JsonData
	{
		/// <summary>
		/// New records carry these defaults, which are written to the file unless they are
		/// overwritten before serialization.
		/// </summary>
		public string AppName { get; set; } = "happ";
		public string BuildTime { get; set; } = string.Empty;
		public DataInfo DataInfo { get; set; } = new DataInfo();
		public string LastTime { get; set; } = string.Empty;
		public string MobileId { get; set; } = string.Empty;
		public string OPER { get; set; } = "0";
		public string PcId { get; set; } = string.Empty;
		public string PlatForm { get; set; } = "pc";
	}

	/// <summary>预警规则的缓存文件里的一个数据内中元素的数据内容。</summary>
	public sealed class DataInfo
	{
		public string Comment { get; set; } = string.Empty;
		public string Mode { get; set; } = string.Empty;
		/// <summary>
		/// LoadAsync resolves this code to a Security; a record with an empty or unresolvable code
		/// is dropped on load.
		/// </summary>
		public string StockCode { get; set; } = string.Empty;
		public string StockName { get; set; } = string.Empty;
		public string Templates { get; set; } = string.Empty;
		public string Type { get; set; } = string.Empty;
		public string UserId { get; set; } = string.Empty;
		public string Value { get; set; } = string.Empty;
	}
}
