/*
 * A WPF user control whose whole content is one canvas, created with the control and given a
 * transparent background key in the constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;
using Weldalio.Api.Quotes;

namespace Weldalio.Widgets
{
    public class TradeChart : UserControl
    {
        #region Public methods

        private Canvas main_canvas = new System.Windows.Controls.Canvas();

        public TradeChart()
            : base()
        {
            // Assigning the field-initialized canvas here means Content is set as soon as
            // construction runs.
            this.Content = main_canvas;
            this.SetBackgroundKey(Weldalio.UI.BrushKeys.Transparent);
        }
        #endregion

        public void set_x1_collection(DateTime start_time, DateTime end_time) {}
    }
}
