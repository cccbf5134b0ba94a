/*
 * Exposes series setters for scripts that forward display name, maximum, number format, axis unit,
 * right-axis value, width and colour to the parent IPythonFunction.
 */
namespace Weldalio.DataVisualization.PythonClass
{
    public class Set
    {
        private IPythonFunction parent_function;

        public Set(IPythonFunction parent)
        {
            parent_function = parent;
        }

        public void name(string name, string show_name)
        {
            parent_function.SetName(name, show_name);
        }

        public void max(string name, double value)
        {
            parent_function.SetMax(name, value);
        }

        /// <summary>
        /// The format string is passed through unchanged.
        /// </summary>
        public void demical(string name, string dec)
        {
            parent_function.SetDemical(name, dec);
        }

        /// <summary>
        /// An integer becomes a fixed-point format string, for example 2 becomes "F2".
        /// </summary>
        public void demical(string name, int dec)
        {
            parent_function.SetDemical(name, "F" + dec.ToString());
        }

        /// <summary>
        /// The unit is always the text given in param1; when no unit is given, the default "none"
        /// is sent.
        /// </summary>
        public void coordinate_axis(string name, string param1 = "none")
        {
            string unit = "none";
            if (param1 != "none")
            {
                unit = param1;
            }
            parent_function.SetUnit(name, unit);
        }

        public void 坐标轴(string name, string param1 = "none")
        {
            coordinate_axis(name, param1);
        }

        /// <summary>
        /// Forwards the value and index i to SetYa.
        /// </summary>
        public void right_y(string name, double value, int i)
        {
            parent_function.SetYa(name, value, i);
        }

        public void width(string name, int width)
        {
            parent_function.SetWidth(name, width);
        }

        /// <summary>
        /// Lets a script choose the colour scheme name directly instead of Custom or Palette.
        /// </summary>
        public void Color(string name, string Schemes, string color, int wid)
        {
            parent_function.SetColor(name, Schemes, color, wid);
        }
    }
}
