/*
 * Draws the chart grid. Vertical lines sit at the absolute positions in x_ratios, and horizontal
 * lines sit at running sums of the gaps in y_ratios. For minute periods on some axes, extra dashed
 * verticals are also drawn. The thick and normal pens come from the chart theme and are reloaded,
 * followed by a replot, whenever the theme manager delivers its weak event. set_axis_count stores
 * x_count, which pulls the right ends of horizontal lines and the rightmost vertical line in to
 * the last column's edge. Which lines get the thick pen depends on the axis base value, the middle
 * position, the multi-trend mode, IsMiniApp and the chart family.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using Weldalio.Sdk;
using Weldalio.Core;

namespace Module.Charting {
    public class grid_lines_series : BaseSeries, System.Windows.IWeakEventListener {
        Pen thick_pen = Theme.SpecifiedResourceAs< Pen >( ChartModule.ChartResource, "Pen.GridLineThick" );
        Pen normal_pen = Theme.SpecifiedResourceAs< Pen >( ChartModule.ChartResource, "Pen.GridLine" );
        /// <summary>
        /// The dash style is set in the constructor, and the pen is frozen on its first use in
        /// plot_UnderPeriod_dashed_grid_line. After that it can no longer be changed.
        /// </summary>
        Pen dashed_pen = new Pen( QuickBrushes.GridLine, 1 );
        List< double >  _x_ratios = Misc.average_layout( 1 );
        List< double >  _y_ratios = Misc.average_layout( 1 );
        double x_right_offset_value;
        /// <summary>
        /// Left ends of horizontal lines, and a vertical line at ratio 0, are moved this many units
        /// left of the plot area.
        /// </summary>
        double x_offset_value = 2;
        /// <summary>
        /// A value of -1 or 0 means no right-side adjustment. set_axis_count sets it.
        /// </summary>
        public int x_count = -1;
        
        double m_stick_width = 5;
        double m_stick_interval = 2;
        public bool IsMiniApp=false;
       
        /// <summary>
        /// Holds the last value computed by get_x_right_offset_value, for readers outside this
        /// class.
        /// </summary>
        public double last_x_right_offset_value=0;
        public grid_lines_series() {
           
            dashed_pen.DashStyle = new DashStyle( new List< double >{ 3, 3 }, 1 );
            // Registering as a weak listener lets ReceiveWeakEvent refresh the pens without the
            // theme manager keeping this series alive.
            ThemeColorEventMananger.AddListener(Theme.current, this);
           
        }

        

        void HandleColorProfileChanged( object sender, EventArgs e ) {
           
            thick_pen = Theme.SpecifiedResourceAs< Pen >( ChartModule.ChartResource, "Pen.GridLineThick" );
            
            normal_pen = Theme.SpecifiedResourceAs< Pen >( ChartModule.ChartResource, "Pen.GridLine" );
            replot();
        }

        /// <summary>
        /// Reloads both themed pens so the next draw uses the current theme colours. It returns
        /// true to tell the weak event manager the event was handled.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object source, EventArgs e) {
            thick_pen  = Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartResource, "Pen.GridLineThick");
            normal_pen = Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartResource, "Pen.GridLine");
            replot();
            return true;
        }

        public double stick_width {
            get {
                return m_stick_width;
            }

            set {
                m_stick_width = value;
            }
        }

        public double stick_interval {
            get {
                return m_stick_interval;
            }

            set {
                m_stick_interval = value;
            }
        }

        public List< double > x_ratios {
            get {
                return _x_ratios;
            }

            set {
                _x_ratios = value;
            }
        }

        public List< double > y_ratios {
            get {
                return _y_ratios;
            }

            set {
                _y_ratios = value;
            }
        }

        public override void plot( ISeriesData series_data ) {

            if ( !parent_canvas.IsVisible ) {
                return;
            }

            DrawingContext dc = RenderOpen();

            // For single-day charts, the axis computes the vertical positions from the plot area.
            // Historical and Index_flash charts reset to average_layout(1). Any other family keeps
            // whatever was last assigned to x_ratios.
            if ( family == chart_family.single_day ) {
                x_ratios = parent_canvas.axis_x.CaculateGridLines( parent_canvas.plot_area );
            }

            if ( family == chart_family.historical ||  family == chart_family.Index_flash ) {
                x_ratios = Misc.average_layout( 1 );
            }

            // Dashed lines are drawn only for periods between one_min and sixty_min on an axis
            // with isSHfundBond set. They are drawn before the solid grid, so the solid lines land
            // on top.
            if ( ( parent_canvas.axis_x._period.Id() >= Periods.one_min.Id() && parent_canvas.axis_x._period.Id() <= Periods.sixty_min.Id() ) )
                if ( parent_canvas.axis_x.isSHfundBond ) {
                    List< int > gridline_index = parent_canvas.axis_x.CaculateUnderDayPeriodRatio( parent_canvas.axis_x._period );
                    plot_UnderPeriod_dashed_grid_line( this.parent_canvas,dc,gridline_index );
                }

            plot_single_way_grid_line( this.parent_canvas, dc, gridline_orientation.vertical, x_ratios );
            plot_single_way_grid_line( this.parent_canvas, dc, gridline_orientation.horizontal, y_ratios );

            dc.Close();
        }


        /// <summary>
        /// True only for historical charts whose period lies in the one_min to sixty_min range.
        /// When true, it stops the middle vertical line from using the thick pen.
        /// </summary>
        bool isUnderDayPeriod {
            get {
                if(family == chart_family.historical) {
                    if(parent_canvas.axis_x._period.Id() >= Periods.one_min.Id() && parent_canvas.axis_x._period.Id() <= Periods.sixty_min.Id())
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }
        //虚线
        public void plot_UnderPeriod_dashed_grid_line(ChartCanvas parent_canvas, DrawingContext dc, List<int> gridline_index ) {
            double height = parent_canvas.plot_area.Height;
            if ( gridline_index.Count == 0 ) {
                return;
            }
           
            // Nothing is drawn when the average spacing drops below 20 units. For example, width
            // 400 with 25 indices gives 16, so no lines are drawn.
            if(parent_canvas.plot_area.Width/gridline_index.Count<20)
            {
                return;
            }
            foreach ( int ratio in gridline_index ) {
                //corresponding position,offset to center of the bar.
                double x = ratio * ( stick_width + stick_interval ) + parent_canvas.default_margin_x + (stick_width / 2);
                Point pt0 = new Point( x, 0 );
                Point pt1 = new Point( x, height );
                if ( !dashed_pen.IsFrozen ) {
                    dashed_pen.Freeze();
                }
                dc.DrawLine( dashed_pen, Misc.fix_point( to_chart_point( pt0 ) ), Misc.fix_point( to_chart_point( pt1 ) ) );
            }
        }
 

        public void plot_single_way_grid_line( ChartCanvas parent_canvas, DrawingContext dc,
	    gridline_orientation orientation, List< double >  gridline_percentages ) {

            double accum = 0;
            double width = parent_canvas.plot_area.Width;
            double height = parent_canvas.plot_area.Height;

            double gap = 0;
            short count = 0;
            short count_step= 0;
            // When x_count is not positive, the field keeps its earlier value, which starts at 0.
            if (x_count > 0)
            {
                x_right_offset_value = get_x_right_offset_value();
            }
            foreach ( double percent in gridline_percentages ) {
                // Horizontal lines use the running sum, so y_ratios are gaps. Vertical lines use
                // each percent directly.
                accum += percent;
                count_step++;

                if ( orientation == gridline_orientation.horizontal ) {
                    double p0_x = 0 - x_offset_value;
                    double p0_y = height * (1 - accum);
                    //days too just too short between top 
                    if ( gap > 0 && gap - p0_y < 24 && accum < 0.999 && !( count == 1 && count_step == gridline_percentages.Count - 1 ) )
                    {
                        continue;
                    }
                    count++;
                    if(count_step != 1)
                    {
                       gap = p0_y;
                    }
                    double p1_x = width;
                        p1_x += this.x_right_offset_value;
                    // A line computed at exactly the top edge is moved down by half a unit, so it
                    // lies inside the area rather than on its edge.
                    if ( p0_y > -0.0000001 && p0_y < 0.0000001 ) {
                        p0_y = 0.5;
                    }
                    double p1_y = p0_y;

                    Point pt0 = new Point( p0_x, p0_y );

                    Point pt1 = new Point( p1_x, p1_y );
                    // The thick pen marks the line whose axis value, rounded to three decimals,
                    // equals the axis base value. This applies only when the axis asks for thick
                    // lines and IsMiniApp is false.
                    if ( parent_canvas.axis_y.if_need_thinck_grid_line &&   Math.Round(parent_canvas.axis_y.ratio_to_value(accum), 3) == parent_canvas.axis_y.base_value && !IsMiniApp ) {
                        dc.DrawLine( thick_pen, Misc.fix_point( to_chart_point( pt0 ) ), Misc.fix_point( to_chart_point( pt1 ) ) );

                    }
                    else {
                        dc.DrawLine(normal_pen, Misc.fix_point(to_chart_point(pt0)), Misc.fix_point(to_chart_point(pt1)));
                    }
                }
                else if ( orientation == gridline_orientation.vertical ) {
                    double p0_x = width * percent;

                    if ( percent == 0 ) {
                        p0_x -= x_offset_value;
                    }
                    // A line within 0.0001 of the right edge is shifted by the (usually negative)
                    // right offset.
                    if ( percent > 0.9999 && percent < 1.0001 ) {
                        p0_x += x_right_offset_value;
                    }

                    double p0_y = 0;

                    double p1_x = p0_x;
                    double p1_y = height;

                    Point pt0 = new Point( p0_x, p0_y );
                    Point pt1 = new Point( p1_x, p1_y );

                    // The thick pen goes only on the middle line of an odd-sized list with more
                    // than two entries. For example, with a count of 5, (5 + 1) / 2 = 3 selects
                    // the third step. This is skipped for multi-trend axes, mini apps and
                    // under-day periods.
                    if(!parent_canvas.axis_x.is_mulity_trend && gridline_percentages.Count > 2 && (gridline_percentages.Count + 1)%2 == 0 && count_step ==(gridline_percentages.Count + 1)/2 && !IsMiniApp && !isUnderDayPeriod) {
                        dc.DrawLine( thick_pen, Misc.fix_point( to_chart_point( pt0 ) ), Misc.fix_point( to_chart_point( pt1 ) ) );
                    }
                    else {
                        dc.DrawLine( normal_pen, Misc.fix_point( to_chart_point( pt0 ) ), Misc.fix_point( to_chart_point( pt1 ) ) );
                    }

                    // In multi-trend mode, a second line is drawn over the one above. The first
                    // and last positions, and those at or beyond mulity_count, get the normal pen,
                    // and the rest get the thick pen. IndexOf returns the first equal value, so
                    // duplicate ratios are classed by their first occurrence.
                    if(parent_canvas.axis_x.is_mulity_trend) {
                        if(gridline_percentages.IndexOf(percent) == 0 || gridline_percentages.IndexOf(percent) == gridline_percentages.Count-1 || gridline_percentages.IndexOf(percent) >= parent_canvas.axis_x.mulity_count) {
                            dc.DrawLine( normal_pen, Misc.fix_point( to_chart_point( pt0 ) ), Misc.fix_point( to_chart_point( pt1 ) ) );
                        }
                        else {
                            dc.DrawLine( thick_pen, Misc.fix_point( to_chart_point( pt0 ) ), Misc.fix_point( to_chart_point( pt1 ) ) );
                        }
                    }
                }
                else {
                    // Any orientation other than horizontal or vertical throws.
                    throw new NotImplementedException();
                }
            }
        }

        public override int move_mouse_offset( int offset, bool is_mouse_over, DateTime date_time ) {
            return 0;
        }

        public void set_axis_count( int count ) {
            x_count = count;
        }

        public double get_x_right_offset_value() {
            if (x_count <= 0)
                return 0;
            // The result is the truncated x of the last column's left edge, plus 2, minus the
            // width, so it is usually negative. With x_count 4 and width 400: (int)(0.75 * 400) +
            // 2 - 400 = -98.
            double x_right_offset_value = (int)( 
                                        ((double)(x_count - 1) / ((double)x_count)) * parent_canvas.plot_area.Width) 
                                        + 2 - parent_canvas.plot_area.Width;
            last_x_right_offset_value = x_right_offset_value;
            return x_right_offset_value;

        }

        public override Point get_move_next_point( int offest, DateTime date_time, ref double value ) {
            throw new NotImplementedException();
        }
    }
}
