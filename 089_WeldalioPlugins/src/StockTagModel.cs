/*
 * Describes one stock tag for display. The name, limit-up type and status texts, rise percentage
 * and linked Security raise PropertyChanged when they change. The price fields and StopBrand are
 * plain public fields that bindings are never told about. Every setter compares before assigning,
 * so repeating a value raises nothing.
 */
using System.Windows;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Weldalio.Core;

namespace Weldalio.Plugins
{
    public class StockTagModel : INotifyPropertyChanged
    {
        private string _stockName;
        private string _limitUpType;
        private string _limitUpStatus;
        private double _risePercentage;
        /// <summary>
        /// Writing these fields alone does not refresh bound views; a view only rereads them when
        /// it re-evaluates for another reason.
        /// </summary>
        public double LimitPrice;
        public double LastPrice;
        public double AskPrice1;
        public string StopBrand;
        //龙头股名字
        public string StockName
        {
            get => _stockName;
            set
            {
                if (_stockName != value)
                {
                    _stockName = value;
                    OnPropertyChanged();
                }
            }
        }
        //几板
        public string LimitUpType
        {
            get => _limitUpType;
            set
            {
                if (_limitUpType != value)
                {
                    _limitUpType = value;
                    OnPropertyChanged();
                }
            }
        }
        //状态
        public string LimitUpStatus
        {
            get => _limitUpStatus;
            set
            {
                if (_limitUpStatus != value)
                {
                    _limitUpStatus = value;
                    OnPropertyChanged();
                }
            }
        }
        //涨幅
        public double RisePercentage
        {
            get => _risePercentage;
            set
            {
                if (_risePercentage != value)
                {
                    _risePercentage = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The != here uses Security's equality operator if that type defines one, and reference
        /// identity otherwise.
        /// </summary>
        private Security _security;
        public Security Security
        {
            get => _security;
            set
            {
                if (_security != value)
                {
                    _security = value;
                    OnPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The property name comes from the calling setter through CallerMemberName.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
