/*
 * Adds a context-menu entry that opens the shared owning-block window for the chart's security.
 * OnNotifyContextMenuOpening stores the security and period and reads the security name from
 * DataPool. A click shows the window, sets its content with IsExposed true, and hooks Loaded so
 * the content is set again, without that flag, when the window loads.
 */
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using static Weldalio.Sdk.WeldalioBratenor;
using System.Threading.Tasks;
using Weldalio.DataModel.Business;
using Weldalio.Core.Protocols;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 所属板块
    /// </summary>
    public class OwningBlockMenuItem : MenuItem, IMenuItem
    {
        public string HeaderTextKey
        {
            get
            {
                return _HeaderTextKey;
            }
            set
            {
                _HeaderTextKey = value;
                this.set_header_text(value);
            }
        }
        /// <summary>
        /// Defaults to Security.BadSecurity, so clicks do nothing until the menu has been opened
        /// with a valid security.
        /// </summary>
        public Security security { get; set; } = Security.BadSecurity;

        private Period period { get; set; }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.period = period;
            this.security = security;
            // The name is fetched only for a valid security; otherwise _securityName keeps the
            // value from an earlier opening.
            if (!Security.IsNullOrBad(security))
            {
                _securityName = Weldalio.Core.Protocols.DataPool.GetValue(security, Weldalio.Core.QuoteFields.security_name)?.ToString();
            }
        }
        private string _HeaderTextKey = "Charting.OwningBlock";
        private string? _securityName;

        public OwningBlockMenuItem()
        {
            HeaderTextKey = _HeaderTextKey;
            Click += OwningBlockMenuItem_Click;
            this.SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        /// <summary>
        /// The window is shown before its content is awaited. Loaded is removed and then added
        /// again so that repeated clicks on the same shared window leave exactly one handler
        /// attached.
        /// </summary>
        private async void OwningBlockMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (Security.IsNullOrBad(security))
                return;
            var window = BelongsWindow.Current.getWindow();
            window.Show();

            await SetExpoedBelongsHeader(isexposed: true);

            window.Loaded -= SetBelongsHeader;
            window.Loaded += SetBelongsHeader;
            WeldalioBratenor.Current.SendActionNew(25218, NoneKey, LeftButtonDown, "个股", "图表", period == Periods.trend ? "分时" : "K线", "右键菜单", "所属板块");
        }

        private async Task SetExpoedBelongsHeader(bool isexposed)
        {
            await BelongsWindow.Current.setContent(new BelongsConfiguare
            {
                securityName = _securityName,
                security = security,
                IsExposed=isexposed
            });
        }

        /// <summary>
        /// Runs on window load and sets the content again, leaving IsExposed at its default.
        /// </summary>
        private async void SetBelongsHeader(object sender, RoutedEventArgs e)
        {
            await BelongsWindow.Current.setContent(new BelongsConfiguare
            {
                securityName = _securityName,
                security = security
            });
        }
    }
}
