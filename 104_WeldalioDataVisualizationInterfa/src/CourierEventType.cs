namespace Weldalio.DataVisualization.Interface
{
    public enum CourierEventType
    {
        /// <summary>
        /// Events raised by the courier window.
        /// </summary>
        HideCourierWindow,
        CourierClosedForFirstTime,
        // The chart group's Esc closes the courier window.
        CloseCourierWindow,
        // 063's CourierBox: the hint that the closed courier can be opened again, shown when it is first closed.
        CloseCourierWindowNotify = CourierClosedForFirstTime,
    }
}
