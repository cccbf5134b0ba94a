using System;
using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The in-quote trading's entry: its switch is on while the order client runs it (its start and close
    /// mode pushes set it). The bid/ask boards hand it the price level the user picks and ask it for the entry's
    /// tip; the product's trading pages listen. Moved from 032 so that the library's boards reach the same entry.
    /// </summary>
    public static class VeldaFenManager
    {
        public static VeldaFenSwitcher Switcher { get; } = new VeldaFenSwitcher();

        /// <summary>Asked when the entry's tip should show (the trading bar's refresh); the boards show it by their switch.</summary>
        public static Action OnEntryNeedTips;

        /// <summary>A board's price level picked for the in-quote trading.</summary>
        public static event BuySalePriceSelectedEventHandler BuySalePriceSelected;

        /// <summary>Tells the listeners of <see cref="BuySalePriceSelected"/> the level a board picked.</summary>
        public static void OnBuySalePriceSelected(object sender, BuySaleParceSelectedEventArgs e)
        {
            BuySalePriceSelected?.Invoke(sender, e);
        }
    }

    /// <summary>Whether the in-quote trading is on; a change is told to what is bound to it.</summary>
    public class VeldaFenSwitcher : NotifyPropertyChanged
    {
        private bool is_switch_on;

        public bool IsSwitchOn
        {
            get { return is_switch_on; }
            set { OnPropertyChanged(value, ref is_switch_on); }
        }
    }

    /// <summary>
    /// Which securities the in-quote trading takes: the Shanghai and Shenzhen A shares that the order client
    /// trades.
    /// </summary>
    public static class VeldaFenConfig
    {
        public static bool IsSecuritySupport(Security security)
        {
            return !Security.IsNullOrBad(security) && security.Market.IsOneOfShanghaiShenzhenStockA();
        }
    }
}
