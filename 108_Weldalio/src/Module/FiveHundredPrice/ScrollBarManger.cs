/*
 * Holds a scroll position clamped between zero and the scrollable range, which is the total extent
 * minus the viewport size. Changing the extent or the viewport re-clamps the position and raises
 * change notifications, and the step methods report how far the position actually moved.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace Module.FiveHundredPrice
{
    public class ScrollBarManger
        : System.Windows.DependencyObject
        , INotifyPropertyChanged
    {
        private double _value;
        private double _maximum;
        private double _viewport_size;

        public double value
        {
            get { return _value; }
            set { 
                // With maximum 70, setting 90 stores 70 and setting -5 stores 0.
                _value = Math.Max(0,Math.Min(value, maximum));
                this.OnPropertyChanged("value");
            }
        }
        public double viewport_size
        {
            get { return _viewport_size; }
            set {
                _viewport_size = value;
                // Self-assignment re-clamps the position against the new maximum.
                this.value = this.value;
                this.OnPropertyChanged("viewport_size");
                this.OnPropertyChanged("maximum");
                this.OnPropertyChanged("visibility");
                this.OnPropertyChanged("value");
            }
        }
        public double maximum
        {
            // A total of 100 with a viewport of 30 gives 70, and a viewport larger than the total
            // gives 0.
            get { return Math.Max(_maximum - viewport_size, 0); }
            set {
                _maximum = value;
                this.value = this.value;
                this.OnPropertyChanged("maximum");
                this.OnPropertyChanged("visibility");
                this.OnPropertyChanged("value");
            }
        }

        public Int32 actual_maximum {
            get {
                // Raw extent, not reduced by the viewport.
                return (Int32)_maximum;
            }
        }


        public Int32 next(Int32 v)
        {
            var b = this.value;
            this.value += v;
            // At value 65 with maximum 70, next(10) returns 5.
            return (Int32)(this.value - b);
        }

        public Int32 prior(Int32 v)
        {
            var b = this.value;
            this.value -= v;
            // Zero or negative: at value 3, prior(10) returns -3.
            return (Int32)(this.value - b);
        }

        #region PropertyChanged


        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            
            var handler = PropertyChanged;
            if(handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
