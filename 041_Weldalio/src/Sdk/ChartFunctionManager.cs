/*
 * Tracks which one chart function is active through a single shared instance that is created on
 * first use. Setting CurrentChartFuntion to a different value other than None first raises the
 * static InvokeCancelStateNotifyHost event with the new value, so subscribers can stop whatever
 * was running, and only then stores it. Switching back to None is stored without raising the
 * event, and assigning the current value again does nothing.
 */
using System;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 图表功能管理器
    /// 用于跟踪当前激活的图表功能，确保同一时间只有一个功能处于激活状态
    /// 根据当前的功能选择调用相对应的中止函数
    /// </summary>
    public class ChartFunctionManager
    {
        //功能枚举
        public enum ChartFunctionName
        {
            None,               // 无功能
            BussinessLine,      // 业务线
            Drawline,           // 绘图线
            IntervalStatistics, // 区间统计 (mini区 + 区间统计)
            Measurement,        // 量测
            DragYAxis           // 拖拽Y轴
        }

        //通知HostChart 停止上一功能
        public static event System.Action<ChartFunctionName> InvokeCancelStateNotifyHost;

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
                    if (value != ChartFunctionName.None)
                    {
                        // Handlers run before the field is updated, so reading CurrentChartFuntion
                        // inside a handler still returns the previous function.
                        InvokeCancelStateNotifyHost?.Invoke(value);
                    }
                   _currentChartFunction = value;
                }

            }
        }

        private ChartFunctionName _currentChartFunction = ChartFunctionName.None;


        //单例
        private static ChartFunctionManager _mouseState = null;
        private static object _objLock = new object();

        private ChartFunctionManager() { }

        public static ChartFunctionManager GetInstance()
        {
            if (_mouseState == null)
            {
                // The second null check inside the lock stops two threads that both saw null from
                // each creating an instance.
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
