namespace Weldalio.DataVisualization.Interface
{
    public interface IXAxisHandler
    {
    }
}
