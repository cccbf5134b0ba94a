/*
 * Holds scroll bar state (position, viewport size and content extent) and reports each change
 * through PropertyChanged so bound controls update. The position is held between 0 and the
 * scrollable maximum, which is the extent minus the viewport. Changing the extent or the viewport
 * re-clamps the position. next and prior move the position by a step and return how far it
 * actually moved.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Module.FiveHundredPrice
{
    public class ScrollBarManger : DependencyObject, INotifyPropertyChanged
    {
        public double value
        {
            get 
            { 
                return _value; 
            }
            set
            {
                // Clamped to the range 0 to maximum: with maximum 40, setting 55 stores 40 and
                // setting -3 stores 0.
                _value = Math.Max(0,Math.Min(value, maximum));
                OnPropertyChanged("value");
            }
        }

        public double viewport_size
        {
            get
            {
                return _viewport_size;
            }
            set 
            {
                _viewport_size = value;
                // Reassigning value to itself re-runs the clamp against the new maximum.
                this.value = this.value;
                OnPropertyChanged("viewport_size");
                OnPropertyChanged("maximum");
                OnPropertyChanged("visibility");
                OnPropertyChanged("value");
            }
        }

        public double maximum
        {
            get 
            {
                // Scrollable range: an extent of 100 with a viewport of 30 gives 70, and a
                // viewport larger than the extent gives 0.
                return Math.Max(_maximum - viewport_size,0);
            }
            set 
            {    
                _maximum = value;
                this.value = this.value;
                OnPropertyChanged("maximum");
                OnPropertyChanged("visibility");
                OnPropertyChanged("value");
            }
        }

        public int actual_maximum
        {
            get 
            { 
                // The raw extent before the viewport is subtracted, truncated to int.
                return (int)_maximum;
            }
        }

        /// <summary>
        /// Returns the step actually applied after clamping: at 65 with maximum 70, next(10) moves
        /// to 70 and returns 5.
        /// </summary>
        public int next(int v)
        {

            var old_value = value;
            value += v;

            var r = (int)(value - old_value); // 返回值
            return r;
        }

        /// <summary>
        /// Returns zero or a negative step: at 3, prior(10) stops at 0 and returns -3.
        /// </summary>
        public int prior(int v)
        {
            var old_value = value;
            value -= v;

            var r = (int)(value - old_value); // 返回值
            return r;
        }
        
        double _value;
        double _maximum;
        double _viewport_size;
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
