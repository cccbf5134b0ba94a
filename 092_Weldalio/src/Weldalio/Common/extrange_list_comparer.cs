/*
 * Orders A-shares by their premium over the paired Hong Kong share. The pair comes from
 * china_hongkong_compare_data and both latest prices come from the supplied field data. A security
 * whose premium cannot be computed goes after one that can, whichever direction is chosen. Values
 * within 1e-6 compare equal, and is_decend picks descending or ascending order.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Core.Extension;


namespace Weldalio.Common
{
    public class extrange_list_comparer : IComparer<Security>
    {
        /// <summary>
        /// The exchange rate is used as a value per 100 units; the formulas divide it by 100.
        /// </summary>
        private double exchanged_rate = 0;
        private Dictionary<Security, Dictionary<Field, object>> _data;

        /// <param name="rt">汇率</param>
        /// <param name="data">数据集合</param>
        /// <param name="is_data_decend">表格默认排序（从大到小为true）：AH溢价=（H份价－Ａ份价×汇率）／（Ａ份价×汇率）×１００；HA溢价=（Ａ份价×汇率－Ｈ份价）／Ａ份价×１００．
        /// （H-A）& 100 ; （A-H）& 100.</param>
        public extrange_list_comparer(double rt, Dictionary<Security, Dictionary<Field, object>> data, bool is_data_decend)
        {
            this.is_decend = is_data_decend;
            this.exchanged_rate = rt;
            this._data = data;
        }

        private bool is_decend = true;

        /*中港溢价表中溢价比例的公式说明
         * AH溢价=（H供价-Ａ供价×汇率）／（Ａ供价×汇率）×１００
         * HA溢价=（Ａ供价×汇率-Ｈ供价）／Ａ供价×１００
         */
        public virtual int Compare(Security x, Security y) {

            Security bond = china_hongkong_compare_data.instance.get_hk_security(x);
            Security bond1 = china_hongkong_compare_data.instance.get_hk_security(y);

            double x0 = double.NaN;
            double y0 = double.NaN;

            Dictionary<Field, object> temp_data1;
            Dictionary<Field, object> temp_data2;

            object temp0;
            object temp1;

            double price, price_temp;

            if (_data.TryGetValue(x, out temp_data1) && _data.TryGetValue(bond, out temp_data2) &&
            temp_data1.TryGetValue(QuoteFields.latest, out temp0) && temp_data2.TryGetValue(QuoteFields.latest, out temp1))
            {
                price = temp0.ValueAsDouble();
                price_temp = 0.0d;
                if (temp0.TryValueAsDouble(out price) && temp1.TryValueAsDouble(out price_temp))
                {
                    // Premium of the A price over the converted HK price. For example, A 10, HK 10
                    // and rate 90 give a converted price of 9, and (10 - 9) / 9 * 100 ≈ 11.1.
                    x0 = (price - exchanged_rate / 100.0d * price_temp) / (exchanged_rate / 100.0d * price_temp) * 100;
                }

            }
            if (_data.TryGetValue(y, out temp_data1) && _data.TryGetValue(bond1, out temp_data2) &&
                temp_data1.TryGetValue(QuoteFields.latest, out temp0) && temp_data2.TryGetValue(QuoteFields.latest, out temp1))
            {
                double pricev0 = 0, pricev1 = 0;
                if (temp0.TryValueAsDouble(out pricev0) && temp1.TryValueAsDouble(out pricev1))
                {
                    y0 = (pricev0 - exchanged_rate / 100.0d * pricev1) / (exchanged_rate / 100.0d * pricev1) * 100;
                }
            }

            // An x without a premium goes after y. The check on y only runs once x has a value.
            if (double.IsNaN(x0))
            {
                return 1;
            }

            if (double.IsNaN(y0))
            {
                return -1;
            }

            // 相同的时候返回0
            if ((x0 - y0) > -1e-6 && (x0 - y0) < 1e-6)
            {
                return 0;
            }

            // 升序的时候
            if (x0 < y0)
            {
                // Ascending puts the smaller premium first. Descending flips it: for premiums 5
                // and 8, it returns 1 so that 8 comes first.
                if (!is_decend)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }

            if (x0 > y0)
            {
                if (!is_decend)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }

            return 0;
        }
    }
}
