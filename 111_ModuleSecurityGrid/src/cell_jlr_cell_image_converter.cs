/*
 * Turns a CellData whose value has the form "left|code" into a cell image: the code after the bar
 * picks one of six theme DrawingGroup resources, which is wrapped in a new DrawingImage.
 */
using Weldalio.Sdk;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Theme = Weldalio.UI.Theme;

namespace Module.SecurityGrid
{
    public class cell_jlr_cell_image_converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is CellData))
            {
                return null;
            }
            var vl = (value as CellData).value.Split('|');
            // A value with no bar, or with more than one bar, gives no image.
            if (vl.Length != 2)
            {
                return null;
            }
            var key = string.Empty;
            // Only the codes "1" to "6" set a key; any other code leaves the key unset, and the
            // method returns null.
            switch (vl[1])
            {
                case "1": key = "DrawingGroup.JLR1"; break;
                case "2": key = "DrawingGroup.JLR2"; break;
                case "3": key = "DrawingGroup.JLR3"; break;
                case "4": key = "DrawingGroup.JLR4"; break;
                case "5": key = "DrawingGroup.JLRYu"; break;
                case "6": key = "DrawingGroup.JLRKuai"; break;
            }
            if (key.Length == 0)
            {
                return null;
            }

            var dg = Theme.ResourceAs<DrawingGroup>(key);
            return new DrawingImage { Drawing = dg };
        }

        /// <summary>
        /// The converter works one way; ConvertBack returns the value unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
