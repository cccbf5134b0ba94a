/*
 * Holds a six-point zigzag chart drawing whose vertices live in six fields and are mirrored into
 * the inherited KeyPoints list, which ReloadKeyPointsList rebuilds after each change so the list
 * and the fields agree. Two points are enough to start: SetDefaultPoints lays the other four out
 * at the same X spacing, with Y values scaled from earlier heights by fixed ratios. Draw joins the
 * points with five segments and optional numbered marks, and Contains hit-tests the same five
 * segments. The handle methods let any one point be dragged, and dragging handle 2 re-derives
 * points 3 to 6. DragWholeDrawline shifts all six points together once CanMove accepts their X
 * values.
 */
using System.Collections.Generic;
using System.Windows;
using Weldalio.DrawLineTool.Model;
using System.Windows.Input;
using Weldalio.DrawLineTool.Util;
using System.Windows.Media;

namespace Weldalio.DrawLineTool.Graphics
{
    /// <summary>
    /// 五浪线
    /// </summary>
    public class Graphics5LangLine : GraphicsBase
    {
        public override int ID => 57;

        public override string Name => "五浪线";

        /// <summary>
        /// The six vertices in drawing order; each consecutive pair forms one segment, and handle
        /// numbers 1 to 6 map onto them in the same order.
        /// </summary>
        private System.Windows.Point _point51;

        private System.Windows.Point _point52;

        private System.Windows.Point _point53;

        private System.Windows.Point _point54;

        private System.Windows.Point _point55;

        private System.Windows.Point _point56;

        #region Constructor
        /// <summary>
        /// SetDefaultPoints must run before ReloadKeyPointsList, because the reload copies whatever
        /// the fields hold into KeyPoints. The line style then comes from the Lang5Line defaults.
        /// </summary>
        public Graphics5LangLine(System.Windows.Point pt51, System.Windows.Point pt52)
        {
            SetDefaultPoints(pt51, pt52);
            ReloadKeyPointsList();
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang5Line.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang5Line.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang5Line.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang5Line.DashLineType;
            this.IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang5Line.IsShowTextMark;
            
        }

        /// <summary>
        /// Both points are (0,0), so SetDefaultPoints gets a step of 0 and all six points start at
        /// the origin, which Contains reads as a line not yet placed.
        /// </summary>
        public Graphics5LangLine()
            : this(new System.Windows.Point(), new System.Windows.Point())
        {

        }
        #endregion Constructor

