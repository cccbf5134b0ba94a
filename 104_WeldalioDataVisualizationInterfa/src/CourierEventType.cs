namespace Weldalio.DataVisualization.Interface
{
    public enum CourierEventType
    {
        /// <summary>
        /// Events raised by the courier window.
        /// </summary>
        HideCourierWindow,
        CourierClosedForFirstTime,
        // The chart group's Esc closes the courier window (wave 15): next free.
        CloseCourierWindow,
    }
}
