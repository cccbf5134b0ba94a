using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The topmost canvas of a chart, holding floating elements grouped by the function that
    /// added them.
    /// </summary>
    public interface IFloatElementMask
    {
        Canvas AsCanvas();

        void AddElement(string funcType, UIElement element);

        void ClearElementByFunc(string funcType);

        void ClearAll();
    }
}
