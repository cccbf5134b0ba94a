/*
 * Keeps one shared record of which chart interaction mode is active. Callers get the single lazily
 * created instance through GetInstance and then read or set CurrentChartFuntion. The mode starts
 * as None, the enum's first member, until a caller sets it.
 */
namespace Weldalio.DrawLineLib
{
    public class ChartFunctionManager
    {
        private static object _objLock = new object();
        private static ChartFunctionManager _mouseState = null;
        public enum ChartFunctionName
        {
            None,           
            BussinessLine,
            Drawline,
            IntervalStatistics,
            Measurement,
            DragYAxis,
            // 063's measuring tool names the idle state so (an alias).
            Null = None,
        }

        private ChartFunctionName _currentChartFunction;
        public ChartFunctionName CurrentChartFuntion
        {
            get
            {
                return _currentChartFunction;
            }
            set
            {
                if (_currentChartFunction != value)
                {
                    _currentChartFunction = value;
                }
            }
        }

        private ChartFunctionManager() { }

        public static ChartFunctionManager GetInstance()
        {
            // The first check skips the lock once the instance exists. The second check, inside
            // the lock, stops two threads that both passed the first check from each creating an
            // instance.
            if (_mouseState == null)
            {
                lock (_objLock)
                {
                    if (_mouseState == null)
                    {
                        _mouseState = new ChartFunctionManager();
                    }
                }
            }
            return _mouseState;
        }
    }
}
