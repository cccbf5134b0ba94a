/*
 * Contract for a chart series that holds its data, attaches to a parent canvas, and plots or
 * replots.
 */
namespace Module.Charting
{
    public interface i_series
    {


        ISeriesData series_data { get; set; }


        ChartCanvas parent_canvas { set; }


        void plot(ISeriesData data);


        void replot();
      
    }
}
