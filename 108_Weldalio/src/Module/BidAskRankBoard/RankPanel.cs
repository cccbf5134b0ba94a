/*
 * Shows one row of a bid/ask rank board as a horizontal strip of right-aligned labels, with a
 * single grid-line border along its bottom edge. SetData is the only method that creates labels.
 * It makes one on first use of a new index and reuses it afterwards, so the labels list and the
 * panel grow together. SetFontSize and SetLabelWidth only touch labels that already exist.
 * clear_data blanks labels from a given index onward but keeps them for later SetData calls.
 */
using Module.BidAskRankBoard;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk;

namespace Module.BidAskRankBoard
{
    public class RankPanel : UserControl
    {
        /// <summary>
        /// Static and shared by every RankPanel; changing it affects only labels created after the
        /// change.
        /// </summary>
        public static double label_width = 55;
        /// <summary>
        /// Holds only labels made by SetData, in creation order; AppendChild adds to the panel
        /// without adding here, so labels[i] need not be panel.Children[i].
        /// </summary>
        public List<Label> labels = new List<Label>();
        private StackPanel panel = new StackPanel()
        {
            Orientation = Orientation.Horizontal
        };

        public RankPanel()
        {
            // Only the bottom edge is 1px thick, so stacked rows are divided by one line each.
            Border border = new Border() { BorderThickness = new Thickness(0, 0, 0, 1) };

            border.SetBorderBrushKey(BrushKeys.GridLine);
            border.Child = panel;

            this.MinHeight = 25;

            this.Content = border;
        }

        public void AppendChild(FrameworkElement element)
        {
            panel.Children.Add(element);
        }

        public System.Windows.Controls.UIElementCollection Children
        {
            get
            {
                return panel.Children;
            }
        }

        /// <summary>
        /// An index at or beyond Count appends exactly one label at position Count, so with two
        /// labels, index 5 creates and fills position 2; indexes are filled in order starting at 0
        /// for them to line up.
        /// </summary>
        public void SetData(int index, string value, string BrushKey, string backBrushKey)
        {
            Label label;
            if (index < labels.Count)
            {
                label = labels[index];
            }
            else
            {
                label = new Label()
                    {
                        Width = label_width,
                        Padding = new Thickness(0, 1, 4, 0),
                        VerticalContentAlignment = VerticalAlignment.Center,
                        MinWidth = 44,
                        Margin = new Thickness(1, 0, 1, 0),
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right
                    };
                labels.Add(label);
                panel.Children.Add(label);
            }
            label.SetForegroundKey(BrushKey);
            label.SetBackgroundKey(backBrushKey);
            label.Content = value;
        }
        /// <summary>
        /// An index with no label yet is ignored silently, so call this after SetData has created
        /// that label.
        /// </summary>
        public void SetFontSize(int index, string key)
        {
            if (index < labels.Count)
            {
                labels[index].SetFontSizeKey(key);
            }

        }
        /// <summary>
        /// Same bounds rule as SetFontSize: an out-of-range index is ignored.
        /// </summary>
        public void SetLabelWidth(int index, double width)
        {
            if (index < labels.Count)
            {
                labels[index].Width = width;
            }

        }
        /// <summary>
        /// Labels stay in the panel with their foreground, font size and width unchanged; only
        /// background and text are reset, and a begin of Count or more does nothing.
        /// </summary>
        public void clear_data(int begin)
        {
            if (begin >= labels.Count)
                return;
            for (int i = begin; i < labels.Count; i++)
            {
                labels[i].SetBackgroundKey(BrushKeys.Transparent);
                labels[i].Content = string.Empty;
            }
        }
    }
}
