/*
 * Holds bar data for one security keyed by time and turns it into parallel arrays for a chip
 * calculation. The calls must come in order: set _data_dictionary and dic_time_to_DQLTG, call
 * get_data_from_main_series_data to fill the arrays, then call re_calc_jeton for a cursor time.
 * re_calc_jeton passes the arrays to formulas.CM and raises nofify_changed. When there are no
 * arrays or they are empty, it raises notifyClearData instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Weldalio.Sdk
{
    public class jeton_control
    {
        public DateTime timer;
        public double max_price = Double.NaN;
        public double min_price = Double.NaN;
        /// <summary>
        /// Every time key must map to values for close, high, low, open, transaction_volume and
        /// transaction_amount, because they are read with the indexer.
        /// </summary>
        public Dictionary<DateTime, Dictionary<Weldalio.Core.Field, Weldalio.Core.FieldValue>> _data_dictionary = null;
        public double percent_first_open = Double.NaN;
        public double height = double.NaN;
        /// <summary>
        /// This must be set before get_data_from_main_series_data runs, because it is looked up for
        /// every time key.
        /// </summary>
        public Dictionary<DateTime, double> dic_time_to_DQLTG = null;

        public Weldalio.Core.Period period = Weldalio.Core.Periods.day;
        public double Close = double.NaN;
        public double cursor_close = double.NaN;

        public System.Windows.FrameworkElement related_control = null;

        public List<DateTime> list_time = null;
        /// <summary>
        /// The arrays are parallel: index i in each one describes the bar at vect_date_time[i].
        /// </summary>
        private DateTime[] vect_date_time = null;
        private double[] vect_close_price = null;
        private double[] vect_high = null;
        private double[] vect_low = null;
        private double[] vect_open = null;
        private double[] vect_volumn = null;
        private double[] vect_ltg = null;
        private double[] vect_money = null;

        /// <summary>
        /// This public field and the is_first property read and write the same value.
        /// </summary>
        public bool _is_first = true;
        public bool is_first
        {
            get
            {
                return _is_first;
            }
            set
            {
                _is_first = value;
            }
        }


        public event EventHandler JetonDataChanged;
        public void invoke()
        {
            // Copying the handler to a local means a listener removed between the check and the
            // call cannot leave a null to invoke. Listeners receive null for both sender and args.
            var handeler = JetonDataChanged;
            if (handeler != null)
            {
                handeler(null, null);
            }
        }

        public void get_data_from_main_series_data(Weldalio.Core.Market market)
        {
            // With no dictionary, the method returns and the arrays keep whatever they held
            // before.
            if (_data_dictionary == null) return;
            // The arrays follow the dictionary's enumeration order; nothing here sorts them by
            // time.
            list_time = _data_dictionary.Keys.ToList<DateTime>();
            vect_date_time = new DateTime[list_time.Count];
            vect_close_price = new double[list_time.Count];
            vect_high = new double[list_time.Count];
            vect_low = new double[list_time.Count];
            vect_open = new double[list_time.Count];
            vect_volumn = new double[list_time.Count];
            vect_ltg = new double[list_time.Count];
            vect_money = new double[list_time.Count];
            int i = 0;
            foreach (DateTime l in list_time)
            {
                Dictionary<Weldalio.Core.Field, Weldalio.Core.FieldValue> dic = null;
                // This lookup always succeeds, because l comes from the same dictionary's keys.
                if (_data_dictionary.TryGetValue(l, out dic))
                {
                    vect_date_time[i] = l;
                    Dictionary<Weldalio.Core.Field, Weldalio.Core.FieldValue> dic_value = _data_dictionary[l];
                    vect_close_price[i] = dic_value[Weldalio.Core.QuoteFields.close].ValueAsDouble();
                    vect_high[i] = dic_value[Weldalio.Core.QuoteFields.high].ValueAsDouble();
                    vect_low[i] = dic_value[Weldalio.Core.QuoteFields.low].ValueAsDouble();
                    vect_open[i] = dic_value[Weldalio.Core.QuoteFields.open].ValueAsDouble();
                    vect_volumn[i] = dic_value[Weldalio.Core.QuoteFields.transaction_volume].ValueAsDouble();
                    vect_money[i] = dic_value[Weldalio.Core.QuoteFields.transaction_amount].ValueAsDouble();
                }

                double val = Double.NaN;
                // A value found for the time is copied. If there is none and the market is one of
                // the three index markets, NaN is stored. Otherwise the slot keeps the array
                // default of 0. For example, a missing time in an ordinary market gives
                // vect_ltg[i] = 0.
                if (dic_time_to_DQLTG.TryGetValue(l, out val))
                {
                    vect_ltg[i] = val;
                }
                else if (market == Weldalio.DataModel.Business.Markets.ShanghaiIndex || market == Weldalio.DataModel.Business.Markets.ShenzhenIndex || market == Weldalio.DataModel.Business.Markets.UZZI)
                {
                    vect_ltg[i] = Double.NaN;
                }
                ++i;
            }
        }
        public event EventHandler nofify_changed;

        /// <summary>Raised when a recalculation finds no bars, so the chips drawn so far are cleared.</summary>
        public event EventHandler notifyClearData;

        public void notify_data_changed()
        {
            if (nofify_changed != null)
            {
                nofify_changed(null, null);
            }
        }

        public bool re_calc_jeton(DateTime time, Weldalio.Core.Market market)
        {
            if (_data_dictionary == null) return false;
            // Close changes only when the cursor time has a bar; otherwise it keeps its previous
            // value.
            if (_data_dictionary.ContainsKey(time))
            {
                Close = _data_dictionary[time][Weldalio.Core.QuoteFields.close].ValueAsDouble();
            }
            // This branch is also taken when get_data_from_main_series_data was never called. It
            // differs from the null-dictionary case above, which returns false without raising any
            // event.
            if (vect_close_price == null || vect_close_price.Length == 0)
            {
                notifyClearData?.Invoke(null, null);
                return false;
            }
            // The return value of CM is not kept here; afterwards the listeners are told to
            // redraw.
            Weldalio.Sdk.Misc.formulas.CM(market, time, vect_date_time, vect_close_price, vect_high, vect_low, vect_open, vect_volumn,
                vect_ltg, vect_money);
            notify_data_changed();
            return true;
        }

        /// <summary>
        /// The chart group's form: the chips for the security's market. The flag tells whether only the
        /// panel's size changed (true) or the cursor's day did (false); the chips are computed the same way.
        /// </summary>
        public bool re_calc_jeton(DateTime time, Weldalio.Core.Security security, bool is_resized)
        {
            // is_resized is not passed on; only the security's market is.
            return re_calc_jeton(time, security.Market);
        }

        /// <summary>
        /// The chart group's form when only the cursor's close changed (false) or the chips were
        /// recalculated (true): either way the listeners redraw.
        /// </summary>
        public void notify_data_changed(bool is_recalculated)
        {
            notify_data_changed();
        }
    }
}
