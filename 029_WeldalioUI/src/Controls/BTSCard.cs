/*
 * Turns a list of data objects into display rows. Each property marked with
 * DataSourceBindingAttribute on the first item's type becomes a cell, placed by the attribute's
 * row and column. Assigning PointDatas runs UpdateDisplayData. It reads the property values of at
 * most ActualMaxCount items into BindingDataRow lists and publishes them through RealItems, while
 * PromptVisible shows when items were cut off. BTSType and MaxCount both write ActualMaxCount, and
 * rows use the limit in effect when PointDatas is assigned, so those two must be set before the
 * data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.UI.Controls;
using System.Windows.Controls;
using System.Reflection;

namespace Weldalio.UI.Controls
{
	public class BTSCard : Control
	{
		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(BTSCard));
		public static readonly DependencyProperty DateTimeProperty = DependencyProperty.Register(nameof(DateTime), typeof(DateTime), typeof(BTSCard));
		/// <summary>
		/// The default of 10 equals the limit the Candle branch of the BTSType setter writes; the
		/// other branch writes 5.
		/// </summary>
		public static readonly DependencyProperty ActualMaxCountProperty = DependencyProperty.Register(nameof(ActualMaxCount), typeof(int), typeof(BTSCard), new PropertyMetadata(defaultValue: 10));
		public static readonly DependencyProperty MaxCountProperty = DependencyProperty.Register(nameof(MaxCount), typeof(int?), typeof(BTSCard));
		/// <summary>
		/// The change callback rebuilds the rows for every new list, including values set by
		/// bindings or styles that never call the CLR setter.
		/// </summary>
		public static readonly DependencyProperty PointDatasProperty = DependencyProperty.Register(nameof(PointDatas), typeof(List<IBTSData>), typeof(BTSCard), new PropertyMetadata(null, (d, e) => ((BTSCard)d).UpdateDisplayData()));
		public static readonly DependencyProperty SummaryResultsProperty = DependencyProperty.Register(nameof(SummaryResults), typeof(IList<BTSSummaryData>), typeof(BTSCard));
		public static readonly DependencyProperty PromptVisibleProperty = DependencyProperty.Register(nameof(PromptVisible), typeof(Visibility), typeof(BTSCard));
		public static readonly DependencyProperty RealItemsProperty = DependencyProperty.Register(nameof(RealItems), typeof(List<BindingDataRow>), typeof(BTSCard));
		public static readonly DependencyProperty RowSepratorVisibleProperty = DependencyProperty.Register(nameof(RowSepratorVisible), typeof(Visibility), typeof(BTSCard));
		/// <summary>
		/// The default text is looked up once, when the type is first initialized, so it stays in
		/// whatever language was current at that moment.
		/// </summary>
		public static readonly DependencyProperty PromptTextProperty = DependencyProperty.Register(nameof(PromptText), typeof(string), typeof(BTSCard), new PropertyMetadata(defaultValue: Theme.Languages.GetCurrentLanguageText("（F12可查看完整成交记录）", false)));
		public static readonly DependencyProperty BTSTypeProperty = DependencyProperty.Register(nameof(BTSType), typeof(BTSType), typeof(BTSCard), new PropertyMetadata(defaultValue: BTSType.Candle));

		#region Properties

		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}
		public DateTime DateTime
		{
			get { return (DateTime)GetValue(DateTimeProperty); }
			set { SetValue(DateTimeProperty, value); }
		}
		public int ActualMaxCount
		{
			get { return (int)GetValue(ActualMaxCountProperty); }
			protected set { SetValue(ActualMaxCountProperty, value); }
		}
		public int? MaxCount
		{
			get { return (int?)GetValue(MaxCountProperty); }
			// Only a non-null value changes ActualMaxCount; null leaves the previous limit.
			// Whichever of MaxCount and BTSType is set last decides the limit, and neither
			// rebuilds rows already shown.
			set
			{
				if (value.HasValue)
				{
					ActualMaxCount = value.Value;
				}
				SetValue(MaxCountProperty, value);
			}
		}
		public List<IBTSData> PointDatas
		{
			get { return (List<IBTSData>)GetValue(PointDatasProperty); }
			// The rows are rebuilt when the property is assigned, also through binding; a change
			// to the list's contents does not rebuild them.
			set { SetValue(PointDatasProperty, value); UpdateDisplayData(); }
		}
		public IList<BTSSummaryData> SummaryResults
		{
			get { return (IList<BTSSummaryData>)GetValue(SummaryResultsProperty); }
			set { SetValue(SummaryResultsProperty, value); }
		}
		public Visibility PromptVisible
		{
			get { return (Visibility)GetValue(PromptVisibleProperty); }
			protected set { SetValue(PromptVisibleProperty, value); }
		}
		public List<BindingDataRow> RealItems
		{
			get { return (List<BindingDataRow>)GetValue(RealItemsProperty); }
			protected set { SetValue(RealItemsProperty, value); }
		}
		public Visibility RowSepratorVisible
		{
			get { return (Visibility)GetValue(RowSepratorVisibleProperty); }
			protected set { SetValue(RowSepratorVisibleProperty, value); }
		}
		public string PromptText
		{
			get { return (string)GetValue(PromptTextProperty); }
			set { SetValue(PromptTextProperty, value); }
		}
		public BTSType BTSType
		{
			get { return (BTSType)GetValue(BTSTypeProperty); }
			set
			{
				SetValue(BTSTypeProperty, value);
				// Setting the type also resets the row limit and overwrites any earlier MaxCount:
				// Candle gives 10 rows with separators, any other type gives 5 without them.
				switch (value)
				{
					case BTSType.Candle:
						ActualMaxCount = 10;
						this.RowSepratorVisible = Visibility.Visible;
						break;
					default:
						ActualMaxCount = 5;
						this.RowSepratorVisible = Visibility.Collapsed;
						break;
				}
			}
		}
		#endregion


		#region Methods

		/// <summary>
		/// Example: with 12 items and a limit of 10, the prompt becomes visible and rows are built
		/// for the first 10 items. For Trend with a limit of 5, 5 data rows are built plus a header
		/// row in front, giving 6 entries.
		/// </summary>
		private void UpdateDisplayData()
		{
			var datas = this.PointDatas;

			var realItems = new List<BindingDataRow>();

			// A null or empty list clears RealItems and hides the prompt.
			if (datas?.Count > default(int))
			{
				this.PromptVisible = datas.Count > ActualMaxCount ? Visibility.Visible : Visibility.Collapsed;
				// The layout comes from the first item's type only. Later items of another type
				// are read by property name, and any name they lack gives a null value.
				var memberInfo = datas.First().GetType();

				List<BindingDataUnit> bindingDatas = new List<BindingDataUnit>();
				// GetMembers returns every public member, but the attribute can only be placed on
				// properties, so only those add units. At this stage each unit's Value holds the
				// header text.
				foreach (var descriptor in memberInfo.GetMembers())
				{
					var att = (descriptor.GetCustomAttribute(typeof(DataSourceBindingAttribute))) as DataSourceBindingAttribute;
					if (att != null)
					{
						bindingDatas.Add(new BindingDataUnit
						{
							Value = att.HeaderName,
							Row = att.Row,
							Column = att.Column,
							PropertyName = descriptor.Name,
							HorizontalAlignment = att.HorizontalAlignment,
							Foreground = att.Foreground
						});
					}
				}
				realItems = new List<BindingDataRow>();
				for (int i = 0; i < ActualMaxCount && i < datas.Count; i++)
				{
					var item = datas[i];
					var temp = new List<BindingDataUnit>();
					var itemProperties = item.GetType().GetProperties();
					foreach (var unit in bindingDatas)
					{
						// The name match is exact and case-sensitive; a property not found leaves
						// the cell's Value null.
						var value = itemProperties.FirstOrDefault(t => t.Name.Equals(unit.PropertyName))?.GetValue(item);
						// A brush set on the attribute wins; otherwise the cell takes the item's
						// own ValueForeground.
						temp.Add(new BindingDataUnit
						{
							Column = unit.Column,
							Row = unit.Row,
							Value = value,
							HorizontalAlignment = unit.HorizontalAlignment,
							Foreground = unit.Foreground ?? item.ValueForeground,
							PropertyName = unit.PropertyName
						});
					}
					realItems.Add(new BindingDataRow(temp, this.BTSType));
				}
				// Only Trend gets a header row. It is built from the header texts and inserted at
				// index 0 so it shows above the data; Candle rows carry no header.
				if (this.BTSType == BTSType.Trend)
				{
					var titleRow = BindingDataRow.ConvertToTitleRow(bindingDatas);
					titleRow.BTSType = this.BTSType;
					realItems.Insert(index: default, titleRow);
				}
				this.RealItems = realItems;
			}
			else
			{
				this.RealItems = realItems;
				this.PromptVisible = Visibility.Collapsed;
			}
		}
		#endregion
	}
}
