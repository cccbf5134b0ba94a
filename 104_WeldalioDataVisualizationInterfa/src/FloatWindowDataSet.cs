/*
 * Carries one time point's values for a floating info window. Price and volume are fixed fields,
 * and other fields go in an optional map keyed by Field.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.DataVisualization.Interface
{
    public class FloatWindowDataSet
    {
        private Dictionary<Field, FieldValue> _extra_data;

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

        /// <summary>
        /// Creates the map on first use, overwrites any existing value for the key, and returns
        /// this so calls can be chained.
        /// </summary>
        public FloatWindowDataSet set_extra_data(Field key, FieldValue value)
        {
            if (_extra_data == null)
                _extra_data = new Dictionary<Field, FieldValue>();

            _extra_data[key] = value;
            return this;
        }

        /// <summary>
        /// Returns FieldValue.bad_value when the key is absent or nothing has been set yet.
        /// </summary>
        public FieldValue get_extra_data(Field key)
        {
            FieldValue ret;
            if (_extra_data != null && _extra_data.TryGetValue(key, out ret))
                return ret;

            return FieldValue.bad_value;
        }

        /// <summary>
        /// Returns null until set_extra_data has been called at least once.
        /// </summary>
        public Dictionary<Field, FieldValue> GetData()
        {
            return _extra_data;
        }
    }
}
