/*
 * Draws one horizontal row of labels over a bottom grid line. SetData creates the labels as they
 * are needed, and the other methods style, resize or blank them by index.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;

namespace Module.BidAskRankBoard
{
	public class RankPanel : UserControl
	{
		/// <summary>
		/// Static, so one value is shared by every row; the widget also uses it to work out how
		/// many columns fit.
		/// </summary>
		public static double label_width = 55;

		public List<Label> labels = new List<Label>();
        StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };

        public RankPanel()
        {
            var border = new Border { BorderThickness = new Thickness(0,0,0,1) };
            border.SetBorderBrushKey("Brush.GridLine");
            border.Child = panel;

            MinHeight = 25;
            Content = border;
		}

        public void AppendChild(FrameworkElement element)
        {
            panel.Children.Add(element);
        }

        public UIElementCollection Children { get { return panel.Children; } }

        /// <summary>
        /// An index at or beyond the label count appends a single label at the end, so slots must
        /// be filled in ascending order: writing slot 3 on an empty row puts the value at position
        /// 0.
        /// </summary>
        public void SetData(int index, string value, string BrushKey, string backBrushKey)
        {
            Label label;
            if (index < labels.Count)
                label = labels[index];
            else
            {
                label = new Label { Padding = new Thickness(0, 1, 4, 0), VerticalContentAlignment=VerticalAlignment.Center, MinWidth = 44, Width = label_width, HorizontalContentAlignment=HorizontalAlignment.Right, Margin = new Thickness(1, 0, 1, 0) };
                labels.Add(label);
                panel.Children.Add(label);
            }

            label.SetForegroundKey(BrushKey);
            label.SetBackgroundKey(backBrushKey);
            label.Content = value;
        }

        public void SetFontSize(int index, string key)
        {
            if(index < labels.Count)
                labels[index].SetFontSizeKey(key);
        }

        /// <summary>
        /// Like SetFontSize, this ignores labels not yet created, so call it after SetData.
        /// </summary>
        public void SetLabelWidth(int index, double width)
        {
            if (index < labels.Count)
                labels[index].Width = width;
        }

        /// <summary>
        /// Blanks the text and background from begin onward but keeps the labels, so their slots
        /// can be reused.
        /// </summary>
        public void clear_data(int begin)
        {
            if (begin >= labels.Count)
                return;
            for (int i = begin; i < labels.Count; i++)
            {
                labels[i].SetBackgroundKey("Brush.Transparent");
                labels[i].Content = string.Empty;
            }
        }
    }
}
