namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// One event of the courier (the stock's news express) as CourierBoxControl reads it from the courier's reply:
    /// its text, its date, its category name and its time stamp (the box orders the events by it, newest first).
    /// </summary>
    public class CourierInfo
    {
        public string Content { get; set; }

        public string Date { get; set; }

        public string CateName { get; set; }

        public long STime { get; set; }
    }
}
