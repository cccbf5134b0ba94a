/*
 * DTOs for the alert result file: Del holds the date the file was saved, Mode holds the ModeCodec
 * string, and Data holds the local events.
 */
using System.Collections.Generic;

namespace Weldalio.Sdk.StockWarn.Storage.Dto
{
	/// <summary>预警结果的缓存文件内容。</summary>
	public sealed class ResultJson
	{
		/// <summary>
		/// LoadAsync keeps Data only when Del parses to today's date.
		/// </summary>
		public string Del { get; set; }
		public string Mode { get; set; }
		public List<ResultJsonData> Data { get; set; } = new List<ResultJsonData>();
	}

	/// <summary>预警结果的缓存文件里的一个数据内中元素。保持原始拼写 ReusltName 以兼容 JSON 互操作。</summary>
	public sealed class ResultJsonData
	{
#pragma warning disable IDE1006
		/// <summary>
		/// The misspelled name is the JSON property name, so renaming it changes the file format.
		/// Empty-string defaults make unset fields serialize as "" rather than null.
		/// </summary>
		public string ReusltName { get; set; } = string.Empty;
#pragma warning restore IDE1006
		public string ResultType { get; set; } = string.Empty;
		public string Comment { get; set; } = string.Empty;
		public string ResultValue { get; set; } = string.Empty;
		public string StrTime { get; set; } = string.Empty;
		public string StockName { get; set; } = string.Empty;
		public string Stockmarket { get; set; } = string.Empty;
		public string StockCode { get; set; } = string.Empty;
	}
}
