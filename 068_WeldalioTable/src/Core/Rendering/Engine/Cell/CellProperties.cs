/*
 * Defines string keys for text styling attributes such as brushes, font, underline, alignment and
 * margin. Each key's text equals its field name.
 */
using System.Windows;

namespace Weldalio.Table.Core.Rendering.Engine.Cell
{
    public class CellProperties
    {
        public static string ForegroundKey = "ForegroundKey";
        public static string BackgroundKey = "BackgroundKey";
        public static string FontSize = "FontSize";
        public static string FontWeight = "FontWeight";
        public static string UnderLine = "UnderLine";
        public static string TextAlignment = "TextAlignment";
        public static string Margin = "Margin";

    }
    

}
