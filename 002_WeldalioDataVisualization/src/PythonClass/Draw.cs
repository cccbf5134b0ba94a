/*
 * Exposes chart drawing commands, under English names and Chinese aliases, that only forward to
 * the parent IPythonFunction. Each series call sets a line type and a colour scheme for a named
 * series, while line, text, dot_stick and stickline draw single items. String colours go out under
 * the Custom scheme and integer colours under Palette. curve and curve_right share one rotating
 * palette position when no colour is given.
 */
namespace Weldalio.DataVisualization.PythonClass
{
    public class Draw
    {
        /// <summary>
        /// Position in color_array for the next automatic colour; shared by curve(name) and
        /// curve_right(name).
        /// </summary>
        private int color_index;
        private IPythonFunction parent_function;
        /// <summary>
        /// Eight palette indices used in turn; after the eighth automatic colour the ninth call
        /// starts again at 7.
        /// </summary>
        private int[] color_array = new int[] { 7, 15, 13, 3, 6, 12, 1, 0 };

        public Draw(IPythonFunction parent)
        {
            parent_function = parent;
        }

        /// <summary>
        /// Takes the next palette colour, then advances and wraps the index. Example: with
        /// color_index at 7 it uses 0 and resets the index to 0.
        /// </summary>
        public void curve(string name)
        {
            // Read before incrementing, so the first call uses 7.
            int nextColor = color_array[color_index];
            color_index++;
            // Wraps when the index reaches the array length, so it never goes out of range.
            if (color_index >= color_array.Length)
            {
                color_index = 0;
            }
            curve(name, nextColor, 1);
        }

        /// <summary>
        /// A custom string colour always gets width 1 here.
        /// </summary>
        public void curve(string name, string color)
        {
            parent_function.SetColor(name, "Custom", color, 1);
            parent_function.SetLineType(name, "CURVE");
        }

        /// <summary>
        /// The color_index parameter hides the field, so explicit-index overloads leave the
        /// automatic rotation untouched.
        /// </summary>
        public void curve(string name, int color_index)
        {
            curve(name, color_index, 1);
        }

        /// <summary>
        /// The palette index is sent as text, for example 3 as "3".
        /// </summary>
        public void curve(string name, int color_index, int width)
        {
            parent_function.SetColor(name, "Palette", color_index.ToString(), width);
            parent_function.SetLineType(name, "CURVE");
        }

        public void curve(string name, string color, int width)
        {
            parent_function.SetColor(name, "Custom", color, width);
            parent_function.SetLineType(name, "CURVE");
        }

        /// <summary>
        /// Chinese aliases below only forward to the matching English overloads.
        /// </summary>
        public void 曲线(string name)
        {
            curve(name);
        }

        public void 曲线(string name, string color)
        {
            curve(name, color);
        }

        public void 曲线(string name, int color_index)
        {
            curve(name, color_index);
        }

        public void 曲线(string name, int color_index, int width)
        {
            curve(name, color_index, width);
        }

        public void 曲线(string name, string color, int width)
        {
            curve(name, color, width);
        }

        /// <summary>
        /// A second Chinese alias set that also draws a plain curve.
        /// </summary>
        public void 画折线(string name)
        {
            curve(name);
        }

        public void 画折线(string name, string color)
        {
            curve(name, color);
        }

        public void 画折线(string name, int color_index)
        {
            curve(name, color_index);
        }

        public void 画折线(string name, int color_index, int width)
        {
            curve(name, color_index, width);
        }

        public void 画折线(string name, string color, int width)
        {
            curve(name, color, width);
        }

        /// <summary>
        /// K-line style with a palette colour at width 1; the line type is set before the colour
        /// here.
        /// </summary>
        public void kline(string name, int color_index)
        {
            parent_function.SetLineType(name, "KLINE");
            parent_function.SetColor(name, "Palette", color_index.ToString(), 1);
        }

        public void K线(string name, int color_index)
        {
            parent_function.SetLineType(name, "KLINE");
            parent_function.SetColor(name, "Palette", color_index.ToString(), 1);
        }

        public void kline(string name)
        {
            parent_function.SetLineType(name, "KLINE");
        }

        public void K线(string name)
        {
            parent_function.SetLineType(name, "KLINE");
        }

        /// <summary>
        /// Selects the AmericanKLine line type and sets no colour.
        /// </summary>
        public void american_kline(string name)
        {
            parent_function.SetLineType(name, "AmericanKLine");
        }

        public void 美国K线(string name)
        {
            american_kline(name);
        }

        /// <summary>
        /// Column series whose colour scheme depends on param1: 3 selects VOLSTICK_WIDE, 2 selects
        /// Custom, and any other value, including the default 1, selects Custom_Without_Brush.
        /// </summary>
        public void volume_stick(string name, string color, int param1 = 1)
        {
            parent_function.SetLineType(name, "Column");
            // Checked before 2, so 3 returns early with the wide style.
            if (param1 == 3)
            {
                parent_function.SetColor(name, "VOLSTICK_WIDE", color, 1);
                return;
            }
            // Only 2 keeps the brush on a custom-coloured column.
            if (param1 == 2)
            {
                parent_function.SetColor(name, "Custom", color, 1);
                return;
            }
            // Reached for 1 and for any unlisted param1 value.
            parent_function.SetColor(name, "Custom_Without_Brush", color, 1);
        }

