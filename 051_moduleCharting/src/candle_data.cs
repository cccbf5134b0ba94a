/*
 * Holds one bar's prices, volumes and moving averages as public fields, plus an optional
 * field-keyed map for further values. The map is created on the first set_extra_data call.
 * set_extra_data returns the same instance so calls can be chained, and get_extra_data returns
 * FieldValue.bad_value when the map or key is missing.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Quotes;
using System;
using System.Collections.Generic;
using Weldalio.Core;

namespace Module.Charting
{
    public class candle_data
    {
        /// <summary>
        /// Stays null until a value is set, so bars without extras hold no dictionary.
        /// </summary>
        Dictionary<Weldalio.Core.Field, Weldalio.Core.FieldValue> _extra_data;

        public candle_data set_extra_data(Weldalio.Core.Field key, Weldalio.Core.FieldValue value)
        {
            if (this._extra_data == null)
            {
                this._extra_data = new Dictionary<Weldalio.Core.Field, Weldalio.Core.FieldValue>();
            }
            // A repeated key overwrites the earlier value.
            this._extra_data[key] = value;
            return this;
        }

        public Weldalio.Core.FieldValue get_extra_data(Weldalio.Core.Field key)
        {
            Weldalio.Core.FieldValue ret;
            if (this._extra_data == null ||
                this._extra_data.TryGetValue(key, out ret) == false)
            {
                return Weldalio.Core.FieldValue.bad_value;
            }
            return ret;
        }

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
    }
}
