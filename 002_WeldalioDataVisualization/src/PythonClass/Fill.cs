/*
 * Exposes a fill command for scripts: a named series becomes a polygon with a custom colour
 * through the parent IPythonFunction.
 */
namespace Weldalio.DataVisualization.PythonClass
{
    public class Fill
    {
        private IPythonFunction parent_function;

        public Fill(IPythonFunction parent)
        {
            parent_function = parent;
        }

        /// <summary>
        /// Sets the colour first, then the Polygon line type.
        /// </summary>
        public void polygon(string name, string color)
        {
            parent_function.SetColor(name, "Custom", color, 1);
            parent_function.SetLineType(name, "Polygon");
        }

        public void 四边形(string name, string color)
        {
            polygon(name, color);
        }
    }
}
