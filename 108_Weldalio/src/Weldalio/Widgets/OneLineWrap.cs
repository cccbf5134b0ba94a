/*
 * Lays out a list of elements on one horizontal row. It keeps only as many as fit in the control's
 * current width and, when enabled, ends the row with a marker label whose tooltip lists values of
 * the elements left out. OneLineWrap keeps the full list in Children and rebuilds its inner
 * WrapPanel from it in SelfAdaption. That happens whenever the size changes, the control becomes
 * visible, or AddChild is called while visible. TextWrappingTextBlock is a trimmed text block that
 * shows its full text as a wrapping tooltip only when the text is too wide, and OneLineWrap uses
 * it for its empty-list message. DealedData is a plain holder of recommendation lists with a
 * shared Bad instance.
 */
using Microsoft.Scripting.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Application = System.Windows.Application;
using UserControl = System.Windows.Controls.UserControl;
using System.Runtime.CompilerServices;
using Weldalio.Sdk;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.Context;
using Weldalio.Sdk.Util;
using Weldalio.DataVisualization;

namespace Weldalio.Widgets
{
    public class OneLineWrap : UserControl
    {
        #region 属性

        /// <summary>
        /// Overflow marker appended after the last element that fits; its fixed Width of 25 is the
        /// space the layout reserves for it, and its ToolTip is rewritten on every layout pass.
        /// </summary>
        private Label btn_more = new Label() { Width = 25, Height = 23, Content = "▪▪▪", FontSize = 13, HorizontalAlignment = HorizontalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center };
        /// <summary>
        /// Only the visible subset lives here: it is cleared and refilled on each layout pass,
        /// while Children keeps the full list.
        /// </summary>
        private WrapPanel WrapPanel = new WrapPanel() { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
        /// <summary>
        /// Gap charged after each placed element and after the marker, and applied to them as their
        /// right margin.
        /// </summary>
        private double Interval;
        private bool IsShowMore;
        public List<FrameworkElement> Children { get; }
        /// <summary>
        /// Stays null unless a non-empty key is passed; when set, it is shown only while Children
        /// is empty.
        /// </summary>
        private TextBlock NoControlMessage;
        #endregion

        public OneLineWrap(string noControlMessageKey = "",bool isShowMore=false, double interval=0)
            : this(new List<FrameworkElement>(),isShowMore,interval)
        {
            // A null or empty key means no message, so an empty list leaves the row blank.
            if (!string.IsNullOrEmpty(noControlMessageKey))
            {
                NoControlMessage = new TextWrappingTextBlock();
                NoControlMessage.set_ui_text(noControlMessageKey);
            }
        }

        public OneLineWrap(List<FrameworkElement> controls, bool isShowMore, double interval=0)
        {
            IsShowMore = isShowMore;
            Interval = interval;
            Children = controls;
            // The SizeChanged handler is the main trigger: every size change reruns the fitting
            // against the new size.
            this.SizeChanged += OneLineWrap_Loaded;
            this.Loaded += OneLineWrap_Loaded1;
            this.IsVisibleChanged += OneLineWrap_IsVisibleChanged;
            Content = WrapPanel;
            this.VerticalAlignment = VerticalAlignment.Center;
            this.VerticalContentAlignment = VerticalAlignment.Center;
        }

        private void OneLineWrap_Loaded1(object sender, RoutedEventArgs e)
        {
        }

        private void OneLineWrap_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Layout is skipped while hidden, so becoming visible reruns it with the current
            // actual size.
            if ((bool)e.NewValue == true)
            {
                SelfAdaption(new Size(this.ActualWidth, this.ActualHeight));
            }
        }

        /// <summary>
        /// Adding through this method reruns layout at once when visible, whereas items added
        /// straight to Children wait for the next size or visibility change.
        /// </summary>
        public void AddChild(FrameworkElement fe)
        {
            Children.Add(fe);
            if (IsVisible)
            {
                SelfAdaption(new Size(this.ActualWidth, this.ActualHeight));
            }
        }

        private void OneLineWrap_Loaded(object sender, SizeChangedEventArgs e)
        {
            if (IsVisible)
            {
                SelfAdaption(e.NewSize);
            }
        }

