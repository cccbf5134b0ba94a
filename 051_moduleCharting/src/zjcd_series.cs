/*
 * Draws an up-arrow image for each buy point of a zjcd_series_data onto this series' drawing. plot
 * rebuilds the whole drawing on each call. It does nothing while the parent canvas is hidden, and
 * it clears the drawing when the series is hidden or the data is missing, empty or of another
 * type. Otherwise each arrow's x comes from the point's bar index, and its y comes from
 * GetBuyPointByDateTime. Points that are not buys draw nothing, and move_mouse_offset always
 * returns 0.
 */
using Weldalio.Sdk;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Module.Charting
{
    public class zjcd_series :BaseSeries
    {
        public override int move_mouse_offset(int offset, bool is_mouse_over, DateTime date_time)
        {
            return 0;
        }

        public override void plot(ISeriesData series_data)
        {
            if(!parent_canvas.IsVisible)
            {
                // Returning before RenderOpen leaves the previous drawing in place.
                return;
            }

            if (!is_show || series_data == null ||series_data.is_empty || !(series_data is zjcd_series_data))
            {
                // Opening and at once closing the context replaces earlier content with nothing,
                // so old arrows disappear.
                this.RenderOpen().Close();
                return;
            }

            Point topleft = parent_canvas.plot_area.TopLeft;
            double canvasWidth = parent_canvas.plot_area.Width;
            double canvasHeigth = parent_canvas.plot_area.Height;
            
            double left = topleft.X;

            zjcd_series_data rstocasticSeriesData = series_data as zjcd_series_data;
            double stickwidth = rstocasticSeriesData.stick_width ;


            DrawingContext pdc = this.RenderOpen();


            double xStart = left + stickwidth/2;


            foreach (zjcd_point rstCasticPoint in rstocasticSeriesData.points)
            {
                if (rstCasticPoint.isBuy)
                {
                   

                    // With width 5, interval 2, index 3, margin 0 and left 10, xStart is 12.5, so
                    // x = 3*7 + 0 + 12.5 = 33.5, the centre of bar 3.
                    double x = rstCasticPoint.index * (rstocasticSeriesData.stick_width + rstocasticSeriesData.stick_interval) +
                       parent_canvas.default_margin_x + xStart;
                    Point BuypointScreen = GetBuyPointByDateTime(rstCasticPoint);
                    // Only Y from the date-based lookup is kept; its date-derived X is replaced by
                    // the index-based x.
                    BuypointScreen.X = x;

                    SetDrawingImage(pdc, BuypointScreen,10.0,15.0);
                    
                }
            }

            pdc.Close();
        }


        void SetDrawingImage(DrawingContext dc,Point buyPoint,double width,double height)
        {
           
            Image img = new Image();
            img.Source = (ImageSource)Theme.MakeDrawingImageFromDrawing("DrawingGroup.TradeUpArrowRise");

            // Centres the image on the point horizontally; its top edge sits at the point's Y, so
            // the arrow extends downward.
            Point downLeftPoint = new Point(buyPoint.X - width/2,buyPoint.Y);

            dc.DrawImage(img.Source, new Rect(downLeftPoint, new Size(width, height)));
            

        }

        public Point GetBuyPointByDateTime(zjcd_point ppt)
        {
            Point point;
            Point topLeft = this.parent_canvas.plot_area.TopLeft;
            double im_width = (double)(this.parent_canvas.plot_area.Width * this.parent_canvas.axis_x.value_to_ratio(ppt.date_time, -1.0));
            // Y is fixed at axis value 20 whatever the point's value, flipped because screen y
            // grows downward.
            double im_height = (double)(this.parent_canvas.plot_area.Height * (1.0 - this.parent_canvas.axis_y.value_to_ratio(20.0, double.NaN)));
            point = new Point(im_width + topLeft.X, im_height + topLeft.Y);

            return point;
        }
        public void clear_data()
        {
            // Empty open-and-close, the same clearing plot uses for unusable data.
            DrawingContext dc = this.RenderOpen();
            dc.Close();
        }
    }

}
