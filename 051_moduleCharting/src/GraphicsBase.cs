using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Reflection;
using System.Diagnostics;
using System.Collections.Generic;

namespace Module.Charting
{
    /// <summary>
    /// Encapsulates a graphical object and defines the base members implemented by all other 
    /// graphics objects in the sample.
    /// To create a new object type, simply derive a new class from this type.
    /// </summary>
    public abstract class GraphicsBase : DrawingVisual
    {
        //
        // Class members
        //

        // These are protected so that derived classes can construct and set the values
        protected double graphicsLineWidth;
        /// <summary>
        /// Serves as the stroke colour for every line and label of the derived drawings.
        /// </summary>
        protected Color graphicsObjectColor;
        protected bool selected;

        private int objectId;
        private string objectName;

        /// <summary>
        /// Base hit tolerance; LineHitTestWidth turns it into at least 9.
        /// </summary>
        protected const double HitTestWidth = 8;
        /// <summary>
        /// Minimum handle edge length; thicker lines get larger handles in GetHandleRectangle.
        /// </summary>
        protected const double HandleSize = 6;
        //绘图存储属性
        private int _fuquan_state;

        private int _version;

        public bool _is_user_changed_drawline;

        /// <summary>
        /// Public list of time/price pairs kept on every drawing.
        /// </summary>
        public List<struct_time_price> last_list_time_with_price;

        //
        // Constructors
        //

        // Default (and protected parameterless) constructor
        protected GraphicsBase()
        {
            // -1 and an empty name mean no type has been set yet; derived constructors assign
            // both.
            objectId = -1;
            objectName = "";
        }

        //
        // Properties
        //

        // Gets/sets whether this object is selected
        public bool IsSelected
        {
            get { return this.selected; }
            set
            {
                // Redraws right away, so the handles appear or disappear as soon as selection
                // changes.
                this.selected = value;
                this.RefreshDrawing();
            }
        }

        // Gets/sets the line width of this object
        public double LineWidth
        {
            get { return this.graphicsLineWidth; }
            set
            {
                this.graphicsLineWidth = value;
                this.RefreshDrawing();
            }
        }

        // Gets/sets the object color
        public Color ObjectColor
        {
            get { return this.graphicsObjectColor; }
            set
            {
                this.graphicsObjectColor = value;
                this.RefreshDrawing();
            }

        }

        // Returns the actual width of the line to take into account
        // selection's effect.
        protected double ActualLineWidth
        {
            get { return this.graphicsLineWidth; }
        }

        // The hit test area to use when determining hit
        protected double LineHitTestWidth
        {
            // Never narrower than 9 (8 + 1); a line 12 wide uses 12.
            get { return Math.Max(HitTestWidth + 1, ActualLineWidth); }
        }

        // Object Id
        // Note: ID's are not enforced to be unique between different objects, which 
        // means that the caller can choose to use these as "groups" of objects. This
        // can be useful for determining which general type of object the hit test finds.
        public int Id
        {
            get { return this.objectId; }
            set { objectId = value; }
        }

        // User-assignable name for an object (not enforced to be unique)
        public string Name
        {
            get { return this.objectName; }
            set { objectName = value; }
        }

        public int fuquan_state
        {
            get { return this._fuquan_state; }
            set { this._fuquan_state = value; }
        }

        /// <summary>
        /// 版本
        /// </summary>
        public int version
        {
            get { return this._version; }
            set { this._version = value; }
        }

        public bool is_user_changed_drawline
        {
            get { return this._is_user_changed_drawline; }
            set { this._is_user_changed_drawline = value; }
        }
        /// <summary>
        /// Shared gate for Contains in the derived drawings: true only inside the main chart's plot
        /// area, with the edges counted as inside.
        /// </summary>
        public bool before_contains(Point point)
        {
            Rect plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

            // Any point outside the plot area, whether left, right, above or below it, is
            // rejected.
            if (point.X < plot_area.Left || point.X > plot_area.Right || point.Y < plot_area.Top
                || point.Y > plot_area.Bottom)
            {
                return (false);
            }

            return (true);
        }



