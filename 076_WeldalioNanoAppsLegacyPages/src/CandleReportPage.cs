/*
 * Hosts the candle report widget and, when a keyboard-elf result carries candle data, copies that
 * candle selection into every logical descendant that accepts candle settings. The page then
 * records the same security on itself.
 */
using CefSharp;
using Weldalio.Context.Interface;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.NanoApps.LegacyPages
{
    public class CandleReportPage : WidgetLayout,IChangePageShowTab
    {
        /// <summary>
        /// Starts as Security.BadSecurity and changes only when a candle-data cast arrives or a
        /// caller sets it.
        /// </summary>
        public Security Security { get; set; } = Security.BadSecurity;
        public CandleReportPage()
        {
            InitLayout();
        }

        private void InitLayout()
        {
            Child = ModuleHost.CreateWidget(WidgetKeys.CandleReport);
        }

        public bool ChangePageShowTab(KeyboardElfResultCastArgs args)
        {
            if (args.source is CandleDataEventArgs && (args.source as CandleDataEventArgs) != null)
            {
                var candleData = args.source as CandleDataEventArgs;
                // Walks the logical tree, so widgets nested at any depth receive the same
                // security, period, K-line range and rights option.
                var candleDataSets = this.FindLogicChildren<ICandleDataSettable>();
                foreach (var item in candleDataSets)
                {
                    item.Security = candleData.Security;
                    item.SecurityName = candleData.SecurityName;
                    item.KLinePeriod = candleData.KLinePeriod;
                    item.FirstKLine = candleData.FirstKLine;
                    item.LastKLine = candleData.LastKLine;
                    item.RightOpt = candleData.RightOpt;
                }
                this.Security = candleData.Security;
            }

            // Returns true whether or not the args carried candle data.
            return true;
        }
    }
}
