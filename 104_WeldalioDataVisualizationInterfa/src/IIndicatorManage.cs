namespace Weldalio.DataVisualization.Interface
{
    public interface IIndicatorManage
    {
    }
}
