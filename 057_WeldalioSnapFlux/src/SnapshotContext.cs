using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.SnapFlux
{
	/// <summary>
	/// 快照上下文 - 包含股票快照的完整信息
	/// </summary>
	public class SnapshotContext
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="security">证券</param>
		/// <param name="values">行情数据</param>
		/// <param name="time">时间戳</param>
		/// <param name="options">选项</param>
		public SnapshotContext(Security security, IDictionary<QuoteField, object> values, long time, uint options = 0)
		{
			// Both security and values are required, since the latest price and volume below are
			// read from values straight away.
			Security = security ?? throw new ArgumentNullException(nameof(security));
			Values = values ?? throw new ArgumentNullException(nameof(values));
			Time = time;
			Options = options;

			LatestPrice = TryGetDouble(QuoteFields.latest);
			// Each one becomes null when the field is missing or is not boxed as a double; for
			// example, a boxed int or decimal price gives null.
			LatestVolume = TryGetDouble(QuoteFields.latest_transaction_volume);
		}
		
		private double? TryGetDouble(QuoteField field)
		{
			// The is-pattern already rejects null, so the extra null test does not change the
			// result.
			if (Values.TryGetValue(field, out var value) && value != null && value is double doubleValue)
			{
				return doubleValue;
			}

			return null;
		}

		/// <summary>
		/// 证券
		/// </summary>
		public Security Security { get; }

		/// <summary>
		/// 行情数据集合
		/// </summary>
		public IDictionary<QuoteField, object> Values { get; }

		/// <summary>
		/// 时间戳
		/// </summary>
		public long Time { get; }

		/// <summary>
		/// 选项标志
		/// </summary>
		public uint Options { get; }

		/// <summary>
		/// 最新价格 - 从 Values 中提取
		/// </summary>
		public double? LatestPrice { get; internal set; }

		/// <summary>
		/// 最新成交量 - 从 Values 中提取
		/// </summary>
		public double? LatestVolume { get; internal set; }

		/// <summary>
		/// 是否为价格变化的数据
		/// </summary>
		public bool IsPriceChanged { get; set; }
	}
}
