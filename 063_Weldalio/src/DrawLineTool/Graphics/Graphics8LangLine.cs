/*
 * Holds a nine-point zigzag chart drawing: nine fields give the vertices in order, and the
 * inherited KeyPoints list is rebuilt from them by ReloadKeyPointsList after each change. From the
 * first two points SetDefaultPoints lays the other seven out at equal X spacing, with Y values
 * built from fixed ratios of earlier heights. Draw joins the points with eight segments and, when
 * enabled, nine numbered marks, and Contains tests the same eight segments. Dragging handle 2
 * re-derives points 3 to 9 and clamps their X into the plot area unless ChartFunction.IsCandle()
 * returns true, and DragWholeDrawline moves all nine points at once.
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
    /// 八浪线
    /// </summary>
    public class Graphics8LangLine : GraphicsBase
    {
        public override int ID => 56;

        public override string Name => "八浪线";

        /// <summary>
        /// Vertices 1 to 9 in drawing order; handle numbers and KeyPoints indexes follow the same
        /// order, with the index equal to the handle number minus 1.
        /// </summary>
        private System.Windows.Point _point81;

        private System.Windows.Point _point82;

        private System.Windows.Point _point83;

        private System.Windows.Point _point84;

        private System.Windows.Point _point85;

        private System.Windows.Point _point86;

        private System.Windows.Point _point87;

        private System.Windows.Point _point88;

        private System.Windows.Point _point89;

        #region Constructor
        /// <summary>
        /// The fields are filled first and only then copied into KeyPoints; the line style comes
        /// from the Lang8Line defaults.
        /// </summary>
        public Graphics8LangLine(System.Windows.Point pt81, System.Windows.Point pt82)
        {
            SetDefaultPoints(pt81, pt82);
            ReloadKeyPointsList();
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang8Line.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang8Line.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang8Line.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang8Line.DashLineType;
            this.IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang8Line.IsShowTextMark;
        }

        /// <summary>
        /// Starting both points at the origin gives a step of 0, so all nine points start at (0,0),
        /// which Contains reads as not yet placed.
        /// </summary>
        public Graphics8LangLine()
            : this(new System.Windows.Point(), new System.Windows.Point())
        {

        }
        #endregion Constructor

        /// <summary>
        /// Clears and refills the list from the fields, so it always ends with nine entries; each
        /// entry is a copy of a Point struct, not a link to its field.
        /// </summary>
        public override void ReloadKeyPointsList()
        {
            this.KeyPoints.Clear();
            this.KeyPoints.Add(this._point81);
            this.KeyPoints.Add(this._point82);
            this.KeyPoints.Add(this._point83);
            this.KeyPoints.Add(this._point84);
            this.KeyPoints.Add(this._point85);
            this.KeyPoints.Add(this._point86);
            this.KeyPoints.Add(this._point87);
            this.KeyPoints.Add(this._point88);
            this.KeyPoints.Add(this._point89);
        }
        /// <summary>
        /// Pulls field values back out of KeyPoints, with the list count choosing how; any count
        /// other than 1, 2 or 9 returns false and changes nothing.
        /// </summary>
        public override bool ReSetKeyPoints()
        {
            // Only the first point is taken from a one-entry list; the other eight keep their
            // values and the list is rebuilt to nine entries.
            if (this.KeyPoints.Count == 1)
            {
                this._point81 = this.KeyPoints[0];
                this.ReloadKeyPointsList();
                return true;
            }
            if (this.KeyPoints.Count == 2)
            {
                // SetDefaultPoints assigns the fields but does not refresh KeyPoints, so the list is
                // reloaded to hold all nine points.
                SetDefaultPoints(this.KeyPoints[0], this.KeyPoints[1]);
                this.ReloadKeyPointsList();
                return true;
            }
            // A nine-entry list is copied straight into the fields in index order.
            if (this.KeyPoints.Count == 9)
            {
                this._point81 = this.KeyPoints[0];
                this._point82 = this.KeyPoints[1];
                this._point83 = this.KeyPoints[2];
                this._point84 = this.KeyPoints[3];
                this._point85 = this.KeyPoints[4];
                this._point86 = this.KeyPoints[5];
                this._point87 = this.KeyPoints[6];
                this._point88 = this.KeyPoints[7];
                this._point89 = this.KeyPoints[8];
                return true;
            }
            return false;
        }
        public override void Draw(System.Windows.Media.DrawingContext drawingContext)
        {
            // Drawing is skipped only when all nine points are off the plot area; if any one point
            // is inside, every segment is drawn.
            if (!this.InPlotArea(_point81) &&
                !this.InPlotArea(_point82) &&
                !this.InPlotArea(_point83) &&
                !this.InPlotArea(_point84) &&
                !this.InPlotArea(_point85) &&
                !this.InPlotArea(_point86) &&
                !this.InPlotArea(_point87) &&
                !this.InPlotArea(_point88) &&
                !this.InPlotArea(_point89))
            {
                return;
            }
            string digit = ChartFunction.GetDigit();
            // A zero-length first segment is avoided by shifting the stored second point by (1,1),
            // e.g. (5,5) becomes (6,6); the change stays in the field.
            if (this._point81.Equals(this._point82))
            {
                this._point82 = new System.Windows.Point(this._point81.X + 1.0, this._point81.Y + 1.0);
            }
            drawingContext.DrawLine(this._normalPen, this._point81, this._point82);
            drawingContext.DrawLine(this._normalPen, this._point82, this._point83);
            drawingContext.DrawLine(this._normalPen, this._point83, this._point84);
            drawingContext.DrawLine(this._normalPen, this._point84, this._point85);
            drawingContext.DrawLine(this._normalPen, this._point85, this._point86);
            drawingContext.DrawLine(this._normalPen, this._point86, this._point87);
            drawingContext.DrawLine(this._normalPen, this._point87, this._point88);
            drawingContext.DrawLine(this._normalPen, this._point88, this._point89);
            // Marks appear when IsShowTextMark is true or while key points are being set; a null
            // setting hides them outside that mode.
            if ((this.IsShowTextMark.HasValue && this.IsShowTextMark.Value) || this.SettingKeyPoints)
            {
                this.DrawTextMark(drawingContext, 1, _lineBrush, digit, this._point81, this._point82);
                this.DrawTextMark(drawingContext, 2, _lineBrush, digit, this._point82, this._point83);
                this.DrawTextMark(drawingContext, 3, _lineBrush, digit, this._point83, this._point84);
                this.DrawTextMark(drawingContext, 4, _lineBrush, digit, this._point84, this._point85);
                this.DrawTextMark(drawingContext, 5, _lineBrush, digit, this._point85, this._point86);
                this.DrawTextMark(drawingContext, 6, _lineBrush, digit, this._point86, this._point87);
                this.DrawTextMark(drawingContext, 7, _lineBrush, digit, this._point87, this._point88);
                this.DrawTextMark(drawingContext, 8, _lineBrush, digit, this._point88, this._point89);
                // The ninth point has no next point, so the eighth is passed as its second point.
                this.DrawTextMark(drawingContext, 9, _lineBrush, digit, this._point89, this._point88);
            }
            // Set only when drawing got past the off-area check.
            this.Shareable = true;
            base.Draw(drawingContext);
        }
        /// <summary>
        /// Returns true as soon as one of the eight segments contains the point, checking them from
        /// the first onward.
        /// </summary>
        public override bool Contains(System.Windows.Point point)
        {
            // A line whose first point is still at (0,0) is treated as unplaced and is never hit.
            if (_point81.X == 0 && _point81.Y == 0)
            {
                return false;
            }
            // As in Draw, a line lying wholly outside the plot area cannot be hit.
            if (!this.InPlotArea(_point81) &&
                !this.InPlotArea(_point82) &&
                !this.InPlotArea(_point83) &&
                !this.InPlotArea(_point84) &&
                !this.InPlotArea(_point85) &&
                !this.InPlotArea(_point86) &&
                !this.InPlotArea(_point87) &&
                !this.InPlotArea(_point88) &&
                !this.InPlotArea(_point89))
            {
                return false;
            }
            if (IsContainsPoint(point, this._point81, this._point82))
            {
                return true;
            }
            if (IsContainsPoint(point, this._point82, this._point83))
            {
                return true;
            }
            if (IsContainsPoint(point, this._point83, this._point84))
            {
                return true;
            }
            if (IsContainsPoint(point, this._point84, this._point85))
            {
                return true;
            }
            if (IsContainsPoint(point, this._point85, this._point86))
            {
                return true;
            }
            if (IsContainsPoint(point, this._point86, this._point87))
            {
                return true;
            }
            if (IsContainsPoint(point, this._point87, this._point88))
            {
                return true;
            }
            if (IsContainsPoint(point, this._point88, this._point89))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Must match the nine fields and the nine entries ReloadKeyPointsList writes.
        /// </summary>
        public override int HandleCount
        {
            get
            {
                return 9;
            }
        }
        /// <summary>
        /// Every handle number outside 1 to 8 selects the ninth point, so an out-of-range number
        /// still yields a point.
        /// </summary>
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            if (handleNumber == 1)
            {
                this.AnchorPoint.Point = this._point81;
            }
            else if (handleNumber == 2)
            {
                this.AnchorPoint.Point = this._point82;
            }
            else if (handleNumber == 3)
            {
                this.AnchorPoint.Point = this._point83;
            }
            else if (handleNumber == 4)
            {
                this.AnchorPoint.Point = this._point84;
            }
            else if (handleNumber == 5)
            {
                this.AnchorPoint.Point = this._point85;
            }
            else if (handleNumber == 6)
            {
                this.AnchorPoint.Point = this._point86;
            }
            else if (handleNumber == 7)
            {
                this.AnchorPoint.Point = this._point87;
            }
            else if (handleNumber == 8)
            {
                this.AnchorPoint.Point = this._point88;
            }
            else
            {
                this.AnchorPoint.Point = this._point89;
            }
            return this.AnchorPoint;
        }
        public override Cursor GetHandleCursor(int handleNumber)
        {
            // One diagonal cursor serves all nine handles; any other number gets the default
            // cursor.
            if (handleNumber >= 1 && handleNumber <= 9)
            {
                return Cursors.SizeNWSE;
            }
            else
            {
                return HelperFunctions.DefaultCursor;
            }
        }
        /// <summary>
        /// The adjusted point replaces the chosen vertex only, except for handle 2, which also
        /// rebuilds points 3 to 9 from points 1 and 2.
        /// </summary>
        public override void MoveHandleTo(System.Windows.Point point, int handleNumber)
        {
            bool isOnKpaint;
            point = FixMousePoint(point, out isOnKpaint, true);
            if (handleNumber == 1)
            {
                this._point81 = point;
            }
            else if (handleNumber == 2)
            {
                this._point82 = point;
            }
            else if (handleNumber == 3)
            {
                this._point83 = point;
            }
            else if (handleNumber == 4)
            {
                this._point84 = point;
            }
            else if (handleNumber == 5)
            {
                this._point85 = point;
            }
            else if (handleNumber == 6)
            {
                this._point86 = point;
            }
            else if (handleNumber == 7)
            {
                this._point87 = point;
            }
            else if (handleNumber == 8)
            {
                this._point88 = point;
            }
            else
            {
                // Out-of-range handle numbers move the ninth point, matching GetHandle.
                this._point89 = point;
            }
            if (handleNumber == 2)
            {
                // When this returns true, the derived X values are left unclamped.
                bool isCandle = ChartFunction.IsCandle();
                #region 推动力线
                //第二个点位置确定
                double PlotAreaLeft = ChartFunction.Containers.MasterChart.GetPlotAreaData().GetPlotArea().Left + 1;
                double PlotAreaRight = ChartFunction.Containers.MasterChart.GetPlotAreaData().GetPlotArea().Right - 1;
                // Signed step between the first two points; a negative step makes the derived
                // points run leftward.
                double Second_First_X = _point82.X - _point81.X;
                //第三个点
                double Third_X = _point82.X + Second_First_X;
                double Third_Y = _point82.Y - ((_point82.Y - _point81.Y) * 0.618);
                // The clamped X, not the raw one, feeds the next point. Example: left bound 1, X
                // values 40 and 30, step -10: third 20, fourth 10, fifth 0 becomes 1, sixth -9
                // becomes 1, and every later point stays at 1.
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
                _point83 = new System.Windows.Point(Third_X, Third_Y);
                //第四个点
                double Fourth_X = Third_X + Second_First_X;
                double Fourth_Y = (_point82.Y - _point81.Y) * 1.618 + _point83.Y;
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
                _point84 = new System.Windows.Point(Fourth_X, Fourth_Y);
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
                _point85 = new System.Windows.Point(Fivth_X, Fivth_Y);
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
                _point86 = new System.Windows.Point(Sixth_X, Sixth_Y);
                //第七个点
                double Seventh_X = Sixth_X + Second_First_X;
                // The seventh point returns to the fourth point's height.
                double Seventh_Y = Fourth_Y;
                if (!isCandle)
                {
                    if (Seventh_X < PlotAreaLeft)
                    {
                        Seventh_X = PlotAreaLeft;
                    }
                    if (Seventh_X > PlotAreaRight)
                    {
                        Seventh_X = PlotAreaRight;
                    }
                }
                _point87 = new System.Windows.Point(Seventh_X, Seventh_Y);
                //第八个点
                double Eighth_X = Seventh_X + Second_First_X;
                // The eighth Y moves from the seventh by 0.618 of the sixth-minus-seventh Y
                // difference.
                double Eighth_Y = (Sixth_Y - Seventh_Y) * 0.618 + Seventh_Y;
                if (!isCandle)
                {
                    if (Eighth_X < PlotAreaLeft)
                    {
                        Eighth_X = PlotAreaLeft;
                    }
                    if (Eighth_X > PlotAreaRight)
                    {
                        Eighth_X = PlotAreaRight;
                    }
                }
                _point88 = new System.Windows.Point(Eighth_X, Eighth_Y);
                //第九个点
                double Ninth_X = Eighth_X + Second_First_X;
                double Ninth_Y = Seventh_Y - (Eighth_Y - Seventh_Y) * 0.382;
                if (!isCandle)
                {
                    if (Ninth_X < PlotAreaLeft)
                    {
                        Ninth_X = PlotAreaLeft;
                    }
                    if (Ninth_X > PlotAreaRight)
                    {
                        Ninth_X = PlotAreaRight;
                    }
                }
                _point89 = new System.Windows.Point(Ninth_X, Ninth_Y);
                #endregion
            }


            // One reload covers both the single moved point and the seven that handle 2 rebuilds.
            this.ReloadKeyPointsList();
        }

        /// <summary>
        /// Translates all nine points by the same delta, so the shape is kept exactly.
        /// </summary>
        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            List<double> pointXs = new List<double>() {
               this._point81.X,
               this._point82.X,
               this._point83.X,
               this._point84.X,
               this._point85.X,
               this._point86.X,
               this._point87.X,
               this._point88.X,
               this._point89.X
            };
            // CanMove is given only the X values; on refusal the method returns before any field
            // changes.
            if (!CanMove(pointXs, deltaX, true))
            {
                return;
            }

            // Compound assignment on a struct field changes the stored point itself.
            this._point81.X += deltaX;
            this._point81.Y += deltaY;
            this._point82.X += deltaX;
            this._point82.Y += deltaY;
            this._point83.X += deltaX;
            this._point83.Y += deltaY;
            this._point84.X += deltaX;
            this._point84.Y += deltaY;
            this._point85.X += deltaX;
            this._point85.Y += deltaY;
            this._point86.X += deltaX;
            this._point86.Y += deltaY;
            this._point87.X += deltaX;
            this._point87.Y += deltaY;
            this._point88.X += deltaX;
            this._point88.Y += deltaY;
            this._point89.X += deltaX;
            this._point89.Y += deltaY;

            // KeyPoints keeps the old copies until this reload.
            this.ReloadKeyPointsList();
        }
        /// <summary>
        /// Derives points 3..9 from the first two. With first (0,100), second (10,50) and step 10,
        /// points 3..6 are (20,80.9), (30,-30.9), (40,-4.52), (50,-99.99).
        /// Then seventh (60,-30.9), eighth (70,-14.24) and ninth (80,-20.60).
        /// </summary>
        private void SetDefaultPoints(System.Windows.Point pt81, System.Windows.Point pt82)
        {
            this._point81 = pt81;
            this._point82 = pt82;
            // Spacing for all seven later points; no plot-area clamping applies here.
            double Second_First_X = pt82.X - pt81.X;
            //第三个点
            double Third_X = pt82.X + Second_First_X;
            double Third_Y = pt82.Y - ((pt82.Y - pt81.Y) * 0.618);
            this._point83 = new System.Windows.Point(Third_X, Third_Y);
            //第四个点
            double Fourth_X = Third_X + Second_First_X;
            double Fourth_Y = (pt82.Y - pt81.Y) * 1.618 + pt82.Y;
            this._point84 = new System.Windows.Point(Fourth_X, Fourth_Y);
            //第五个点
            double Fivth_X = Fourth_X + Second_First_X;
            double Fivth_Y = Fourth_Y - (Fourth_Y - Third_Y) * 0.236;
            this._point85 = new System.Windows.Point(Fivth_X, Fivth_Y);
            //第六个点
            double Sixth_X = Fivth_X + Second_First_X;
            double Sixth_Y = (Fourth_Y - Third_Y) * 0.618 + Fourth_Y;
            this._point86 = new System.Windows.Point(Sixth_X, Sixth_Y);
            //第七个点
            double Seventh_X = Sixth_X + Second_First_X;
            // The seventh Y copies the fourth, as MoveHandleTo also does.
            double Seventh_Y = Fourth_Y;
            this._point87 = new System.Windows.Point(Seventh_X, Seventh_Y);
            //第八个点
            double Eighth_X = Seventh_X + Second_First_X;
            // With the summary's inputs the fifth Y is -4.5152 and the seventh -30.9, so this
            // gives -30.9 + 26.3848 times 0.618, about -14.59.
            double Eighth_Y = (Fivth_Y - Seventh_Y) * 0.618 + Seventh_Y;
            this._point88 = new System.Windows.Point(Eighth_X, Eighth_Y);
            //第九个点
            double Ninth_X = Eighth_X + Second_First_X;
            // Continuing that example, -14.594 minus 16.306 times 0.382 gives about -20.82.
            double Ninth_Y = Eighth_Y - (Eighth_Y - Seventh_Y) * 0.382;
            this._point89 = new System.Windows.Point(Ninth_X, Ninth_Y);
        }
    }
}
