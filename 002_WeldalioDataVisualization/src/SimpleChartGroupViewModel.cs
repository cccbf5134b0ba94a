/*
 * Holds the display state of the mini chart group for binding: the security, the period and two
 * flags that choose trend or candle display, each raising PropertyChanged when set. Setting the
 * period is what flips the flags: trend shows the trend view and any other period shows the candle
 * view. The class also lists the indicator keys grouped per view and builds the period list
 * offered to the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Weldalio.Core;
using Security = Weldalio.Core.Security;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Period = Weldalio.Core.Period;

namespace Weldalio.DataVisualization
{
    public class SimpleChartGroupViewModel : INotifyPropertyChanged, IPeriodSettable,ISecuritySettable
    {
        private bool _IsShowCandle;

        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Raises the change on every set, even when the value is unchanged.
        /// </summary>
        public bool IsShowCandle
        {
            get
            {
                return _IsShowCandle;
            }
            set
            {
                _IsShowCandle = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsShowCandle"));
            }
        }
        private bool _IsShowTrend = true;

        public bool IsShowTrend
        {
            get
            {
                return _IsShowTrend;
            }
            set
            {
                _IsShowTrend = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsShowTrend"));
            }
        }


        /// <summary>
        /// The key sets are filled at construction. The properties are get-only, but the sets
        /// themselves can still be changed, and repeated keys would collapse into one.
        /// </summary>
        public HashSet<string> TrendIndicators { get; } = new HashSet<string>()
        {
            IndicatorKeys.VolumePack, IndicatorKeys.YestodayVolumePack, IndicatorKeys.VolumeRatioPack, IndicatorKeys.MacdPack, IndicatorKeys.KdjPack, IndicatorKeys.RsiPack, IndicatorKeys.BollfsPack,
            IndicatorKeys.Trend9ZhuanPack,
        };
        public HashSet<string> CandleMainIndicators { get; } = new HashSet<string>()
        {
            IndicatorKeys.CandleMaPack, IndicatorKeys.CandleBollPack, IndicatorKeys.Candle9ZhuanPack,
            IndicatorKeys.CandleWuXianPuPack, IndicatorKeys.CandleBbiPack, IndicatorKeys.CandleDkxPack,
            IndicatorKeys.CandleExpmaPack,IndicatorKeys.CandleEnePack
        };

        public HashSet<string> CandleMelvinexIndicators { get; } = new HashSet<string>()
        {
            IndicatorKeys.candle_volume_pack, IndicatorKeys.candle_amount_pack,
            IndicatorKeys.CandleMacdPack,
            IndicatorKeys.CandleKdjPack,
            IndicatorKeys.CandleRsiPack,
            IndicatorKeys.CandleBollMelviNexPack,
            IndicatorKeys.CandleWrPack, IndicatorKeys.CandleCciPack
        };


        /// <summary>
        /// Starts as the bad period; until a period is set, IsShowCandle stays false and
        /// IsShowTrend stays true.
        /// </summary>
        private Period _period = Period._bad_value;

        /// <summary>
        /// Set while the owner restores a saved period; the mini chart group then does not save the period box's choice.
        /// </summary>
        public bool IsPeriodInit { get; set; }
        public Period module_period
        {
            get
            {
                return _period;
            }
            set
            {
                _period = value;
                {
                    // Any period other than trend, including the bad value, shows the candle view;
                    // the flag notifications go out before the period notification.
                    if (value.Equals(Periods.trend))
                    {
                        IsShowCandle = false;
                        IsShowTrend = true;
                    }
                    else
                    {
                        IsShowCandle = true;
                        IsShowTrend = false;
                    }
                }
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("module_period"));
            }
        }

        /// <summary>
        /// Builds a new list on each read: the shown periods, or day when there are none, sorted,
        /// with second periods removed and trend put first. An empty shown list gives trend, then
        /// day.
        /// </summary>
        public static List<Period> PeriodsCollection
        {
            get
            {
                //清除掉秒周期
                var list = Helpers.GetShowPeriods(true);
                if (list.Count <= 0)
                {
                    list.Add(Periods.day);
                }
                list = Helpers.sort_list_period(list).Where(period => !period.IsSecond).ToList();
                list.Insert(0, Periods.trend); //新增分时周期
                return list;
            }
        }

        private Security _security;
        public Security Security
        {
            get
            {
                return _security;
            }
            set
            {
                // Stores any value, null included, and always notifies.
                _security = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Security"));

            }
        }
    }
}
