/*
 * Models the scroll bar of a transaction detail view: a position kept between zero and the
 * scrollable range, which is the total extent minus the viewport size. Changing the extent or the
 * viewport clamps the stored position again and raises notifications for every dependent property,
 * so a bound view updates range, visibility and position together. next and prior move the
 * position by a step and return how far it really moved after clamping.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Weldalio.Plugins;

namespace Weldalio.Plugins
{
    public class TransactionDetailScrollBarManger : DependencyObject, INotifyPropertyChanged
    {
        double _value = 0;

        /// <summary>
        /// Shown only while the content extent is larger than the viewport.
        /// </summary>
        public Visibility visibility => _maximum > viewport_size ? Visibility.Visible : Visibility.Collapsed;

        public double value
        {
            get { return _value; }
            set
            {
                if (_value == value)
                    return;

                // With extent 100 and viewport 40 the range is 60, so setting 75 stores 60 and
                // setting -5 stores 0.
                _value = ClampToRange(value);

                OnPropertyChanged("value");
            }
        }

        double ClampToRange(double v) => Math.Max(0, Math.Min(v, maximum));

        double _viewport_size = 0;
        double _maximum = 0;

        public double viewport_size
        {
            get { return _viewport_size; }
            set
            {
                if (_viewport_size == value)
                    return;

                _viewport_size = value;
                // The field is written directly, bypassing the setter, so "value" is raised
                // explicitly below.
                _value = ClampToRange(_value);

                OnPropertyChanged("actual_maximum");
                OnPropertyChanged("viewport_size");

                OnPropertyChanged("maximum");
                OnPropertyChanged("visibility");
                OnPropertyChanged("value");
            }
        }

        public double maximum
        {
            // The range never goes below zero, even when the viewport is larger than the extent.
            get { return Math.Max(_maximum - viewport_size, 0); }
            set
            {
                if (_maximum == value)
                    return;

                _maximum = value;
                _value = ClampToRange(_value);

                OnPropertyChanged("actual_maximum");
                OnPropertyChanged("maximum");
                OnPropertyChanged("visibility");
                OnPropertyChanged("value");
            }
        }

        public int actual_maximum => (int)_maximum;

        public int next(int v)
        {
            var o = value;
            value += v;
            // With range 60 and value 55, next(10) leaves value at 60 and returns 5.
            return (int)(value - o);
        }
        public int prior(int v)
        {
            var o = value;
            value -= v;
            return (int)(value - o);
        }

        #region Notify Property Change
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
