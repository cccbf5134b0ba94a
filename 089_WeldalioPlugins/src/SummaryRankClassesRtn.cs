/*
 * Supporting types for the rank grid. RankDataColumn carries the display settings the grid reads
 * when generating columns. The two args classes carry selection and refresh data out of
 * RankDataGrid's events. SecurityRankItemDataValue is the cell value, holding text plus a theme
 * brush key. The two converters read that value, one producing the display text and the other the
 * foreground brush.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows;
using System.Data;
using System.Collections.Concurrent;
using System.Windows.Media;
using System.Globalization;
using Weldalio.Core;
using Weldalio.Plugin.Interface;
using Weldalio.UI;
using System.Windows.Controls.Primitives;

namespace Weldalio.Plugins
{
    /// <summary>
    /// A DataColumn with display metadata: Name is the language key for the header text, and width,
    /// alignments and visibility are copied onto the generated grid column and header.
    /// </summary>
    internal class RankDataColumn : DataColumn
    {
        public RankDataColumn(string columnName, Type dataType) : base(columnName, dataType)
        {
        }

        public string Name { get; set; }

        public TextAlignment TextAlignment { get; set; }

        public DataGridLength Width { get; set; }


        public HorizontalAlignment HeaderHoizontalAlignment { get; set; }

        public Visibility Visibility { get; set; }

        public Field Field { get; set; }
    }

    internal class SelectedInfoArgs
    {
        public Int32 SelectedIndex { get; set; }

        public DataRow SelectedRow { get; set; }
    }

    internal class RefreshEventArgs
    {
        public Int32 BeginIndex { get; set; }

        public Int32 RowCount { get; set; }

        public DataTable DataTable { get; set; }
    }

    /// <summary>
    /// A DataTable that can raise PropertyChanged, which lets a binding whose Source is this table,
    /// such as the grid's DefaultView binding, re-read the property named in OnPropertyChanged.
    /// </summary>
    [Serializable]
    internal class RankDataTable : DataTable, System.ComponentModel.INotifyPropertyChanged
    {
        public RankDataTable() : base()
        {
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(String propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }

    internal class SecurityRankItemDataValue
    {
        public string m_value;
        public string m_brush_key;

        public SecurityRankItemDataValue(string value, string brush_key)
        {
            m_value = value;
            m_brush_key = brush_key;
        }

        /// <summary>
        /// The cell text comes from m_value, which must be non-null here.
        /// </summary>
        public override string ToString()
        {
            return m_value.ToString();
        }
    }

    internal class SimpleSummaryRankArgs
    {
        public PluginDirectorBase Director { get; set; }

        public string PluginGuid { get; set; }

        public QuoteField SortField { get; set; }

        public SortOrder SortOrder { get; set; }

        public RankDataColumn SpecialColumn { get; set; }
    }

    internal class SummaryRankColorConvert : IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //将上一次的值加上颜色并返回
            if (!(value is SecurityRankItemDataValue))
                return null;

            // Any other value, such as the DBNull in the empty rows RankDataGrid pads in, yields a
            // null brush; otherwise the brush key is looked up in Theme.Brushes.
            SecurityRankItemDataValue convert = (SecurityRankItemDataValue)value;
            var foreground = Theme.Brushes[convert.m_brush_key];

            return foreground;
        }
    }

    internal class SummaryRankTextConvert : IValueConverter
    {
        public SummaryRankConvertType ConvertType { get; set; }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            SecurityRankItemDataValue convert = value as SecurityRankItemDataValue;
            // This is the text shown for cells without a SecurityRankItemDataValue, including
            // padded empty rows.
            String Value = "--";
            if (convert != null)
            {
                if (ConvertType == SummaryRankConvertType.SecurityCode)
                {
                    // The stored value is parsed as a security and its code is shown; if parsing
                    // yields null, the cell text is null.
                    Value = Security.FromString(convert.m_value)?.Code.ToString(); 
                }
                else
                {
                    Value = convert.m_value;
                }
            }

            return Value;
        }
    }
}
