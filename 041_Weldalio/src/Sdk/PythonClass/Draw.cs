using System;
using Microsoft.Scripting.Hosting;
using IronPython.Hosting;

using Weldalio.Sdk.Internals;

namespace Weldalio.Sdk.PythonClass
{
    public class Draw
    {
        /// <summary>
        /// Cycles through the palette in order and wraps back to the first entry after the eighth
        /// curve.
        /// </summary>
        private int color_index = 0;
        private string[] color_array = new string[] { "7", "15", "13", "3", "6", "12", "1", "0" };

        PythonFunction parent_function = null;

        public Draw(PythonFunction parent)
        {
            this.parent_function = parent;
        }

        public void CURVE(string name)
        {
            string color = color_array[color_index];
            color_index++;
            if (color_index >= color_array.Length)
            {
                color_index = 0;
            }
            this.CURVE(name, color, 1);
        }

        public void CURVE(string name, string color)
        {
            this.CURVE(name, color, 1);
        }

        public void CURVE(string name, int color_index)
        {
            this.CURVE(name, color_index.ToString(), 1);
        }

        /// <summary>
        /// width is accepted but not used.
        /// </summary>
        public void CURVE(string name, string color, int width)
        {
            this.parent_function.SetColor(name, "Palette", color);
        }

        public void KLINE(string name)
        {
            this.parent_function.SetLineType(name, "KLINE");
        }

        public void AmericanKLine(string name)
        {
            this.parent_function.SetLineType(name, "AmericanKLine");
        }

        /// <summary>
        /// Marks the series as a column chart with volume-stick colouring and no explicit colour.
        /// </summary>
        public void VOLSTICK(string name)
        {
            this.parent_function.SetLineType(name, "Column");
            this.parent_function.SetColor(name, "VOLSTICK", "");
        }

        public void COLORSTICK(string name)
        {
            this.parent_function.SetLineType(name, "Little_Column");
            this.parent_function.SetColor(name, "COLORSTICK", "");
        }

        /// <summary>
        /// LINE, Line and line share one implementation so scripts can use any of the three
        /// spellings.
        /// </summary>
        public void LINE(Double value, int i, Double value2, int j, string color)
        {
            this.line(value, i, value2, j, color);
        }


        public void Line(Double value, int i, Double value2, int j, string color)
        {
            this.line(value, i, value2, j, color);
        }

        public void line(Double value, int i, Double value2, int j, string color)
        {
            this.parent_function.DrawLine(value, i, value2, j, color);
        }

        public void TEXT(Double value, int i, string text, string color)
        {
            this.parent_function.DrawText(value, i, text, color);
        }

        public void STICKLINE(Double value, Double value2, int i, string color)
        {
            this.parent_function.DrawDotRectangle(value, value2, i, color);
        }
    }
}
