/*
 * Holds one row of data for a security with the same core fields as LimitUpperSecurityData. It
 * adds a first time value (scztTime), a day count kept as text, and a second time value (ztTime).
 * Its reason, ratio and count properties carry captions without the previous-day wording. Each
 * setter stores the value and raises PropertyChanged with the property name, so any listener bound
 * to the object updates per property. Display attributes supply the caption for each property
 * through DataAnnotations.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Newtonsoft.Json;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Module.LimitUpperGrid
{
    /// <summary>
    /// Kept as a separate class rather than deriving from LimitUpperSecurityData. A change to one
    /// class's shared property names therefore has to be made in both.
    /// </summary>
    public class TodayUpperSecurityData : INotifyPropertyChanged
    {

        private string _name;
        private string _rise_percentage;
        private string _last_price;
        private Security _security;
        /// <summary>
        /// Stored as a raw long with no conversion, so its unit is set by whoever assigns it.
        /// </summary>
        private long _scztTime;
        /// <summary>
        /// The day count is text, so values are neither parsed nor range-checked here.
        /// </summary>
        private string _lxztDays;
        [Display(Name = "名称")]
        public string name {
            get
            {
                return _name;
            }
            set {
                _name = value;
                // Setters notify even when the value is unchanged. The string literal must equal
                // the property name, or name-keyed listeners will not refresh.
                NotifyPropertyChanged("name");
            }
        }
        [Display(Name = "涨幅%")]
        public string rise_percentage {
            get
            {
                return _rise_percentage;
            }
            set
            {
                _rise_percentage = value;
                NotifyPropertyChanged("rise_percentage");
            }
        }
        [Display(Name = "现价")]
        public string last_price
        {
            get
            {
                return _last_price;
            }
            set
            {
                _last_price = value;
                NotifyPropertyChanged("last_price");
            }
        }
        [Display(Name = "股票")]
        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                _security = value;
                NotifyPropertyChanged("security");
            }
        }
        [Display(Name = "首次涨停时间")]
        public long scztTime
        {
            get
            {
                return _scztTime;
            }
            set
            {
                _scztTime = value;
                NotifyPropertyChanged("scztTime");
            }
        }
        [Display(Name = "连续涨停天数")]
        public string lxztDays
        {
            get
            {
                return _lxztDays;
            }
            set
            {
                _lxztDays = value;
                NotifyPropertyChanged("lxztDays");
            }
        }
        /// <summary>
        /// The captions call scztTime the first limit-up time and this the final one. The code
        /// stores both independently and never compares or orders them.
        /// </summary>
        [Display(Name = "最终涨停时间")]
        public long ztTime
        {
            get
            {
                return _ztTime;
            }
            set
            {
                _ztTime = value;
                NotifyPropertyChanged("ztTime");
            }
        }
        /// <summary>
        /// Same property name as in LimitUpperSecurityData but captioned without the previous-day
        /// prefix. Only the attribute differs.
        /// </summary>
        [Display(Name = "涨停原因")]
        public string ztReason
        {
            get
            {
                return _ztReason;
            }
            set
            {
                _ztReason = value;
                NotifyPropertyChanged("ztReason");
            }
        }
        [Display(Name = "封成比")]
        public double fcb
        {
            get
            {
                return _fcb;
            }
            set
            {
                _fcb = value;
                NotifyPropertyChanged("fcb");
            }
        }
        [Display(Name = "封流比")]
        public double flb
        {
            get
            {
                return _flb;
            }
            set
            {
                _flb = value;
                NotifyPropertyChanged("flb");
            }
        }
        [Display(Name = "开板次数")]
        public string kbcs
        {
            get
            {
                return _kbcs;
            }
            set
            {
                // The count is text, so any value, including an empty string, is accepted.
                _kbcs = value;
                NotifyPropertyChanged("kbcs");
            }
        }
        /// <summary>
        /// These are the backing fields for the later properties. Placing them after their
        /// properties is legal C#.
        /// </summary>
        private long _ztTime;
        private string _ztReason;
        private double _fcb;
        private double _flb;
        private string _kbcs;

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            // The event is null when nobody has subscribed, so this check keeps setters from
            // throwing before binding.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
