namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The row weights (stars) of a chart group's chart grid: the master chart's and each deputy chart's. A group
    /// without its own setting uses 8 and 3; the formula editor's preview chart asks for 6 and 4.
    /// </summary>
    public class ChartGridLayoutParams
    {
        public ChartGridLayoutParams(double masterWeight, double deputyWeight)
        {
            MasterWeight = masterWeight;
            DeputyWeight = deputyWeight;
        }

        public double MasterWeight { get; }

        public double DeputyWeight { get; }
    }
}
