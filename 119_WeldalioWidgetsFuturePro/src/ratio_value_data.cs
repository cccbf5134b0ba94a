/*
 * Public mutable record that carries one row's display value and scaling inputs to width_Convert
 * and color_Convert, which read its fields during binding.
 */
using System;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Media;

namespace Weldalio.Widgets.FuturePro {
    /// <summary>
    /// 成交量使用的数据结构
    /// </summary>
    public class ratio_value_data {
        public string m_value;
        public double m_ratio;
        public double m_max_transaction;
        public Brush m_brush;
        /// <summary>
        /// Neither constructor sets this, so it stays null until assigned directly.
        /// </summary>
        public Brush m_backgroud_brush;
        public double m_total_transaction;
        public double m_maxWidth;

        /// <summary>
        /// Leaves m_maxWidth at 0, so with a nonzero m_max_transaction width_Convert modes 0 to 2
        /// return 0 and mode 3 returns 2.
        /// </summary>
        public ratio_value_data(string value, double ratio, double max_transaction, Brush brush,double total_transaction) {
            this.m_value = value;
            this.m_ratio = ratio;
            this.m_max_transaction = max_transaction;
            this.m_brush = brush;
            this.m_total_transaction = total_transaction;
        }

        public ratio_value_data(string value, double ratio, double max_transaction, Brush brush, double total_transaction,double maxWidth) {
            this.m_value = value;
            this.m_ratio = ratio;
            this.m_max_transaction = max_transaction;
            this.m_brush = brush;
            this.m_total_transaction = total_transaction;
            this.m_maxWidth = maxWidth;
        }

        public override String ToString() {
            // m_value must be non-null here.
            return this.m_value.ToString();
        }
    }
}
