using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// The state of a list's own scroll bar, which the bar binds to by these names (its Maximum,
    /// Value two way, ViewportSize and Visibility): the list sets the range and page from its rows
    /// and reads back the first row to show.
    /// </summary>
    public class scroll_bar_manager : INotifyPropertyChanged
    {
        private double _max_value;
        private double _scroll_value;
        private double _portview_size;
        private Visibility _m_visible = Visibility.Visible;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The last first row: the rows beyond one page.</summary>
        public double max_value { get => _max_value; set => Set(ref _max_value, value); }

        /// <summary>The first row shown.</summary>
        public double scroll_value { get => _scroll_value; set => Set(ref _scroll_value, value); }

        /// <summary>The rows one page shows.</summary>
        public double portview_size { get => _portview_size; set => Set(ref _portview_size, value); }

        public Visibility m_visible { get => _m_visible; set => Set(ref _m_visible, value); }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
            {
                return;
            }
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
