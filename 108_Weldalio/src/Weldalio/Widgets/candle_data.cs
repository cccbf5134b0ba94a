/*
 * Holds one candle's prices, volume, amount, turnover and moving averages, plus a lazily created
 * dictionary for any additional fields, keyed by Field.
 */
using Weldalio.Core;
using System;
using System.Collections.Generic;


namespace Weldalio.Widgets
{
    public class candle_data
    {
        public DateTime date_time;
        public double price;
        public double open;
        public double close;
        public double high;
        public double low;
        public double pre_close;
        public double rise_precent;
        public double amplitude;
        public double transaction_volume;
        public double transaction_amount;
        public double turnover_rate;

        public double ma_5;
        public double ma_10;
        public double ma_20;
        public double ma_30;
        public double ma_60;

        private Dictionary<Field, FieldValue> _extra_data;

        /// <summary>
        /// Creates the dictionary on first use and overwrites an existing key; it returns this so
        /// calls can be chained.
        /// </summary>
        public candle_data set_extra_data(Field key, FieldValue value)
        {
            if (this._extra_data == null)
            {
                this._extra_data = new Dictionary<Field, FieldValue>();
            }
            this._extra_data[key] = value;
            return this;
        }

        /// <summary>
        /// Returns FieldValue.bad_value both when nothing has been stored and when the key is
        /// missing, so a missing field does not throw.
        /// </summary>
        public FieldValue get_extra_data(Field key)
        {
            FieldValue result;
            if (this._extra_data == null || !this._extra_data.TryGetValue(key, out result))
            {
                return FieldValue.bad_value;
            }
            return result;
        }
    }
}
