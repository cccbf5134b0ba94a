/*
 * Holds one row of data for a security: name, rise percentage and price as text, the Security
 * object itself, a long time value, a reason text, two double ratios and a count kept as text.
 * Every setter stores its value and then raises PropertyChanged with that property's name, so any
 * binding listening on the object sees the change. The Display attributes give each property its
 * caption, read through DataAnnotations.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Newtonsoft.Json;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Module.LimitUpperGrid
{
    /// <summary>
    /// Implements INotifyPropertyChanged by hand with no base class, so each property repeats the
    /// same store-then-notify pattern.
    /// </summary>
    public class LimitUpperSecurityData : INotifyPropertyChanged
    {
        private string _name;
        private string _rise_percentage;
        private string _last_price;
        private Security _security;
        /// <summary>
        /// Kept as a raw long with no conversion here, so its unit is whatever the caller assigns.
        /// </summary>
        private long _ztTime;
        [Display(Name = "名称")]
        public string name {
            get
            {
                return _name;
            }
            set {
                _name = value;
                // Nothing compares old and new values, so assigning an equal value still raises
                // the event. The literal must match the property name exactly, or listeners keyed
                // on the name miss the change.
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
        [Display(Name = "昨日涨停时间")]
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
        /// Unlike the same-named property in TodayUpperSecurityData, this caption marks the value
        /// as the previous day's. The storage and notification are identical.
        /// </summary>
        [Display(Name = "昨日涨停原因")]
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
        [Display(Name = "昨日封成比")]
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
        [Display(Name = "昨日封流比")]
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
        /// <summary>
        /// The count is held as text, so no numeric range is enforced on it.
        /// </summary>
        [Display(Name = "开板次数")]
        public string kbcs
        {
            get
            {
                return _kbcs;
            }
            set
            {
                _kbcs = value;
                NotifyPropertyChanged("kbcs");
            }
        }
        /// <summary>
        /// These are the backing fields for the properties above. Declaring them after the
        /// properties has no effect in C#.
        /// </summary>
        private string _ztReason;
        private double _fcb;
        private double _flb;
        private string _kbcs;

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            // The event is null until a handler subscribes. This check lets setters run, for
            // example while the object is filled before binding, without throwing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

}
