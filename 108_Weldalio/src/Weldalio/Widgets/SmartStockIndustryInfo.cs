/*
 * View model for one industry row: setting RiseValue also fills the display string
 * RisePercentValue, and both, like Name and IsChecked, raise PropertyChanged.
 */
using Weldalio.Core;
using System;
using System.Collections.Concurrent;
using System.Windows;


namespace Weldalio.Widgets
{
    public class SmartStockIndustryInfo : BaseNotifyPropertyChanged
    {
        public Security security { get; set; }
        
        
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        private double _riseValue;
        public double RiseValue
        {
            get { return _riseValue; }
            // Formats to two decimals with a percent sign: positive values get a leading plus, NaN
            // shows "--", everything else (zero, negatives) prints as is. For example 1.234 gives
            // "+1.23%", -0.5 gives "-0.50%" and 0 gives "0.00%". RisePercentValue's notification
            // fires before RiseValue's.
            set
            {
                _riseValue = value;

                // NaN compares false with 0, so NaN falls through to its own branch instead of
                // getting a plus sign.
                if (RiseValue > 0)
                {
                    RisePercentValue = "+" + Math.Round(RiseValue, 2).ToString("0.00") + "%";
                }
                else if (double.IsNaN(RiseValue))
                {
                    RisePercentValue = "--";
                }
                else
                {
                    RisePercentValue = Math.Round(RiseValue, 2).ToString("0.00") + "%";                    
                }
                
                RaisePropertyChanged(nameof(RiseValue));
            }
        }

        private string _risePercentValue;
        public string RisePercentValue
        {
            get { return _risePercentValue; }
            set
            {
                _risePercentValue = value;

                RaisePropertyChanged(nameof(RisePercentValue));
            }
        }

        private bool _IsChecked;
        public bool IsChecked
        {
            get { return _IsChecked; }
            set
            {
                _IsChecked = value;
                RaisePropertyChanged(nameof(IsChecked));
            }
        }
    }

}
