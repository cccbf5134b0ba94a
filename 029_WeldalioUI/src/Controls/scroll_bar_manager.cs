using System.ComponentModel;
using System.Windows;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// The state of a grid's own scroll bar, set as a ScrollBar's DataContext: the bar binds
    /// m_visible, scroll_value (both ways), portview_size and max_value by these names. The grid
    /// sets the range and page from its rows and reads scroll_value back as its first row.
    /// </summary>
    public class scroll_bar_manager : INotifyPropertyChanged
    {
        double _max_value;
        double _portview_size;
        double _scroll_value;
        Visibility _m_visible = Visibility.Visible;

        public event PropertyChangedEventHandler PropertyChanged;

        public double max_value
        {
            get => _max_value;
            set { _max_value = value; OnPropertyChanged(nameof(max_value)); }
        }

        public double portview_size
        {
            get => _portview_size;
            set { _portview_size = value; OnPropertyChanged(nameof(portview_size)); }
        }

        public double scroll_value
        {
            get => _scroll_value;
            set { _scroll_value = value; OnPropertyChanged(nameof(scroll_value)); }
        }

        public Visibility m_visible
        {
            get => _m_visible;
            set { _m_visible = value; OnPropertyChanged(nameof(m_visible)); }
        }

        void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
