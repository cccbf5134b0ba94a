/*
 * Bundles the data collections a chart may draw from, one per chart kind, and reports which kind
 * is active from which collection is set. CurDataCollection picks trend first, then candle, then
 * tick. When several are set the trend collection wins, while IsCandle and IsTick can still report
 * true. The indicator collection takes no part in that choice. The capitalised read-only
 * properties expose the same values as the settable lowercase ones.
 */
namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// 构造外部数据的实现类
    /// </summary>
    public class OuterDataProvider : IOuterDataProvider
    {
        /// <summary>
        /// 走势图时的数据集合
        /// </summary>
        public ITrendOuterDataProvider trendDataCollection { get; set; }

        /// <summary>
        /// 蜡烛图时的数据集合
        /// </summary>
        public ICandleOuterDataProvider candleDataCollection { get; set; }

        /// <summary>
        /// Tick图时的数据集合
        /// </summary>
        public ITickOuterDataProvider tickDataCollection { get; set; }

        /// <summary>
        /// 指标相关图时的数据集合
        /// </summary>
        public IIndicatorOuterDataProvider indicatorCollection { get; set; }

        /// <summary>
        /// 这个属性可简化OnPrepareData里的判断
        /// 当前K线类型下的数据集对象
        /// </summary>
        public IBaseOuterDataProvider CurDataCollection
        {
            get
            {
                // With both trend and candle assigned, trend is returned. With none of the three
                // assigned the result is null, which callers must handle.
                if (trendDataCollection != null)
                    return trendDataCollection;
                else if (candleDataCollection != null)
                    return candleDataCollection;
                else if (tickDataCollection != null)
                    return tickDataCollection;
                else
                    return null;
            }
        }

        /// <summary>
        /// 当前周期是否为走势图
        /// </summary>
        public bool IsTrend
        {
            get
            {
                return this.trendDataCollection != null;
            }
        }

        /// <summary>
        /// 当前周期是否为K线图
        /// </summary>
        public bool IsCandle
        {
            get
            {
                return candleDataCollection != null;
            }
        }

        /// <summary>
        /// 当前周期是否为Tick图
        /// </summary>
        public bool IsTick
        {
            get
            {
                return this.tickDataCollection != null;
            }
        }

        public ICandleOuterDataProvider CandleDataCollection => candleDataCollection;

        public ITrendOuterDataProvider TrendDataCollection => trendDataCollection;

        public IIndicatorOuterDataProvider IndicatorCollection => indicatorCollection;

        public OuterDataProvider()
        { }
    }
}
