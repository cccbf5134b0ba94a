namespace Weldalio.Sdk
{
    /// <summary>
    /// The chips-distribution (筹码) panel beside the candle chart: IsOpen says whether it is shown;
    /// the chart groups keep it in step with the panel.
    /// </summary>
    public class ChipsParamManger
    {
        private static readonly ChipsParamManger current = new ChipsParamManger();

        public static ChipsParamManger GetInstance()
        {
            return current;
        }

        public bool IsOpen { get; set; }
    }
}
