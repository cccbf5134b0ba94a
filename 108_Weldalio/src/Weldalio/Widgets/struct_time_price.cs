namespace Weldalio.Widgets
{
    /// <summary>
    /// One saved point of a drawn line (the canvas saves and loads
    /// them with the drawings): time is the first point's time (yyyyMMddHHmm on candle charts, the packed
    /// time elsewhere) and, for the other points, a signed count of bars after it; prices are
    /// saved with the open price of that bar, so that a change of price adjustment can rescale
    /// them.
    /// </summary>
    public class struct_time_price
    {
        public long time;
        public double price;
        public double open_price;

        public struct_time_price()
        {
        }

        public struct_time_price(long time, double price, double open_price)
        {
            this.time = time;
            this.price = price;
            this.open_price = open_price;
        }
    }
}
