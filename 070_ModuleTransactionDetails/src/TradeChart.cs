/*
 * A WPF user control whose entire content is one Canvas, created with the control and shown on a
 * transparent background.
 */
using Weldalio.Sdk;
using System;
using System.Collections.Concurrent;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace Module.TransactionDetails
{
    public class TradeChart : UserControl
    {

        private Canvas main_canvas = new Canvas();

        public TradeChart()
        {
            Content = main_canvas;
            Background = QuickBrushes.Transparent;
        }

        public void set_x1_collection(DateTime start_time, DateTime end_time)
        {
        }
    }
}
