/*
 * Shows a chart series icon that swaps between two drawings while the pointer is over it, and
 * opens an optional popup for the same span. The constructor takes the normal and hover drawing
 * keys, sets the icon to 80% opacity and wires MouseEnter and MouseLeave. Both handlers share the
 * two key fields and the tooltip property. They read these when each event fires, so a caller can
 * set the popup or change either key after construction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI.Controls;


namespace Weldalio.Sdk
{
    public class ChartCandleSeriesIcon : UserControl
    {
        /// <summary>
        /// Starts as NaN, so until a caller assigns a price, every numeric comparison against it is
        /// false.
        /// </summary>
        public double ComparePrice;

        public string DrawingGroupFillKey;
        public string DrawingGroupfillHoverKey;

        /// <summary>
        /// The second key, named DownKey, becomes the hover drawing, not a second state of the
        /// series.
        /// </summary>
        public ChartCandleSeriesIcon(string UpKey, string DownKey)
        {
            ComparePrice = double.NaN;
            this.DrawingGroupFillKey = UpKey;
            this.DrawingGroupfillHoverKey = DownKey;
            this.Opacity = 0.8;
            // The control starts with the normal (non-hover) drawing; the hover handlers only act
            // while Content is still a WeldalioIconConst.
            this.Content = new WeldalioIconConst(DrawingGroupFillKey) { Stretch = Stretch.None };
            MouseEnter += delegate (object sender, MouseEventArgs e)
            {
                WeldalioIconConst weldalioIcon = Content as WeldalioIconConst;
                if (weldalioIcon != null)
                {
                    weldalioIcon.SetDrawing(DrawingGroupfillHoverKey);
                }
                if (tooltip != null)
                {
                    tooltip.IsOpen = true;
                }
            };
            MouseLeave += delegate (object sender, MouseEventArgs e)
            {
                WeldalioIconConst weldalioIcon = Content as WeldalioIconConst;
                if (weldalioIcon != null)
                {
                    weldalioIcon.SetDrawing(DrawingGroupFillKey);
                }
                if (tooltip != null)
                {
                    tooltip.IsOpen = false;
                }
            };
        }

        /// <summary>
        /// Null is allowed: both mouse handlers skip the popup when none is set.
        /// </summary>
        public Popup tooltip
        {
            get;
            set;
        }


        void ChartCandleSeriesIcon_MouseEnter(object sender, MouseEventArgs e)
        {
            WeldalioIconConst weldalioIcon = Content as WeldalioIconConst;
            if (weldalioIcon != null)
            {
                weldalioIcon.SetDrawing(DrawingGroupfillHoverKey);
            }

            if (tooltip != null)
            {
                tooltip.IsOpen = true;
            }
        }

        void ChartCandleSeriesIcon_MouseLeave(object sender, MouseEventArgs e)
        {
            WeldalioIconConst weldalioIcon = Content as WeldalioIconConst;
            if (weldalioIcon != null)
            {
                weldalioIcon.SetDrawing(DrawingGroupFillKey);
            }

            if (tooltip != null)
            {
                tooltip.IsOpen = false;
            }
        }
    }
}
