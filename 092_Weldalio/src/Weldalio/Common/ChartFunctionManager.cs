using Weldalio.Sdk;
using Jalsavan.Sdk;

namespace Weldalio.Common
{
    /// <summary>
    /// Singleton tracking which chart tool (line drawing, measurement, etc.) is active, so only one
    /// is active at a time.
    /// </summary>
    public class ChartFunctionManager
    {
        #region 变量
        private static ChartFunctionManager _mouseState;
        private ChartFunctionName _currentChartFunction;
        #endregion

        #region 属性
        /// <summary>
        /// 获取或设置当前K线周期绘图工具的状态
        /// </summary>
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
                    // Switching to a real tool notifies the host to cancel other states first.
                    // Switching back to None sends no notification.
                    if (value != ChartFunctionName.None)
                    {
                        ConsoleEvents.InvokeCancelStateNotifyHost(value.ToString());
                    }

                    // Assigned after the notification, so handlers still see the previous tool
                    // through this property.
                    _currentChartFunction = value;
                }
            }
        }
        #endregion

        #region 方法
        private ChartFunctionManager()
        {
            // 构造方法
        }

        public static ChartFunctionManager GetInstance()
        {
            //防止实例化上万次，线程安全，延迟到真正实例化时候才执行锁，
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
        #endregion

        #region 枚举
        public enum ChartFunctionName
        {
            None = 0,
            BussinessLine,
            Drawline,
            IntervalStatistics,
            Measurement
        }

        #endregion
        /// <summary>
        /// Static field initializers run before the first static method call, so this lock exists
        /// before GetInstance uses it despite being declared last.
        /// </summary>
        private static object _objLock = new object();
    }
}
