/*
 * float_item_data holds the price, change and volume values for one time point, plus an optional
 * map of extra fields that is created on the first set.
 */
using System;
using System.Windows;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Sdk;
using System.Collections.Generic;
using Weldalio.Core.Protocols;

namespace Weldalio.Widgets
{
    public class float_item_data {
		public DateTime date_time;
		public double lastest_price;
		public double rise_and_fall;
		public double rise_precent;
		public double average_price;
        public double position;
		public double sum_transaction_volume;
		public double sum_transaction_amount;
		public double transaction_volume;
		public double transaction_amount;
        private Dictionary<Field, FieldValue> _extra_data;
        /// <summary>
        /// Overwrites any value already stored for the key and returns the same item, so calls can
        /// be chained.
        /// </summary>
        public float_item_data set_extra_data(Field key, FieldValue value)
        {
            if (this._extra_data == null)
                this._extra_data = new Dictionary<Field, FieldValue>();

            this._extra_data[key] = value;
            return this;
        }

        /// <summary>
        /// Returns FieldValue.bad_value when no extra data was set or the key is absent.
        /// </summary>
        public FieldValue get_extra_data(Field key)
        {
            FieldValue ret;
            if (this._extra_data == null || !this._extra_data.TryGetValue(key, out ret))
                return FieldValue.bad_value;

            return ret;
        }
    }
}
