/*
 * Hosts drawing visuals directly as the panel's visual children instead of as UI elements.
 * AdjustVisuals and RemoveVisuals change the collection, the two overrides expose it to WPF for
 * rendering, and Replot asks each visual to redraw while the panel is visible.
 */
using GalvoLin.Interface;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.UI;
using System;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    public class VolumeCanvas : System.Windows.Controls.Panel
    {
        private VisualCollection Visuals { get; }

        public VolumeCanvas()
        {
            // Clipping keeps drawings inside the panel; a transparent rather than null background
            // makes its whole area hit-testable.
            ClipToBounds = true;
            Background = Brushes.Transparent;
            Visuals = new VisualCollection(this);
        }

        #region interface
        public void AdjustVisuals(IPaintDrawingVisual visual)
        {
            Visuals.Add(visual.AsDrawingVisual());
        }
        public void RemoveVisuals(IPaintDrawingVisual visual)
        {
            Visuals.Remove(visual.AsDrawingVisual());
        }

        public void Replot()
        {
            if (IsVisible)
            {
                // The foreach casts each stored visual back to IPaintDrawingVisual, so every
                // visual added must implement it.
                foreach (IPaintDrawingVisual dv in Visuals)
                {
                    dv.DoPlot();
                }
            }
        }

        protected override int VisualChildrenCount => Visuals.Count;

        protected override Visual GetVisualChild(int index)
        {
            if (index < 0 || index >= Visuals.Count)
            {
                throw new ArgumentOutOfRangeException();
            }

            return Visuals[index];
        }
        #endregion
    }
}
