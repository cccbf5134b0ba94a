/*
 * Holds scroll state for a custom scroll bar and raises PropertyChanged so bound views refresh.
 * The stored maximum is the content extent. The exposed maximum is that extent minus the viewport,
 * never below 0, and value is kept between 0 and that limit. Changing the extent or the viewport
 * re-clamps value. Example: extent 100 and viewport 30 give maximum 70, so a value of 90 becomes
 * 70.
 */
using Weldalio.Sdk;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Weldalio.Widgets
{
    public class TransactionDetailScrollBarManger : DependencyObject, INotifyPropertyChanged
    {
        double _value;
        double _maximum;
        double _viewport_size;

        public Visibility visibility { get { return (_maximum > viewport_size) ? Visibility.Visible : Visibility.Collapsed; } }
        public double value
        {
            get { return _value; }
            set
            {
                _value = Math.Max(0, Math.Min(value, maximum));
                OnPropertyChanged("value");
            }
        }

        public double viewport_size
        {
            get { return _viewport_size; }
            set
            {
                _viewport_size = value;
                this.value = this.value;
                OnPropertyChanged("viewport_size");
                OnPropertyChanged("maximum");
                OnPropertyChanged("visibility");
                OnPropertyChanged("value");
            }
        }

        public double maximum
        {
            // Reading returns extent minus viewport, while writing sets the raw extent, so
            // assigning 100 and reading back can give less.
            get { return Math.Max(_maximum - viewport_size, 0); }
            set
            {
                _maximum = value;
                this.value = this.value;
                OnPropertyChanged("maximum");
                OnPropertyChanged("visibility");
                OnPropertyChanged("value");
            }
        }

        public int actual_maximum { get { return (int)_maximum; } }

        /// <summary>
        /// Returns the step actually taken after clamping, truncated to int: at value 65 with
        /// maximum 70, next(10) moves to 70 and returns 5.
        /// </summary>
        public int next(int v) { double cv = value; value += v; return (int)(value - cv); }
        public int prior(int v) { double cv = value; value -= v; return (int)(value - cv); }
        #region To Implement
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
