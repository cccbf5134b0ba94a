/*
 * Keeps one process-wide selected strategy ID in static state and notifies StrategyIdChanged
 * subscribers when it changes. CloseStrategyEditorIfCurrent clears it only when it equals the
 * given ID.
 */
using System;

namespace Weldalio.Sdk
{
    public class CurrentStrategyContext
    {
        private static string _currentStrategyId = string.Empty;
        public static bool IsSetting = false;
        /// <summary>
        /// 策略ID变更事件
        /// </summary>
        public static event Action<string> StrategyIdChanged;
        /// <summary>
        /// 当前选中的策略ID
        /// </summary>
        public static string CurrentStrategyId
        {
            get => _currentStrategyId;
            set
            {
                // While IsSetting is true the assignment is dropped entirely, not only its event;
                // assigning the current value also does nothing.
                if (_currentStrategyId != value && !IsSetting)
                {
                    _currentStrategyId = value;
                    OnStrategyIdChanged(value);
                }
            }
        }

        /// <summary>
        /// 触发策略ID变更
        /// </summary>
        /// <param name="newStrategyId">新的策略ID</param>
        private static void OnStrategyIdChanged(string newStrategyId)
        {
            if (IsSetting) return;
            StrategyIdChanged?.Invoke(newStrategyId);
        }

        /// <summary>
        /// 如果指定的指标是当前选中的指标,则关闭策略编辑器
        /// </summary>
        /// <param name="indicatorId">指标ID</param>
        public static void CloseStrategyEditorIfCurrent(string indicatorId)
        {
            // 如果关闭的是正在编辑的指标,关闭策略编辑器
            if (CurrentStrategyId == indicatorId)
            {
                // Assigning through the setter raises StrategyIdChanged with an empty string,
                // unless IsSetting blocks it.
                CurrentStrategyId = "";
            }
        }
    }
}