        public virtual void Normalize()
        {
        }


        // Draws this object. Derived-classes do not override this since they may wish
        // to call the draw method of the base class.
        public virtual void Draw(DrawingContext drawingContext)
        {
            // To support selection, derived classes simply call this base method
            // which will draw selection highlighting, if necessary
            if (IsSelected)
            {
                this.DrawTracker(drawingContext);
            }
        }

        // Draws selection grip-handles around the selected area.
        public virtual void DrawTracker(DrawingContext drawingContext)
        {
            // Handles are numbered from 1 up to HandleCount, the same as GetHandle.
            for (int i = 1; i <= HandleCount; i++)
            {
                DrawTrackerRectangle(drawingContext, GetHandleRectangle(i));
            }
        }

        // Useful for debugging in certain cases (included in sample since it may
        // be helpful to users of this code as a reference for debugging)
        [Conditional("DEBUG")]
        public virtual void Dump()
        {
            Trace.WriteLine(this.GetType().Name);
            // Invariant culture keeps the trace output the same on every locale.
            Trace.WriteLine("ID = " + this.objectId.ToString(CultureInfo.InvariantCulture) + "   Selected = " + this.selected.ToString(CultureInfo.InvariantCulture));
            Trace.WriteLine("objectColor = " + ColorToDisplay(this.graphicsObjectColor) + "  lineWidth = " + DoubleForDisplay(this.graphicsLineWidth));
        }

        // Used for "round-tripping" through serialization since Microsoft failed to make Color
        // serializable, nor does it provide a culture-independent persistence format.
        // Used for XML serialization on color values.
        private static string ColorToDisplay(Color value)
        {
            return
              "R:" + value.R.ToString(CultureInfo.InvariantCulture) +
              " G:" + value.G.ToString(CultureInfo.InvariantCulture) +
              " B:" + value.B.ToString(CultureInfo.InvariantCulture);
        }

        // Used for formatted Dump() output.
        private static string DoubleForDisplay(double value)
        {
            // Cast to float and show two decimals; 1.005 shows as "1.00" or "1.01" depending on
            // float rounding.
            return ((float)value).ToString("f2", CultureInfo.InvariantCulture);
        }

        //
        // Private garbage
        //

        /// <summary>
        /// Helper function to draw a tracker grip-handle.
        /// </summary>
        /// <param name="drawingContext">
        /// The DrawingContext to draw this object with.
        /// </param>
        /// <param name="rectangle">
        /// The center point of this grip-handle.
        /// </param>
        private static void DrawTrackerRectangle(DrawingContext drawingContext, Rect rectangle)
        {
            // All drawings use one shared handle brush from the canvas singleton.
            drawingContext.DrawRectangle(DrawingCanvas_instance.get_instance().handleBrush, null, rectangle);
        }

        //
        // Public functions
        //

        public void RefreshDrawing()
        {
            // RenderOpen replaces this visual's earlier content, so each call redraws everything;
            // Close must run to commit it.
            DrawingContext dc = RenderOpen();
            this.Draw(dc);
            dc.Close();
        }

        /// <summary>
        /// Gets the rectangle representing the specified handle.
        /// 画选中点的外框
        /// </summary>
        public Rect GetHandleRectangle(int handleNumber)
        {
            Point point = GetHandle(handleNumber);

            // Example: line width 10 gives max(6, 11) = 11; width 2 gives 6.
            double handleSize = Math.Max(HandleSize, this.ActualLineWidth * 1.10);

            // The square is centred on the handle point.
            return new Rect(point.X - handleSize / 2, point.Y - handleSize / 2, handleSize, handleSize);
        }

