namespace Weldalio.DataVisualization.Interface
{
    public enum CourierEventType
    {
        /// <summary>
        /// Events raised by the courier window.
        /// </summary>
        HideCourierWindow,
        CourierClosedForFirstTime,
    }
}
