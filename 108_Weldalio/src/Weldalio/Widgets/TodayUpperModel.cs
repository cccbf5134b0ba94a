/*
 * Two bindable row types, each a set of properties whose setters store the value and raise
 * PropertyChanged with the property's own name. Every property carries a DataAnnotations Display
 * attribute whose Name gives its label. TodayUpperSecurityData has eleven properties.
 * LimitUpperSecurityData has the same set minus scztTime and lxztDays, and gives ztTime, ztReason,
 * fcb and flb different display names.
 */
using Weldalio.Core;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;

namespace Weldalio.Widgets
{
   /// <summary>
   /// Row for one security. name, rise_percentage and last_price are held as preformatted strings,
   /// lxztDays and kbcs as ints, and fcb and flb as doubles, so whoever fills a row does the text
   /// formatting.
   /// </summary>
   public class TodayUpperSecurityData: INotifyPropertyChanged

    {
        [Display( Name = "名称")]
        public string name
        {
            get
            {
                return _name;
            }
            // Setters raise the event even when the new value equals the old one, so every
            // assignment refreshes whatever is bound to the property.
            set
            {
                _name = value;
                // The property name is passed as a string literal, so renaming a property without
                // updating its string leaves bound views without notice of changes.
                NotifyPropertyChanged("name");
            }
        }
        [Display(Name = "涨幅%")]
        public string rise_percentage
        {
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
        /// <summary>
        /// Holds the Security value itself rather than a string, so a row can be traced back to its
        /// instrument.
        /// </summary>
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
        public string scztTime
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
        public int lxztDays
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
        [Display(Name = "最终涨停时间")]
        public string ztTime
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
        /// <summary>
        /// Rows start with Security.BadSecurity until a caller assigns a real one.
        /// </summary>
        private Security _security = Security.BadSecurity;

        private string _name;
        private string _rise_percentage;
        private string _last_price;

     

        private string _scztTime;
        private int _lxztDays;
        private string _ztTime;
        private string _ztReason;

        /// <summary>
        /// fcb and flb are doubles with no rounding here; any display precision has to come from
        /// the binding or the caller.
        /// </summary>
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
        public int kbcs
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
        private double _fcb;
        private double _flb;
        private int _kbcs;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public, so callers can also raise a change for any name themselves. With no handler
        /// attached, nothing is raised.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

   /// <summary>
   /// Same pattern as TodayUpperSecurityData, built from separate fields; an instance of one type
   /// shares nothing with the other.
   /// </summary>
   public class LimitUpperSecurityData: INotifyPropertyChanged

    {
        [Display( Name = "名称")]
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                NotifyPropertyChanged("name");
            }
        }
        [Display(Name = "涨幅%")]
        public string rise_percentage
        {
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
        public string ztTime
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
        /// <summary>
        /// Starts with Security.BadSecurity, as in TodayUpperSecurityData.
        /// </summary>
        private Security _security = Security.BadSecurity;

        private string _name;
        private string _rise_percentage;
        private string _last_price;
        private string _ztTime;
        private string _ztReason;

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
        [Display(Name = "开板次数")]
        public int kbcs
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
        private double _fcb;
        private double _flb;
        private int _kbcs;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises nothing while no handler is attached; otherwise it sends this row and the given
        /// name to every handler.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
