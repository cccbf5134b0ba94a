/*
 * Menu entry that forces a garbage collection when clicked. Opening the menu only records the
 * security, and this code never hides the entry.
 */
using System;
using System.Windows;
using Weldalio.DataVisualization.Interface;
using Weldalio.Core;
using System.Windows.Controls;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization.Component
{
    public class FreeMemoryMenuItem : MenuItem, IMenuItem
    {
        private string _HeaderTextKey = "Charting.FreeMemory";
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

        public FreeMemoryMenuItem()
        {
            HeaderTextKey = _HeaderTextKey;
            Click += new RoutedEventHandler(FreeMemoryMenuItem_Click);
            SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        private void FreeMemoryMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // GC.Collect with no arguments runs a blocking collection of all generations on the UI
            // thread.
            GC.Collect();
        }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            // The security is stored, but the click handler does not use it.
            this.security = security;
        }
    }
}
