/*
 * Holds one bar's 资金仓位 score, NaN until a value is set.
 */
using Weldalio.Sdk.Quotes;
using System.Windows;
using System.Windows.Controls;

using Weldalio.Sdk;

namespace Module.Charting
{
	public class CapitalWarehouseItemData
	{
		public double WarehouseValue = double.NaN; // 资金仓位的值
	}
}