        /// <summary>
        /// Greedy left-to-right fitting: rest starts at the available width and each placed element
        /// costs its measured width plus Interval. Example with width 100, Interval 0, the marker
        /// enabled and three items 40 wide: items 1 and 2 fit (rest 20). Item 3 does not fit, and
        /// neither does the marker's 25. Placed items are then dropped from the end until 25 is
        /// free (dropping item 2 gives 60), which leaves item 1 and the marker.
        /// </summary>
        void SelfAdaption(Size size)
        {
            double rest = size.Width;
            // Clearing first means a zero width leaves the row empty rather than stale.
            WrapPanel.Children.Clear();
            if (size.Width == 0)
            {
                return;
            }
            // Records the cost of each placed element in order, so the marker step can give space
            // back from the end.
            List<double> able_width = new List<double>();
            if (Children.Count == 0 && NoControlMessage != null)
            {
                WrapPanel.Children.Add(NoControlMessage);
            }

            if (Children.Count == 0)
            {
                return;
            }
            foreach (FrameworkElement fe in Children)
            {
                // Measuring with unbounded size gives each element's natural width, whatever the
                // current row holds.
                fe.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                // DesiredSize includes margins; the right margin is dropped because Interval is
                // charged separately and becomes that margin once the element is placed.
                double item_width = fe.DesiredSize.Width - fe.Margin.Right;
                rest -= item_width;
                rest -= Interval;
                // When an element does not fit, its cost is refunded. Without the marker the loop
                // moves on, so a later, narrower element can still be placed after a skipped one.
                if (rest < 0)
                {
                    rest += item_width;
                    rest += Interval;
                    if (IsShowMore)
                    {
                        rest -= this.btn_more.Width;
                        rest -= Interval;
                        if (rest < 0)
                        {
                            // The marker does not fit either: its cost is refunded and placed
                            // elements are walked from the last one backwards, adding their widths
                            // back until the marker plus Interval fits; then that many elements
                            // are removed from the panel's end.
                            rest += this.btn_more.Width + Interval;
                            List<double> list = new List<double>(able_width);
                            
                            list.Reverse();
                            int index = 0;
                            foreach (double width in list)
                            {
                                rest += width;
                                if (rest >= this.btn_more.Width + Interval)
                                {
                                    WrapPanel.Children.RemoveRange(WrapPanel.Children.Count - (index + 1), index + 1);
                                    break;
                                }
                                index += 1;
                            }

                        }

                        this.btn_more.Margin = new Thickness(0, 0, Interval, 0);
                        WrapPanel.Children.Add(this.btn_more);
                        // Once the marker is shown the loop stops at this first overflow, so no
                        // later element is tried.
                        break;
                    }
                }
                else
                {
                    fe.Margin = new Thickness(0, 0, Interval, 0);
                    WrapPanel.Children.Add(fe);
                    able_width.Add(item_width + Interval);
                }
            }
            if (IsShowMore)
            {
                // When the marker was appended it is the one extra panel entry, so skipping Count
                // - 1 children yields the ones that got no slot. Only those whose Tag implements
                // IValuable add their Value, one per line.
                List<FrameworkElement> hide_cons = Children.Skip(WrapPanel.Children.Count - 1).ToList();
                List<string> tool_tips = new List<string>();
                foreach (FrameworkElement con in hide_cons)
                {
                    if (!(con.Tag is IValuable))
                        continue;
                    tool_tips.Add(((IValuable)con.Tag).Value);
                }
                
                this.btn_more.ToolTip = string.Join("\r\n", tool_tips);
                return;
            }
            this.btn_more.ToolTip = null;
        }
    }


    /// <summary>
    /// Text block that trims with an ellipsis and, after loading or any size or visibility change,
    /// decides whether the full text needs a tooltip.
    /// </summary>
    public class TextWrappingTextBlock : TextBlock
    {
        private TextBlock tooltip_textbox;

        public TextWrappingTextBlock()
        {
            // The tooltip content is a separate wrapping block capped at 300 wide, so long text
            // breaks into lines instead of one wide strip.
            tooltip_textbox = new TextBlock() { MaxWidth = 300, TextWrapping = TextWrapping.Wrap};
            this.IsVisibleChanged += TextWrappingTextBlock_IsVisibleChanged;
            this.Loaded += TextWrappingTextBlock_Loaded;
            this.SizeChanged += TextWrappingTextBlock_SizeChanged;
            this.TextTrimming = TextTrimming.CharacterEllipsis;
        }

        private void TextWrappingTextBlock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetToolTipText();
        }

        private void TextWrappingTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes the load-time check run once; later checks come from size and
            // visibility changes.
            this.Loaded -= TextWrappingTextBlock_Loaded;
            SetToolTipText();
        }

        private void TextWrappingTextBlock_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == true)
            {
                SetToolTipText();
            }
        }

        private void SetToolTipText()
        {
            // Before layout ActualWidth is zero, so no decision is made and the current tooltip is
            // kept.
            if (ActualWidth>0)
            {
                // Measures the untrimmed text with the theme font at this block's font size; the
                // brush plays no part in the width.
                FormattedText ft = UI.Theme.Fonts.MakeFormattedText(this.Text, UI.Theme.Brushes[BrushKeys.DataUnchanged], this.FontSize);
                // The tooltip is set only when the text plus horizontal padding is wider than the
                // space, which is when trimming cuts it.
                if (ft.Width + this.Padding.Left + this.Padding.Right > ActualWidth)
                {
                    this.tooltip_textbox.Text = this.Text;
                    this.ToolTip = tooltip_textbox;
                }
                else
                {
                    this.ToolTip = null;
                }
            }
        }
    }

    /// <summary>
    /// Groups recommendation block lists; every list property starts empty, so readers need not
    /// check for null.
    /// </summary>
    public class DealedData
    {
        public bool IsBad { get; set; }
        public List<RecommendBlockData> Chance { get; set; }= new List<RecommendBlockData>();
        public List<RecommendBlockData> PureChance { get; set; }= new List<RecommendBlockData>();
        public List<RecommendBlockData> Shape { get; set; }= new List<RecommendBlockData>();
        public List<RecommendBlockData> Clk { get; set; }= new List<RecommendBlockData>();
        public List<Weldalio.Core.Security> RecommendSecurities { get; set; }= new List<Weldalio.Core.Security>();
        public List<RecommendBlockData> All { get; set; }= new List<RecommendBlockData>();
        /// <summary>
        /// One static instance flagged IsBad; because it is shared, its lists are the same objects
        /// for every user of Bad.
        /// </summary>
        public static DealedData Bad = new DealedData { IsBad = true };
    }
}
