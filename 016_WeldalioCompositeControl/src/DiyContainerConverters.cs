using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// A DIY container's tab header from its widget's name: the names are "title_..._needSearch"
    /// (the container reads the fourth part as the search switch), so the header is the part before
    /// the first underscore.
    /// </summary>
    public class ContainerItemHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var name = value as string ?? string.Empty;
            int end = name.IndexOf('_');
            return end < 0 ? name : name.Substring(0, end);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    /// <summary>
    /// The DIY container's link-group square: filled in the group button's colour (C2) while the
    /// container is in a group, clear when it is in none.
    /// </summary>
    public class GroupToBackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value as string) ? Brushes.Transparent : Theme.Brushes[BrushKeys.C2];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
