/*
 * Keeps a scroll position clamped between zero and a scroll range, and raises PropertyChanged so
 * bound WPF controls refresh. _maximum holds the total extent. The public maximum subtracts the
 * viewport, and visibility shows the bar only when the extent exceeds the viewport. Changing
 * either size assigns value to itself so it is clamped again. next and prior shift the position
 * and report how far it really moved.
 */
using System.ComponentModel;
using System.Windows;

namespace Module.TransactionDetails
{
	/// <summary>
	/// 滚动条管理
	/// </summary>
	public class ScrollBarManger : DependencyObject, INotifyPropertyChanged
	{
		private double _value            = 0;
        private double _maximum          = 0;
        private double _viewport_size    = 0;

        /// <summary>
		/// 获得滚动条是否可视
		/// </summary>
        public Visibility visibility { get { return _maximum > viewport_size ? Visibility.Visible : Visibility.Collapsed; } }
    

		/// <summary>
		/// 滚动条当前值
		/// </summary>
        public double value
		{
			get { return this._value; }
			set
			{
				this._value = System.Math.Max(0, System.Math.Min(value, maximum));
				OnPropertyChanged("value");
			}
		}
        /// <summary>
        /// 滚动条视窗高度 
        /// </summary>
        public double viewport_size
        {
            get { return _viewport_size; }
            set
            {
                this._viewport_size = value;
                this.value = this.value;
				
				OnPropertyChanged("viewport_size");
				OnPropertyChanged("maximum");
				OnPropertyChanged("visibility");
				OnPropertyChanged("value");                
            }
        }

		/// <summary>
		/// 滚动条的最大值
		/// </summary>
        public double maximum
        {
            // Range left after the viewport: with _maximum 100 and viewport_size 30 this is 70, so
            // a value of 80 is clamped to 70.
            get { return System.Math.Max(_maximum - viewport_size, 0); }
            set
            {
                _maximum = value;
                this.value = this.value;
				
				OnPropertyChanged("maximum");
				OnPropertyChanged("visibility");
				OnPropertyChanged("value");
                
            }
        }

		/// <summary>
		/// 滚动条实际最大值
		/// </summary>
		public int actual_maximum { get { return (int)_maximum; } }

		/// <summary>
		/// 将索引往后移动一项,返回移动后的索引变化量
		/// </summary>
		public int next(int v)
		{
			double old = this.value;
			this.value += v;
			// Returns the clamped change, truncated: with value 68 and maximum 70, next(5) moves 2
			// and returns 2.
			return (int)(this.value - old);
		}

		/// <summary>
		/// 将索引往前移动一项,返回移动后的索引变化量
		/// </summary>
		public int prior(int v)
		{
			double old = this.value;
			this.value -= v;
			return (int)(this.value - old);
		}
       
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
		{
			// The local copy keeps the null check and the call on the same delegate.
			var handler = PropertyChanged;
			if (null != handler)
			{
				handler(this,new PropertyChangedEventArgs(propertyName));
			}
		}
    }
}