        /// <summary>
        /// Point is a value type, so KeyPoints holds copies rather than links to the fields; any
        /// method that changes a field has to call this afterwards or the list goes stale.
        /// </summary>
        public override void ReloadKeyPointsList()
        {
            this.KeyPoints.Clear();
            this.KeyPoints.Add(this._point51);
            this.KeyPoints.Add(this._point52);
            this.KeyPoints.Add(this._point53);
            this.KeyPoints.Add(this._point54);
            this.KeyPoints.Add(this._point55);
            this.KeyPoints.Add(this._point56);
        }
        /// <summary>
        /// Reads the fields back from KeyPoints, choosing how by the list's count; any count other
        /// than 1, 2 or 6 returns false and changes nothing.
        /// </summary>
        public override bool ReSetKeyPoints()
        {
            // With one entry only the first field is taken, the other five keep their values, and
            // the list is rebuilt to hold all six again.
            if (this.KeyPoints.Count == 1)
            {
                this._point51 = this.KeyPoints[0];
                this.ReloadKeyPointsList();
                return true;
            }
            if (this.KeyPoints.Count == 2)
            {
                // Two entries are treated as a fresh start, and the other four points are derived
                // from them.
                SetDefaultPoints(this.KeyPoints[0], this.KeyPoints[1]);
                return true;
            }
            // A full set is copied field by field in index order; the list already matches the
            // fields, so no reload follows.
            if (this.KeyPoints.Count == 6)
            {
                this._point51 = this.KeyPoints[0];
                this._point52 = this.KeyPoints[1];
                this._point53 = this.KeyPoints[2];
                this._point54 = this.KeyPoints[3];
                this._point55 = this.KeyPoints[4];
                this._point56 = this.KeyPoints[5];
                return true;
            }
            return false;
        }
        public override void Draw(System.Windows.Media.DrawingContext drawingContext)
        {
            // Drawing is skipped only when every point lies outside the plot area; a single point
            // inside is enough for the whole line to be drawn.
            if (!this.InPlotArea(_point51) &&
                !this.InPlotArea(_point52) &&
                !this.InPlotArea(_point53) &&
                !this.InPlotArea(_point54) &&
                !this.InPlotArea(_point55) &&
                !this.InPlotArea(_point56))
            {
                return;
            }
            // Fetched once here and handed to each text mark below.
            string digit = ChartFunction.GetDigit();
            // Equal first and second points would give a zero-length first segment, so the second
            // is nudged by (1,1), e.g. (5,5) becomes (6,6); this writes the field, so the shift
            // stays until the point is set again.
            if (this._point51.Equals(this._point52))
            {
                this._point52 = new System.Windows.Point(this._point51.X + 1.0, this._point51.Y + 1.0);
            }
            drawingContext.DrawLine(this._normalPen, this._point51, this._point52);
            drawingContext.DrawLine(this._normalPen, this._point52, this._point53);
            drawingContext.DrawLine(this._normalPen, this._point53, this._point54);
            drawingContext.DrawLine(this._normalPen, this._point54, this._point55);
            drawingContext.DrawLine(this._normalPen, this._point55, this._point56);
            // Marks show when IsShowTextMark is explicitly true, or while key points are being set
            // whatever that setting is; a null setting counts as off.
            if ((this.IsShowTextMark.HasValue && this.IsShowTextMark.Value) || this.SettingKeyPoints)
            {
                this.DrawTextMark(drawingContext, 1, _lineBrush, digit, this._point51, this._point52);
                this.DrawTextMark(drawingContext, 2, _lineBrush, digit, this._point52, this._point53);
                this.DrawTextMark(drawingContext, 3, _lineBrush, digit, this._point53, this._point54);
                this.DrawTextMark(drawingContext, 4, _lineBrush, digit, this._point54, this._point55);
                this.DrawTextMark(drawingContext, 5, _lineBrush, digit, this._point55, this._point56);
                // The sixth point has no following point, so its mark is passed the fifth point as
                // the second point.
                this.DrawTextMark(drawingContext, 6, _lineBrush, digit, this._point56, this._point55);
            }
            // Reached only after the off-area check has passed.
            this.Shareable = true;
            base.Draw(drawingContext);
        }
        /// <summary>
        /// Tests the five segments from the first onward and returns true at the first one that
        /// contains the point.
        /// </summary>
        public override bool Contains(System.Windows.Point point)
        {
            // A first point still at (0,0), as the parameterless constructor leaves it, is read as
            // a line not yet placed and never hits.
            if (_point51.X == 0 && _point51.Y == 0)
            {
                return false;
            }
            // Same rule as Draw: a line with every point outside the plot area cannot be hit.
            if (!this.InPlotArea(_point51) &&
                !this.InPlotArea(_point52) &&
                !this.InPlotArea(_point53) &&
                !this.InPlotArea(_point54) &&
                !this.InPlotArea(_point55) &&
                !this.InPlotArea(_point56))
            {
                return false;
            }
            if (IsContainsPoint(point, this._point51, this._point52))
            {
                return true;
            }
            if (IsContainsPoint(point, this._point52, this._point53))
            {
                return true;
            }
            if (IsContainsPoint(point, this._point53, this._point54))
            {
                return true;
            }
            if (IsContainsPoint(point, this._point54, this._point55))
            {
                return true;
            }
            if (IsContainsPoint(point, this._point55, this._point56))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Must match the six fields and the six entries ReloadKeyPointsList writes.
        /// </summary>
        public override int HandleCount
        {
            get
            {
                return 6;
            }
        }
        /// <summary>
        /// Any handle number other than 1 to 5, including 0 or numbers above 6, falls through to
        /// the sixth point.
        /// </summary>
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            if (handleNumber == 1)
            {
                this.AnchorPoint.Point = this._point51;
            }
            else if (handleNumber == 2)
            {
                this.AnchorPoint.Point = this._point52;
            }
            else if (handleNumber == 3)
            {
                this.AnchorPoint.Point = this._point53;
            }
            else if (handleNumber == 4)
            {
                this.AnchorPoint.Point = this._point54;
            }
            else if (handleNumber == 5)
            {
                this.AnchorPoint.Point = this._point55;
            }
            else
            {
                this.AnchorPoint.Point = this._point56;
            }
             return this.AnchorPoint;
        }
        public override Cursor GetHandleCursor(int handleNumber)
        {
            // All six handles share the diagonal resize cursor; any other number gets the default
            // cursor.
            if (handleNumber >= 1 && handleNumber <= 6)
            {
                return Cursors.SizeNWSE;
            }
            else
            {
                return HelperFunctions.DefaultCursor;
            }
        }
        /// <summary>
        /// Stores the adjusted mouse position in one vertex. Only handle 2 reshapes the rest:
        /// points 3 to 6 are rebuilt from points 1 and 2, while moving any other handle leaves the
        /// other points where they are.
        /// </summary>
        public override void MoveHandleTo(System.Windows.Point point, int handleNumber)
        {
            bool isOnKpaint;
            // Every handle's point is passed through FixMousePoint before it is stored.
            point = FixMousePoint(point, out isOnKpaint, true);
            if (handleNumber == 1)
            {
                this._point51 = point;
            }
            else if (handleNumber == 2)
            {
                this._point52 = point;
            }
            else if (handleNumber == 3)
            {
                this._point53 = point;
            }
            else if (handleNumber == 4)
            {
                this._point54 = point;
            }
            else if (handleNumber == 5)
            {
                this._point55 = point;
            }
            else
            {
                // Handle numbers outside 1 to 5 move the sixth point, matching GetHandle.
                this._point56 = point;
            }
            if (handleNumber == 2)
            {
                // The X clamping below applies only when this returns false; otherwise the derived
                // X values are kept as computed.
                bool isCandle = ChartFunction.IsCandle();
                #region 推动力线
                //第二个点位置确定
                double PlotAreaLeft = ChartFunction.Containers.MasterChart.GetPlotAreaData().GetPlotArea().Left + 1;
                // Both bounds come from the master chart's plot area, each inset by 1 from its
                // edge.
                double PlotAreaRight = ChartFunction.Containers.MasterChart.GetPlotAreaData().GetPlotArea().Right - 1;
                // Signed X step from point 1 to point 2; each later point sits one step past the
                // previous one, so the points run leftward when point 2 is left of point 1.
                double Second_First_X = _point52.X - _point51.X;
                //第三个点
                double Third_X = _point52.X + Second_First_X;
                double Third_Y = _point52.Y - ((_point52.Y - _point51.Y) * 0.618);
                // Each clamped X, not the raw one, feeds the next X, so once the sequence reaches
                // an edge the later points pile up there. Example: right bound 99, X values 60 and
                // 80, step 20: third 100 becomes 99, fourth 119 becomes 99, and so on.
                if (!isCandle)
                {
                    if (Third_X < PlotAreaLeft)
                    {
                        Third_X = PlotAreaLeft;
                    }
                    if (Third_X > PlotAreaRight)
                    {
                        Third_X = PlotAreaRight;
                    }
                }
                _point53 = new System.Windows.Point(Third_X, Third_Y);
                //第四个点
                double Fourth_X = Third_X + Second_First_X;
                double Fourth_Y = (_point52.Y - _point51.Y) * 1.618 + _point53.Y;
                if (!isCandle)
                {
                    if (Fourth_X < PlotAreaLeft)
                    {
                        Fourth_X = PlotAreaLeft;
                    }
                    if (Fourth_X > PlotAreaRight)
                    {
                        Fourth_X = PlotAreaRight;
                    }
                }
                _point54 = new System.Windows.Point(Fourth_X, Fourth_Y);
                //第五个点
                double Fivth_X = Fourth_X + Second_First_X;
                double Fivth_Y = Fourth_Y - (Fourth_Y - Third_Y) * 0.236;
                if (!isCandle)
                {
                    if (Fivth_X < PlotAreaLeft)
                    {
                        Fivth_X = PlotAreaLeft;
                    }
                    if (Fivth_X > PlotAreaRight)
                    {
                        Fivth_X = PlotAreaRight;
                    }
                }
                _point55 = new System.Windows.Point(Fivth_X, Fivth_Y);
                //第六个点
                double Sixth_X = Fivth_X + Second_First_X;
                double Sixth_Y = (Fourth_Y - Third_Y) * 0.618 + Fivth_Y;
                if (!isCandle)
                {
                    if (Sixth_X < PlotAreaLeft)
                    {
                        Sixth_X = PlotAreaLeft;
                    }
                    if (Sixth_X > PlotAreaRight)
                    {
                        Sixth_X = PlotAreaRight;
                    }
                }
                _point56 = new System.Windows.Point(Sixth_X, Sixth_Y);
                #endregion
            }

            // Whether one field changed or handle 2 also rebuilt four more, the list is rebuilt
            // once here.
            this.ReloadKeyPointsList();
        }
        /// <summary>
        /// Moves every point by the same delta, so the shape is kept exactly.
        /// </summary>
        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            List<double> pointXs = new List<double>() {
               this._point51.X,             
               this._point52.X,
               this._point53.X,
               this._point54.X,
               this._point55.X,
               this._point56.X
            };
            // CanMove is given only the X values; if it refuses, nothing moves and KeyPoints is
            // left as it was.
            if (!CanMove(pointXs, deltaX, true))
            {
                return;
            }

