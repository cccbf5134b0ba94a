/*
 * One cell of a display row: the shown value, the property it came from, its grid position,
 * alignment and text brush; BTSCard fills these and ConvertToTitleRow copies them.
 */
using System.Windows;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    public class BindingDataUnit
    {
        public object Value { get; set; }
        public string PropertyName { get; set; }
        public int Row { get; set; }
        public int Column { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public SolidColorBrush Foreground { get; set; }
    }
}
