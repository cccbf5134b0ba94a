/*
 * DTO for one element of the JSON array that LocalWarnStore writes as read status. When
 * IsCloudWarn is true, loading does not rebuild a Security from MarketCode and Code.
 */
namespace Weldalio.Sdk.StockWarn.Storage.Dto
{
	/// <summary>已读状态这个缓存文件中的一个元素。</summary>
	public sealed class ReadStatusItem
	{
		public string MarketCode { get; set; }
		public string Code { get; set; }
		public bool IsCloudWarn { get; set; }
		public string TouchTime { get; set; }
		public string TouchText { get; set; }
		public bool IsRead { get; set; }
		public string TouchId { get; set; }
		public string ResultType { get; set; }
	}
}