        /// <summary>
        /// Integer-colour columns have no wide style: 2 selects Palette and every other param1
        /// value selects Palette_Without_Brush.
        /// </summary>
        public void volume_stick(string name, int color, int param1 = 1)
        {
            parent_function.SetLineType(name, "Column");
            // Unlike the string overload, 3 falls through to the without-brush scheme.
            if (param1 == 2)
            {
                parent_function.SetColor(name, "Palette", color.ToString(), 1);
                return;
            }
            parent_function.SetColor(name, "Palette_Without_Brush", color.ToString(), 1);
        }

        public void 柱状图(string name, string color, int param1 = 1)
        {
            volume_stick(name, color, param1);
        }

        public void 柱状图(string name, int color, int param1 = 1)
        {
            volume_stick(name, color, param1);
        }

        public void stick(string name, string color, int param1 = 1)
        {
            volume_stick(name, color, param1);
        }

        public void stick(string name, int color, int param1 = 1)
        {
            volume_stick(name, color, param1);
        }

        /// <summary>
        /// Small columns under the COLORSTICK scheme with an empty colour string, so the colour
        /// comes from that scheme rather than the caller.
        /// </summary>
        public void color_stick(string name)
        {
            parent_function.SetLineType(name, "Little_Column");
            parent_function.SetColor(name, "COLORSTICK", "", 1);
        }

        public void 红涨绿跌柱状图(string name)
        {
            color_stick(name);
        }

        /// <summary>
        /// Draws one line between two points; i and j go to DrawLine unchanged.
        /// </summary>
        public void line(double value, int i, double value2, int j, string color)
        {
            parent_function.DrawLine(value, i, value2, j, color);
        }

        public void text(double value, int i, string text1, string color)
        {
            parent_function.DrawText(value, i, text1, color);
        }

        public void 直线(double value, int i, double value2, int j, string color)
        {
            line(value, i, value2, j, color);
        }

        public void 写文字(double value, int i, string text1, string color)
        {
            text(value, i, text1, color);
        }

        /// <summary>
        /// Draws a dotted rectangle between two values at index i.
        /// </summary>
        public void dot_stick(double value, double value2, int i, string color)
        {
            parent_function.DrawDotRectangle(value, value2, i, color);
        }

        /// <summary>
        /// Polygon series with a custom colour; matches Fill.polygon.
        /// </summary>
        public void polygon(string name, string color)
        {
            parent_function.SetColor(name, "Custom", color, 1);
            parent_function.SetLineType(name, "Polygon");
        }

        public void polygon(string name, int color)
        {
            parent_function.SetColor(name, "Palette", color.ToString(), 1);
            parent_function.SetLineType(name, "Polygon");
        }

        public void 四边形(string name, string color)
        {
            polygon(name, color);
        }

        public void 四边形(string name, int color)
        {
            polygon(name, color);
        }

        /// <summary>
        /// The palette index is folded into the colour string, for example 5 becomes "Palette5",
        /// because DrawStickLine takes only a string colour.
        /// </summary>
        public void stickline(double value, double value2, double width, int color, int param, int i)
        {
            // The string overload below passes its colour through without a prefix.
            parent_function.DrawStickLine(value, value2, width, "Palette" + color.ToString(), param, i);
        }

        public void stickline(double value, double value2, double width, string color, int param, int i)
        {
            parent_function.DrawStickLine(value, value2, width, color, param, i);
        }

        public void 柱状线(double value, double value2, double width, int color, int param, int i)
        {
            stickline(value, value2, width, color, param, i);
        }

        public void 柱状线(double value, double value2, double width, string color, int param, int i)
        {
            stickline(value, value2, width, color, param, i);
        }

        /// <summary>
        /// Same rotation as curve(name) through the shared index, but for a series on the
        /// right-hand axis.
        /// </summary>
        public void curve_right(string name)
        {
            int nextColor = color_array[color_index];
            color_index++;
            if (color_index >= color_array.Length)
            {
                color_index = 0;
            }
            curve_right(name, nextColor, 1);
        }

        /// <summary>
        /// Custom string colour at width 1 through the width overload.
        /// </summary>
        public void curve_right(string name, string color)
        {
            curve_right(name, color, 1);
        }

        public void curve_right(string name, int color_index)
        {
            curve_right(name, color_index, 1);
        }

        /// <summary>
        /// Selects the Curve_Right line type instead of CURVE; otherwise it matches curve.
        /// </summary>
        public void curve_right(string name, int color_index, int width)
        {
            parent_function.SetColor(name, "Palette", color_index.ToString(), width);
            parent_function.SetLineType(name, "Curve_Right");
        }

        public void curve_right(string name, string color, int width)
        {
            parent_function.SetColor(name, "Custom", color, width);
            parent_function.SetLineType(name, "Curve_Right");
        }

        /// <summary>
        /// Chinese aliases forwarding to curve_right.
        /// </summary>
        public void 右坐标轴曲线(string name)
        {
            curve_right(name);
        }

        public void 右坐标轴曲线(string name, string color)
        {
            curve_right(name, color);
        }

        public void 右坐标轴曲线(string name, int color_index)
        {
            curve_right(name, color_index);
        }

        public void 右坐标轴曲线(string name, int color_index, int width)
        {
            curve_right(name, color_index, width);
        }

        public void 右坐标轴曲线(string name, string color, int width)
        {
            curve_right(name, color, width);
        }
    }
}
