/*
 * Provides a viewable module keyed by the trading-history widget key, whose widget is a default
 * layout that is given this module.
 */
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    public class TradeHistoryModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return WidgetKeys.TradingHistory; }
        }
        public override Widget CreateWidget()
        {
            // Each call builds a new layout, because nothing is cached here.
            return new DefaultLayout(this);
        }
    }
}
