
namespace Weldalio.DataVisualization
{
    // 指标一个周期的数据：各条指标线在该时刻的值（最多五条线），处理器按时间存取
    public class index_item_data
    {
        public double value1;
        public double value2;
        public double value3;
        public double value4;
        public double value5;
    }
}