        //外部画动态虚线
        public void DrawDashedLine(Point point, bool is_clear)
        {
            // Opening the context clears the visual, so closing right away with is_clear erases
            // the dashed line.
            DrawingContext dc = RenderOpen();
            if (is_clear)
            {
                dc.Close();
                return;
            }

            Pen dashed_line = new Pen(new SolidColorBrush(graphicsObjectColor), 2.0);
            dashed_line.DashStyle = DashStyles.Dot;
            Point cixi_point_mouse = drawline_instance.get_instance().get_cur_mouse_cixi_point(point, true);
            double cixi_point_mouse_x = drawline_instance.get_instance().make_point_fix_line(point.X);
            // A negative X from get_cur_mouse_cixi_point means there is nothing to point to; the
            // visual is left empty.
            if (cixi_point_mouse.X < 0)
            {
                dc.Close(); return;
            }

            dc.DrawLine(dashed_line, point, cixi_point_mouse);

            dc.Close();
        }

        /// <summary>
        /// Checks X only; Y may go anywhere. Both edges count as inside.
        /// </summary>
        public bool IsCanMove(double first_point_x)
        {
            Rect plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

            if (first_point_x < plot_area.Left || first_point_x > plot_area.Right)
            {
                return (false);
            }

            return (true);
        }

        //
        // Public functions/overridden. Derived classes typically override these methods
        // to implement their behavior (such as drawing a line, or moving an object, etc.)
        //  

        /// <summary>
        /// Sticky-hit detection (mouse position near point or line).
        /// </summary>
        /// <param name="point">The point to hit-test.</param>
        /// <returns>True if the specified point hits this object.</returns>
        public abstract bool Contains(Point point, bool show_tip = false);

        // Creates an object used for serializing an object.
        public abstract PropertiesGraphicsBase CreateSerializedObject();

        //
        // Handle (grip) customizing functions.
        // These allow customizing the number of, drawing, look and 
        // behavior of resize handles.
        //

        /// <summary>
        /// Used by the base object, this value indicates the number of resize points
        /// this object has.
        /// </summary>
        public abstract int HandleCount { get; }

        /// <summary>
        /// Returns the point corresponding to the passed handle.
        /// Used by the base object.
        /// </summary>
        /// <param name="handleNumber">The handle value to use.</param>
        /// <returns>The point representing this resize point.</returns>
        public abstract Point GetHandle(int handleNumber);

        /// <summary>
        /// Hit-tests this objects.
        /// Returns the handle number if the point hits a grip or this object.
        /// Returns a -1 if this object is not hit.
        /// </summary>
        /// <param name="point">The point that is being hit-tested.</param>
        /// <returns>The value returned can be -1 (not hit), 0 (object hit)
        /// or greater than 0 (the handle number that was hit).</returns>
        public abstract int MakeHitTest(Point point);

        /// <summary>
        /// Tests whether this object is contained in the specified rectangle.
        /// </summary>
        /// <param name="rectangle">The rectangle to use when checking intersection.</param>
        /// <returns>True if the rectangle intersects this object.</returns>
        public abstract bool IntersectsWith(Rect rectangle);

        /// <summary>
        /// Allows the caller to move this object by the specified delta x and delta y.
        /// The object can optionally override this.
        /// </summary>
        /// <param name="deltaX">The relative distance to move, in the x direction.</param>
        /// <param name="deltaY">The relative distance to mvoe, in the y direction.</param>
        public abstract void Move(double deltaX, double deltaY);

        /// <summary>
        /// Allows the caller to move a handle to an absolute point on this object.
        /// The object can optionally override this.
        /// </summary>
        /// <param name="point">The point to move to.</param>
        /// <param name="handleNumber">The handle number to use, in case the movement
        /// is relative to a given corner, for example.</param>
        public abstract void MoveHandleTo(Point point, int handleNumber);

        /// <summary>
        /// Obtains the mouse cursor to use when the user hovers the mouse over a given
        /// resize handle.
        /// The object can optionally override this.
        /// </summary>
        /// <param name="handleNumber">The handle number to get the cursor for.</param>
        /// <returns>The mouse cursor to display.</returns>
        public abstract Cursor GetHandleCursor(int handleNumber);
    }
}
