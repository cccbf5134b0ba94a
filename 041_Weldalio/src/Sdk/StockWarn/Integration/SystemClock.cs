/*
 * Production clock: Now is local wall-clock time, while UnixSeconds comes from UTC and so does not
 * depend on the time zone.
 */
using Weldalio.Sdk.StockWarn.Core.Abstractions;

namespace Weldalio.Sdk.StockWarn.Integration
{
	/// <summary>注入式时钟「系统时间」的生产实现：即墙钟 DateTime.Now。</summary>
	public sealed class SystemClock : IClock
	{
		public System.DateTime Now => System.DateTime.Now;
		public long UnixSeconds => new System.DateTimeOffset(System.DateTime.UtcNow).ToUnixTimeSeconds();
	}
}
