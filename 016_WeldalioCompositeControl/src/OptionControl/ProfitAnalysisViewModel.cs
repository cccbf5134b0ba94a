/*
 * Holds the trade direction chosen for profit analysis of one security, limited to four fixed
 * labels, and raises PropertyChanged when it changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// 盈亏分析Model
    /// </summary>
    public class ProfitAnalysisViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// 默认买入认购
        /// </summary>
        private string _tradeType = BuyCallType;

        public string SecurityCode { get; set; } = string.Empty;

        public string TradeType
		{
			get => _tradeType;
			set
			{
				// Any other string is ignored, so the current type stays; it starts as
				// BuyCallType.
				if (value == BuyCallType || value == BuyPutType || value == SellCallType || value == SellPutType)
				{
					OnPropertyChanged(value, ref _tradeType);
				}
			}
		}
        public bool IsSerial { get; set; }

        public static readonly string BuyCallType = "买入认购";

        public static readonly string BuyPutType = "买入认沽";

        public static readonly string SellCallType = "卖出认购";

        public static readonly string SellPutType = "卖出认沽";

		public event PropertyChangedEventHandler? PropertyChanged;

		/// <summary>
		/// Raises PropertyChanged only when the new value differs from the stored one.
		/// </summary>
		protected void OnPropertyChanged<T>(T value, ref T result, [CallerMemberName] string propertyName = null!)
		{
			if (!Equals(result, value))
			{
				result = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName?.ToString()));
			}
		}
	}
}
