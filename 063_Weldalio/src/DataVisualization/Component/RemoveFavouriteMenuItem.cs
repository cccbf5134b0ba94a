/*
 * Removes the current security from the self-stock list. The entry is shown only when
 * NewProtocol.SelfStock already contains the security captured at menu opening. A click removes
 * that security and records a tracking action labelled by the stored period.
 */
using System;
using System.Windows;
using Weldalio.Sdk;
using Weldalio.DataVisualization.Interface;
using Weldalio.Core;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    public class RemoveFavouriteMenuItem : MenuItem, IMenuItem
    {
        private string _HeaderTextKey = "Charting.RemoveFromFavourite";
        public Security security { get; set; } = Security.BadSecurity;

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

        private Period period { get; set; }

        public RemoveFavouriteMenuItem()
        {
            HeaderTextKey = _HeaderTextKey;
            Click += new RoutedEventHandler(RemoveFavouriteMenuItem_Click);
            SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        private void RemoveFavouriteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // A null or bad security, such as the BadSecurity default before the menu has opened,
            // ends the click without removing or tracking anything.
            if (Security.IsNullOrBad(security)) return;
            NewProtocol.SelfStock.Remove(security);
            // The tracking label uses the trend text for the trend period and the K-line text
            // otherwise.
            WeldalioBratenor.Current.SendActionNew(25211, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", period == Periods.trend ? "分时" : "K线", "右键菜单", "删除自选");
        }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.period = period;
            this.security = security;
            Visibility = NewProtocol.SelfStock.Contains(security) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
