/*
 * Models a scroll bar's position for bindings from a stored extent, a viewport size and a
 * position. The public maximum is the extent minus the viewport, never below zero, and value is
 * clamped to [0, maximum]. When the extent or the viewport changes, the setter reassigns value to
 * itself to re-clamp it, then raises change events for each property derived from them. next and
 * prior shift the position and report how far it actually moved.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows;


namespace WelmeVan
{
    class MonitorScrollBarManger : DependencyObject, INotifyPropertyChanged
    {
        double _value = 0, _maximum = 0, _viewport_size = 0;

        /// <summary>
        /// Visible only when the raw extent exceeds the viewport, which is exactly when the public
        /// maximum is above zero.
        /// </summary>
        public Visibility visibility => _maximum > viewport_size ? Visibility.Visible : Visibility.Hidden;

        public double value
        {
            get =>_value;
            set 
            { 
                _value = Math.Max(0, Math.Min(value, maximum));
                on_property_changed("value");
            }
        }

        public double viewport_size
        {
            get=> _viewport_size;
            set 
            { 
                _viewport_size = value;
                // Self-assignment re-clamps value. For example, with extent 100 and value 70,
                // growing the viewport from 30 to 50 lowers maximum to 50 and value to 50.
                this.value = this.value;

                on_property_changed("viewport_size");
                on_property_changed("maximum");
                on_property_changed("visibility");
                on_property_changed("value");
            }
        }

        public double maximum
        {
            get { return Math.Max(this._maximum - this.viewport_size, 0); }
            set 
            { 
                _maximum = value;
                this.value = this.value;

                on_property_changed("maximum");
                on_property_changed("visibility");
                on_property_changed("value");
            }
        }

        /// <summary>
        /// Raw extent, truncated to int, without the viewport subtraction that maximum applies.
        /// </summary>
        public int actual_maximum => (int)_maximum; //实际最大值 （只读属性）

        /// <summary>将滚动条递增v格</summary>
        /// <param name="v">格数</param>
        /// <returns>实际递增的距离</returns>
        public int next(int v)
        {
            // Example: extent 100 and viewport 30 give maximum 70; from value 65, next(10) clamps
            // to 70 and returns 5.
            double old_value = this.value;

            this.value += v;

            return (int)(this.value - old_value);
        }

        /// <summary>将滚动条递减v格</summary>
        /// <param name="v">格数</param>
        /// <returns>实际递减的距离</returns>
        public int prior(int v)
        {
            // The result is zero or negative: from value 3, prior(10) stops at 0 and returns -3.
            double old_value = this.value;

            this.value -= v;

            return (int)(this.value - old_value);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void on_property_changed(string propertyName)
        {
            if (!(PropertyChanged is null)) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