            // Point is a struct, but these are fields, so the compound assignments update the
            // stored points in place.
            this._point51.X += deltaX;
            this._point51.Y += deltaY;
            this._point52.X += deltaX;
            this._point52.Y += deltaY;
            this._point53.X += deltaX;
            this._point53.Y += deltaY;
            this._point54.X += deltaX;
            this._point54.Y += deltaY;
            this._point55.X += deltaX;
            this._point55.Y += deltaY;
            this._point56.X += deltaX;
            this._point56.Y += deltaY;

            // Until this runs, KeyPoints still holds copies of the old positions.
            this.ReloadKeyPointsList();
        }
        /// <summary>
        /// Derives points 3..6 from the first two. Example: first (0,100), second (10,50), step 10:
        /// third (20,80.9), fourth (30,-30.9), fifth (40,-4.52), sixth (50,-73.61). When both
        /// points are equal the step is 0, so all six points share one X.
        /// </summary>
        private void SetDefaultPoints(System.Windows.Point pt51, System.Windows.Point pt52)
        {
            this._point51 = pt51;
            this._point52 = pt52;
            // Signed X distance from the first point to the second, reused as the spacing for
            // every later point; no plot-area clamping is done here, unlike MoveHandleTo.
            double Second_First_X = pt52.X - pt51.X;
            //第三个点
            double Third_X = pt52.X + Second_First_X;
            // The third Y moves back from the second by 0.618 of the first-to-second height.
            double Third_Y = pt52.Y - ((pt52.Y - pt51.Y) * 0.618);
            this._point53 = new System.Windows.Point(Third_X, Third_Y);
            //第四个点
            double Fourth_X = Third_X + Second_First_X;
            double Fourth_Y = (pt52.Y - pt51.Y) * 1.618 + pt52.Y;
            this._point54 = new System.Windows.Point(Fourth_X, Fourth_Y);
            //第五个点
            double Fivth_X = Fourth_X + Second_First_X;
            // The fifth Y moves back from the fourth by 0.236 of the third-to-fourth height.
            double Fivth_Y = Fourth_Y - (Fourth_Y - Third_Y) * 0.236;
            this._point55 = new System.Windows.Point(Fivth_X, Fivth_Y);
            //第六个点
            double Sixth_X = Fivth_X + Second_First_X;
            // The sixth point is measured from the fifth point's Y, adding 0.618 times the
            // third-to-fourth height.
            double Sixth_Y = (Fourth_Y - Third_Y) * 0.618 + Fivth_Y;
            this._point56 = new System.Windows.Point(Sixth_X, Sixth_Y);
        }
    }
}
