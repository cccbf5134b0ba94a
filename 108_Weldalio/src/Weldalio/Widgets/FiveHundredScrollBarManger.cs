/*
 * Holds the position and range of a scroll bar and raises PropertyChanged so bound views can
 * follow. The usable range runs from 0 to the total length minus the visible part. Every write to
 * the position clamps it into that range. Changing the length or the visible part re-assigns the
 * position to itself, so it is clamped again and listeners hear of the new range and position.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 滚动条动态管理类
    /// </summary>
    public class FiveHundredScrollBarManger : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// 滚动条的值
        /// </summary>
        public double value
        {
            get { return _value; }
            // Clamps the value to the range 0 to maximum: with a maximum of 400, setting 450
            // stores 400 and setting -5 stores 0.
            set { _value = Math.Max(0, Math.Min(value, maximum)); OnPropertyChanged("value"); }
        }

        /// <summary>
        /// 滚动条可见部分
        /// </summary>
        public double viewport_size
        {
            get { return _viewport_size; }
            set { _viewport_size = value; this.value = this.value; OnPropertyChanged("viewport_size"); OnPropertyChanged("maximum"); OnPropertyChanged("visibility"); OnPropertyChanged("value"); }
        }

        /// <summary>
        /// 滚动条的长度
        /// </summary>
        public double maximum
        {
            // With a length of 500 and a visible part of 100 this gives 400; a visible part larger
            // than the length gives 0, which also forces value to 0.
            get { return Math.Max(_maximum - viewport_size, 0); }
            set { _maximum = value; this.value = this.value; OnPropertyChanged("maximum"); OnPropertyChanged("visibility"); OnPropertyChanged("value"); }
        }

        /// <summary>
        /// 滚动条真实的长度
        /// </summary>
        public int actual_maximum
        {
            get { return (int)_maximum; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private double _value;
        private double _maximum;
        private double _viewport_size;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public FiveHundredScrollBarManger()
        {
           
        }
    }
}
