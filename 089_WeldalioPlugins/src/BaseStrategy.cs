/*
 * Abstract base for strategies that decide which security a chart shows. Each subclass gets a
 * shared context when it is built and reacts to switch, load and security-change calls.
 */
using Weldalio.DataModel.Business.Foundation;
namespace Weldalio.Plugins
{
    /// <summary>
    /// 标的选择器抽象类
    /// </summary>
    public abstract class BaseStrategy
    {
        protected readonly IStrategyContext _strategyContext;
        /// <summary>
        /// Not set here. FixedStrategy sets it to Fixed in its constructor and passes it to
        /// CheckStrategy whenever the user picks a security.
        /// </summary>
        protected AnalysisChartType _analysisChartType;

        /// <summary>
        /// 标的变更处理
        /// </summary>
        public abstract void OnSwitchHandler();

        /// <summary>
        /// 策略函数句柄
        /// </summary>
        public abstract void OnLoadedHandler();

        /// <summary>
        /// 证券变化响应方法
        /// </summary>
        public abstract void OnSecurityChangeHandler();

        protected BaseStrategy(IStrategyContext strategyContext)
        {
            _strategyContext = strategyContext;
        }
    }
}
