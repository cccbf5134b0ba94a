/*
 * Marks a property of a data item as one cell of a BTSCard row, giving its header text, grid
 * position, alignment and an optional brush resource name. Every shorter constructor chains into
 * the five-argument one. Any row left out becomes 0, and any header or brush left out becomes
 * null.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using Weldalio.UI.Controls;


namespace Weldalio.UI.Controls
{
	[AttributeUsage(AttributeTargets.Property, Inherited = true)]
	[DebuggerDisplay("HeaderName:{HeaderName}, Row:{Row}, Column:{Column}")]
	public class DataSourceBindingAttribute : Attribute
	{
		public string HeaderName { get; init; }
		public HorizontalAlignment HorizontalAlignment { get; init; }
		public SolidColorBrush Foreground { get; set; }
		public int Column { get; init; }
		public int Row { get; init; }
		/// <summary>
		/// This runs each time reflection creates the attribute. The brush resource must therefore
		/// already exist in the application resources, and the header is translated into the
		/// language current at that moment.
		/// </summary>
		public DataSourceBindingAttribute(string header, int row, int column, HorizontalAlignment horizontal, string brush)
		{
			// With no brush name, Foreground stays null, which lets BTSCard fall back to the
			// item's ValueForeground.
			if (!string.IsNullOrEmpty(brush))
			{
				Foreground = Application.Current.FindResource(brush) as SolidColorBrush;
			}
			// With no header, HeaderName stays null, and ConvertToTitleRow leaves the cell out of
			// the Trend header row.
			if (!string.IsNullOrEmpty(header))
			{
				HeaderName = Theme.Languages.GetCurrentLanguageText(header, false);
			}
			Column = column;
			Row = row;
			HorizontalAlignment = horizontal;
		}
		public DataSourceBindingAttribute(string header, int row, int column, HorizontalAlignment horizontal) : this(header, row, column, horizontal, default(string)) { }
		public DataSourceBindingAttribute(string header, int column, HorizontalAlignment horizontal, string brush) : this(header, default, column, horizontal, brush) { }
		public DataSourceBindingAttribute(int column, HorizontalAlignment horizontal, string brush) : this(default(string), default, column, horizontal, brush) { }
		public DataSourceBindingAttribute(string header, int column, HorizontalAlignment horizontal) : this(header, default, column, horizontal, default(string)) { }
		public DataSourceBindingAttribute(int column, HorizontalAlignment horizontal) : this(default(string), default, column, horizontal, default(string)) { }
		public DataSourceBindingAttribute(int row, int column, HorizontalAlignment horizontal) : this(default(string), row, column, horizontal, default(string))
		{ }
		public DataSourceBindingAttribute(int row, int column, HorizontalAlignment horizontal, string brush) : this(default(string), row, column, horizontal, brush)
		{ }
	}
}
