/*
 * Lets a caller set which y-axis row a candle component uses.
 */
namespace Weldalio.DataVisualization.Interface
{
    public interface ICandleAxisSettable
    {
        int YAxisRow { get; set; }
    }
}
