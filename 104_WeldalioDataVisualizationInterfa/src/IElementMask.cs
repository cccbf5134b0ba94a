namespace Weldalio.DataVisualization.Interface
{
    public interface IElementMask
    {
    }
}
