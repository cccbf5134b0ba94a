/*
 * Extensions that point a shape's Stroke or Fill at a resource key; each is a dynamic reference,
 * so the brush updates when the keyed resource is replaced.
 */
using System.Windows;
using System.Windows.Shapes;

namespace Weldalio.UI.Controls
{
    public static class ShapeExtension
    {
        public static void SetStrokeKey(this Shape shape, string key)
        {
            shape.SetResourceReference(Shape.StrokeProperty, key);
        }
        public static void SetFillKey(this Shape shape, string key)
        {
            shape.SetResourceReference(Shape.FillProperty, key);
        }
    }
}
