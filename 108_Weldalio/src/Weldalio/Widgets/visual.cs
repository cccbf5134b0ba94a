/*
 * Base types for drawn chart layers: visual_data is an empty base for a layer's input, and visual
 * is a DrawingVisual that redraws through plot when its data is set or report is called.
 */
using System.Windows;
using System.Windows.Media;
namespace Weldalio.Widgets
{
    public abstract class visual_data
    {
        protected visual_data()
        {
        }
    }

    public abstract class visual : DrawingVisual, IVisual
    {
        public bool is_mouse_move = false;
        public abstract void plot(visual_data v);

        private visual_data _visualData;
        public visual_data visualData
        {
            get { return _visualData; }
            // Assignment replots at once, with none of report's canvas checks.
            set { _visualData = value; plot(_visualData); }
        }
        public virtual void report()
        {
            if (parent_canvas == null)
            {
                return;
            }
            if (!parent_canvas.IsVisible)
            {
                return;
            }
            plot(_visualData);
        }

        public InnerCanvas parent_canvas { set; get; }
    }
}
