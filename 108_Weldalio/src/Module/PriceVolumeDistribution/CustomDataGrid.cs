/*
 * Holds the cell values for the price-volume grid and turns them, through WPF bindings, into bar
 * widths, a percentage label or a brush. ratio_value_data bundles a cell's text, its out-volume
 * ratio in percent, the largest row volume and a brush. width_Convert scales widths against that
 * largest volume in the mode set by m_width_id, and color_Convert picks a brush by type_id. Both
 * ConvertBack methods return their input unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Module.PriceVolumeDistribution
{
    public class ratio_value_data
    {
        public string m_value;
        public double m_ratio;
        public double m_max_transaction;
        public Brush m_brush;
        public Brush m_backgroud_brush;
        /// <summary>
        /// Two uses: width_Convert divides by it for the percentage label, and color_Convert reads
        /// exactly 1 as the mark for the latest-price row.
        /// </summary>
        public double m_total_transaction;
        public ratio_value_data(string value, double ratio, double max_transaction, Brush brush, double total_transaction)
        {
            m_value = value;
            m_ratio = ratio;
            m_max_transaction = max_transaction;
            m_brush = brush;
            m_total_transaction = total_transaction;
        }
        public override string ToString()
        {
            return m_value.ToString();
        }
    }
    public class width_Convert : IValueConverter//成交量宽度转换器
    {
        public long m_width_id;
        public double max_panel_width;
        public Object ConvertBack(Object value, Type targetType,Object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
        public Object Convert(Object value, Type targetType,  Object parameter,System.Globalization.CultureInfo culture)
        {
            ratio_value_data v = value as ratio_value_data;
            if (v == null)
            {
                return 0;
            }
            // A value with no text, no brush and a zero maximum gets width 0.0 before any parsing
            // or division.
            if (v.m_value == "" && v.m_brush == null && v.m_max_transaction == 0)
            {
                return 0.0;
            }
            if (m_width_id == 0)//设置成交量总宽度
            {
                // Full bar width, e.g. 1150 * 500 / 1000 = 575.
                return max_panel_width * System.Convert.ToDouble(v.m_value) / v.m_max_transaction;
            }
            else if (m_width_id == 1)//设置外盘成交量宽度
            {
                // Remainder part of the bar: with ratio 40, (1 - 0.4) * 575 = 345.
                return (1 - v.m_ratio / 100) *  max_panel_width * System.Convert.ToDouble(v.m_value) / v.m_max_transaction;
            }
            else if (m_width_id == 2)//设置内盘成交量宽度
            { 
                // Ratio part of the bar: 0.4 * 575 = 230, so modes 1 and 2 add up to the mode-0
                // width.
                return (v.m_ratio/100) *  max_panel_width *System.Convert.ToDouble(v.m_value) / v.m_max_transaction ;
            }
            else if (m_width_id == 3)//设置背景框宽度
            {
                // The extra 2 makes room for a 1-unit border on each side of the bar.
                return  max_panel_width*System.Convert.ToDouble(v.m_value)/v.m_max_transaction+2;
            }
            // Any other id returns text, e.g. value 500 of total 2000 gives "25.0%".
            return (System.Convert.ToDouble(v.m_value) /v.m_total_transaction*100).ToString("F1")+"%";
        }
    }
    public class color_Convert : IValueConverter//成交量颜色转换器
    {
        public int type_id;
        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            ratio_value_data v = value as ratio_value_data;
            if (v == null)
            {
                return Weldalio.Sdk.QuickBrushes.DataMacro;
            }
            if (type_id == 0)
            {
                return v.m_brush;
            }
            else 
            {
                // Any type_id other than 0 is used as a background: highlight only when the flag
                // equals 1, otherwise null.
                if (v.m_total_transaction == 1)
                {
                    return Weldalio.UI.Theme.ResourceBrush(Weldalio.UI.BrushKeys.HighLight);
                }
                return null;
             }                        
        }
    }
}
