/*
 * Hosts chart drawing visuals directly on a WPF panel and draws them in z-index order rather than
 * in the order they were added. The Visuals collection parents the children. A second list is kept
 * sorted by OnVisualChildrenChanged on every add and remove, and VisualChildrenCount and
 * GetVisualChild hand that list to WPF for rendering and hit testing. AdjustVisuals also files
 * each visual in one of three category lists, and the replot methods walk the main and title lists
 * and call DoPlot on each item.
 */
using GalvoLin.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.DataVisualization
{
    public class ChartCanvas : Panel, IChartCanvas
    {
        private VisualCollection Visuals
        {
            get;
        }

        /// <summary>
        /// Render order of the children: ascending z-index, with visuals of equal z-index kept in
        /// the order they arrived. It must hold exactly the members of Visuals, because
        /// GetVisualChild indexes it directly.
        /// </summary>
        private List<Visual> _sortedVisuals { get; } = new List<Visual>();

        private List<IPaintDrawingVisual> MainVisualList = new List<IPaintDrawingVisual>();
        private List<IPaintDrawingVisual> TitleInfoVisualList = new List<IPaintDrawingVisual>();
        private List<IPaintDrawingVisual> DrawLineToolVisualList = new List<IPaintDrawingVisual>();

        public ChartCanvas()
        {

            // A transparent background, unlike a null one, lets the panel's empty areas take mouse
            // input.
            Background = Brushes.Transparent;

            Visuals = new VisualCollection(this);
        }

        public Panel AsPanel()
        {
            return this;
        }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            // A visual removed from Visuals leaves the sorted list too, so GetVisualChild never
            // returns it.
            if (visualRemoved is Visual removed)
            {
                _sortedVisuals.Remove(removed);
            }

            var visual = visualAdded as Visual;
            if (visual != null)
            {
                // Finds the first visual with a strictly higher z-index and inserts the new one
                // before it, so ties go after the existing peers. For z-indices 0, 0, 5, a new 0
                // lands at index 2; a new 9 finds nothing and is appended.
                var i = _sortedVisuals.FindIndex(v => CanvasLayered.GetZIndex(v as DrawingVisual) > CanvasLayered.GetZIndex(visual as DrawingVisual));
                if (i < 0)
                {
                    _sortedVisuals.Add(visual);
                }
                else
                {
                    _sortedVisuals.Insert(i, visual);
                }
            }
        }

        /// <summary>
        /// Add and Remove must be given the same visualType, because Remove only looks in the list
        /// for the type passed. Any other CurdType value does nothing.
        /// </summary>
        public void AdjustVisuals(IPaintDrawingVisual visual, VisualType visualType = VisualType.MainVisual, CurdType curd = CurdType.Add)
        {

            if (curd == CurdType.Add)
            {
                var paintVisual = visual.AsDrawingVisual();

                // A visual that is already on the canvas is not added again, and it is not filed
                // in a second category list either.
                if (Visuals.Contains(paintVisual))
                    return;

                Visuals.Add(paintVisual);

                if (visualType == VisualType.MainVisual)
                {
                    MainVisualList.Add(visual);
                }
                else if (visualType == VisualType.TitleInfoVisual)
                {
                    TitleInfoVisualList.Add(visual);
                }
                else if (visualType == VisualType.DrawLineVisual)
                {
                    DrawLineToolVisualList.Add(visual);
                }
            }
            else if (curd == CurdType.Remove)
            {
                // Removing from Visuals raises OnVisualChildrenChanged, which prunes the sorted list.
                Visuals.Remove(visual.AsDrawingVisual());

                if (visualType == VisualType.MainVisual)
                {
                    MainVisualList.Remove(visual);
                }
                else if (visualType == VisualType.TitleInfoVisual)
                {
                    TitleInfoVisualList.Remove(visual);
                }
                else if (visualType == VisualType.DrawLineVisual)
                {
                    DrawLineToolVisualList.Remove(visual);
                }
            }


        }

        public bool IsContainsVisual(IPaintDrawingVisual visual)
        {
            return Visuals.Contains(visual.AsDrawingVisual());
        }

        /// <summary>
        /// Gives the visual the lowest layer and the first place in the render list, so it draws
        /// under every visual of the canvas, and default-layer visuals added later draw above it.
        /// A visual that is not on the canvas is left off it.
        /// </summary>
        public void AdjustVisualsToButtom(IPaintDrawingVisual visual)
        {
            var paintVisual = visual.AsDrawingVisual();
            if (!Visuals.Contains(paintVisual))
                return;

            // The layer is set before the visual is re-added, so the add callback already reads
            // the new value.
            CanvasLayered.SetZIndex(paintVisual, TrendCandleZIndexValue.Default);
            Visuals.Remove(paintVisual);
            Visuals.Insert(0, paintVisual);
            // The add callback placed it after the visuals of its layer; the bottom is the first place.
            _sortedVisuals.Remove(paintVisual);
            _sortedVisuals.Insert(0, paintVisual);
        }

        public void AdjustVisualIndex(string targetVisualName, IPolyLineVisual visual)
        {
            foreach (Visual v in Visuals)
            {
                if (v is IPolyLineVisual && (v as IPolyLineVisual).PolyLineTagName == targetVisualName)
                {
                    int index = Visuals.IndexOf(v);

                    // Remove and Insert each raise OnVisualChildrenChanged, so the visual leaves
                    // the sorted list and is inserted again by z-index.
                    Visuals.Remove((visual as IPaintDrawingVisual).AsDrawingVisual());
                    // The visual goes one place before the matched one in Visuals, clamped to 0: a
                    // match at index 3 gives index 2, and a match at index 0 gives 0.
                    Visuals.Insert(index - 1 < 0 ? 0 : index - 1, (visual as IPaintDrawingVisual).AsDrawingVisual());

                    // Leaving at once stops the loop from going on through Visuals after it has
                    // been changed.
                    break;
                }
            }
        }

        public virtual void ReplotMainVisual()
        {
            // Main visuals are not replotted while the canvas is hidden; the title replot below
            // has no such check.
            if (!this.IsVisible)
                return;

            foreach (var item in MainVisualList)
            {
                item.DoPlot();
            }
        }

        public void ReplotTitleInfoVisual()
        {
            foreach (var item in TitleInfoVisualList)
            {
                item.DoPlot();
            }
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return _sortedVisuals.Count;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            // Indexes refer to the sorted list, whose count is the one VisualChildrenCount
            // reports.
            if (index < 0 || index >= (_sortedVisuals.Count))
            {
                throw new ArgumentOutOfRangeException();
            }

            return _sortedVisuals[index];
        }


    }
}
