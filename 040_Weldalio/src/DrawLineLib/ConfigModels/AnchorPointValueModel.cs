/*
 * Holds a name and value pair plus an orientation for data binding; setting Name or Value raises
 * PropertyChanged, while Orientation is a plain property that raises nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Weldalio.DrawLineLib.ConfigModels
{
    /// <summary>
    /// class AnchorPointValueModel
    /// </summary>
    public class AnchorPointValueModel : INotifyPropertyChanged
    {
        private string _name;
        private string _value;

        /// <summary>
        /// Event PropertyChanged
        /// </summary>PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Property Name
        /// </summary>Name
        public string Name
        {
            get { return _name; }
            // Raises PropertyChanged on every assignment, even when the new value equals the old
            // one; the event is skipped when no handler is attached.
            set { _name = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name))); }
        }
        /// <summary>
        /// Property Value
        /// </summary>Value
        public string Value
        {
            get { return _value; }
            // Same notify pattern as Name, reporting the Value property name so bound views
            // refresh.
            set { _value = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value))); }
        }
        /// <summary>
        /// Property Orientation
        /// </summary>Orientation
        public Orientation Orientation { get; set; }
    }
}
