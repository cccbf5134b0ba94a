/*
 * A panel that hosts drawing visuals directly in its own visual tree rather than as layout
 * children, and asks each of them to redraw itself on Replot while the panel is visible.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Interface;
using GalvoLin.Interface;
using Weldalio.UI;

using System.Linq;

namespace Weldalio.DataVisualization.Component
{
    public class TimeCanvas : Panel
    {
        VisualCollection Visuals { get; }

        public TimeCanvas()
        {
            ClipToBounds = true;
            // A transparent rather than null background lets the empty panel still receive mouse
            // hit tests.
            Background = Brushes.Transparent;
            Visuals = new VisualCollection(this);
        }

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
            if (IsVisible == true)
            {
                foreach (var visual in Visuals)
                {
                    ((IPaintDrawingVisual)visual).DoPlot();
                }
            }
        }          

        /// <summary>
        /// Overriding the child count and lookup is what lets WPF render and hit-test the visuals
        /// held in Visuals.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return Visuals.Count;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index < 0 || index >= Visuals.Count)
            {
                throw new ArgumentOutOfRangeException();
            }

            return Visuals[index];
        }
    }
}
