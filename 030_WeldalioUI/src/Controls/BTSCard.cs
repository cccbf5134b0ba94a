/*
 * A WPF control that turns a list of IBTSData items into display rows for its template. When
 * PointDatas changes, UpdateDisplayData reads the DataSourceBindingAttribute marks on the first
 * item's type and copies the marked property values of up to ActualMaxCount items into
 * BindingDataRow cells. It publishes these as RealItems and puts a header row first for Trend
 * cards. ActualMaxCount and RowSepratorVisible come from the MaxCount and BTSType setters, which
 * are called when those properties are assigned in code. PromptVisible signals that more items
 * exist than rows shown.
 */
using Weldalio.UI.Controls.DataGrid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public class BTSCard : Control
    {
        public BTSCard()
        {
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(BTSCard));

        /// <summary>
        /// 系统盘时间
        /// </summary>
        public DateTime DateTime
        {
            get { return (DateTime)GetValue(DateTimeProperty); }
            set { SetValue(DateTimeProperty, value); }
        }

        public static readonly DependencyProperty DateTimeProperty =
            DependencyProperty.Register("DateTime", typeof(DateTime), typeof(BTSCard));

        /// <summary>
        /// 实际展示数量
        /// </summary>
        public int ActualMaxCount
        {
            // Has no default metadata, so it starts at 0. The MaxCount and BTSType setters both
            // overwrite it and the last call wins: MaxCount = 3 then BTSType = Trend leaves 5,
            // while the reverse order leaves 3.
            get { return (int)GetValue(ActualMaxCountProperty); }
            protected set { SetValue(ActualMaxCountProperty, value); }
        }

        public static readonly DependencyProperty ActualMaxCountProperty =
            DependencyProperty.Register("ActualMaxCount", typeof(int), typeof(BTSCard));

        /// <summary>
        /// 最大行数限制
        /// </summary>
        public int? MaxCount
        {
            get { return (int?)GetValue(MaxCountProperty); }
            set
            {
                // A null MaxCount keeps the current ActualMaxCount rather than resetting it.
                if (value.HasValue)
                {
                    ActualMaxCount = value.Value;
                }
                SetValue(MaxCountProperty, value);
            }
        }

        public static readonly DependencyProperty MaxCountProperty =
            DependencyProperty.Register("MaxCount", typeof(int?), typeof(BTSCard));

        /// <summary>
        /// 数据集
        /// </summary>
        public List<IBTSData> PointDatas
        {
            get => (List<IBTSData>)GetValue(PointDatasProperty);
            // Rows are rebuilt only when PointDatas is assigned; adding items to the same list, or
            // changing MaxCount or BTSType afterwards, does not refresh RealItems.
            set
            {
                SetValue(PointDatasProperty, value);
                UpdateDisplayData();
            }
        }

        /// <summary>
        /// The change callback also calls UpdateDisplayData, so a binding or XAML that sets the
        /// property directly, bypassing the setter above, still rebuilds the rows.
        /// </summary>
        public static readonly DependencyProperty PointDatasProperty =
            DependencyProperty.Register("PointDatas", typeof(List<IBTSData>), typeof(BTSCard), new PropertyMetadata(null, (d, e) => ((BTSCard)d).UpdateDisplayData()));

        /// <summary>
        /// 数据集
        /// </summary>
        public IList<BTSSummaryData> SummaryResults
        {
            get => (IList<BTSSummaryData>)GetValue(SummaryResultsProperty);
            set
            {
                SetValue(SummaryResultsProperty, value);
            }
        }

        public static readonly DependencyProperty SummaryResultsProperty =
            DependencyProperty.Register("SummaryResults", typeof(IList<BTSSummaryData>), typeof(BTSCard));

        /// <summary>
        /// 提示查看完整成交记录
        /// </summary>
        public Visibility PromptVisible
        {
            get { return (Visibility)GetValue(PromptVisibleProperty); }
            protected set { SetValue(PromptVisibleProperty, value); }
        }

        public static readonly DependencyProperty PromptVisibleProperty =
            DependencyProperty.Register("PromptVisible", typeof(Visibility), typeof(BTSCard));

        /// <summary>
        /// 实际绑定数据
        /// </summary>
        public List<BindingDataRow> RealItems
        {
            get => (List<BindingDataRow>)GetValue(RealItemsProperty);
            protected set => SetValue(RealItemsProperty, value);
        }

        public static readonly DependencyProperty RealItemsProperty =
            DependencyProperty.Register("RealItems", typeof(List<BindingDataRow>), typeof(BTSCard));

        /// <summary>
        /// 是否展示分割线
        /// </summary>
        public Visibility RowSepratorVisible
        {
            get => (Visibility)GetValue(RowSepratorVisibleProperty);
            protected set => SetValue(RowSepratorVisibleProperty, value);
        }

        public static readonly DependencyProperty RowSepratorVisibleProperty =
            DependencyProperty.Register("RowSepratorVisible", typeof(Visibility), typeof(BTSCard));

        public string PromptText
        {
            get => (string)GetValue(PromptTextProperty);
            set => SetValue(PromptTextProperty, value);
        }

        /// <summary>
        /// The default text is looked up once, when this static field initializes, so a later
        /// language switch does not change the default.
        /// </summary>
        public static readonly DependencyProperty PromptTextProperty =
            DependencyProperty.Register("PromptText", typeof(string), typeof(BTSCard), new PropertyMetadata(Theme.Languages.GetCurrentLanguageText("（F12可查看完整成交记录）", true)));

        public BTSType BTSType
        {
            get => (BTSType)GetValue(BTSTypeProperty);
            set
            {
                SetValue(BTSTypeProperty, value);
                // Candle cards show up to 10 rows with separators; every other BTSType shows up to
                // 5 rows without them.
                switch (value)
                {
                    case BTSType.Candle:
                        ActualMaxCount = 10;
                        RowSepratorVisible = Visibility.Visible;
                        break;
                    default:
                        ActualMaxCount = 5;
                        RowSepratorVisible = Visibility.Collapsed;
                        break;
                }
            }
        }

        /// <summary>
        /// The Candle default only sets the stored value; the setter's switch does not run for it,
        /// so it does not set ActualMaxCount.
        /// </summary>
        public static readonly DependencyProperty BTSTypeProperty =
            DependencyProperty.Register("BTSType", typeof(BTSType), typeof(BTSCard), new PropertyMetadata(BTSType.Candle));

        /// <summary>
        /// Builds RealItems from PointDatas; on a null or empty list the rows are cleared and the
        /// prompt is hidden.
        /// </summary>
        private void UpdateDisplayData()
        {
            List<IBTSData> points = this.PointDatas;
            // A null list and an empty list both take the else branch.
            if (points is not null && points?.Count > 0)
            {
                // Example: 12 points on a Candle card (limit 10) make the prompt visible and build
                // 10 rows.
                PromptVisible = points.Count > ActualMaxCount ? Visibility.Visible : Visibility.Collapsed;
                // Header cells come from the first item's runtime type; every later item is
                // matched against them by property name only.
                var T = points.First().GetType();
                List<BindingDataUnit> titleUnits = new List<BindingDataUnit>();
                // GetMembers returns only public members, and the attribute can only mark
                // properties, so each header cell maps to one public property.
                foreach (var member in T.GetMembers())
                {
                    DataSourceBindingAttribute attribute = member.GetCustomAttribute<DataSourceBindingAttribute>();
                    if (attribute is not null)
                    {
                        // The header cell's Value is the localized header text, and it is null
                        // when the attribute had no header.
                        BindingDataUnit matched = new BindingDataUnit()
                        {
                            Value = attribute.HeaderName,
                            Row = attribute.Row,
                            Column = attribute.Column,
                            PropertyName = member.Name,
                            HorizontalAlignment = attribute.HorizontalAlignment,
                            Foreground = attribute.Foreground
                        };
                        titleUnits.Add(matched);
                    }
                }
                List<BindingDataRow> datarows = new List<BindingDataRow>();
                // Both limits apply, so an ActualMaxCount of 0 builds no data rows even when
                // points exist.
                for (int i = 0; i < ActualMaxCount && i < points.Count; i++)
                {
                    IBTSData point = points[i];
                    List<BindingDataUnit> units = new List<BindingDataUnit>();
                    var firstSourceProp = point.GetType().GetProperties();
                    foreach (var dataUnit in titleUnits)
                    {
                        // The name match uses string.Equals, which is ordinal and case-sensitive;
                        // if the item has no such property, the cell's Value is null.
                        var pair = Enumerable.FirstOrDefault(firstSourceProp, t => t.Name.Equals(dataUnit.PropertyName));
                        var val = pair?.GetValue(point);
                        BindingDataUnit valueUnit = new BindingDataUnit()
                        {
                            Column = dataUnit.Column,
                            Row = dataUnit.Row,
                            Value = val,
                            HorizontalAlignment = dataUnit.HorizontalAlignment,
                            Foreground = dataUnit.Foreground ?? point.ValueForeground,
                            PropertyName = dataUnit.PropertyName,
                        };
                        units.Add(valueUnit);
                    }

                    // Each row carries the card's BTSType so that BTSTemplateSelector can pick its
                    // template.
                    datarows.Add(new BindingDataRow(units, BTSType));
                }
                // Only Trend cards get a header row at index 0, so their RealItems holds up to
                // ActualMaxCount + 1 entries.
                if (BTSType == BTSType.Trend)
                {
                    var titleRow = BindingDataRow.ConvertToTitleRow(titleUnits);
                    titleRow.BTSType = this.BTSType;
                    datarows.Insert(0, titleRow);
                }
                // A new list is assigned each time, so the property value changes and bindings on
                // RealItems are notified.
                RealItems = datarows;
            }
            else
            {
                RealItems = new List<BindingDataRow>();
                PromptVisible = Visibility.Collapsed;
            }
        }
    }
}
