/*
 * Attached to a ShowTipTextBlock, this shows the block's full text as a wrapped tooltip, but only
 * when the text is wider than the block and is therefore trimmed. Text changes, size changes and
 * changes to the behavior's own properties all lead into SetToolTip, which measures the text and
 * then sets or clears the tooltip.
 */
using Weldalio.Sdk.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Interactivity;
using Weldalio.UI;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 显示省略行为类
    /// </summary>
    public class EllipseBehavior : Behavior<ShowTipTextBlock>
    {
        /// <summary>
        /// One tooltip instance is reused for every update. Its width is capped at 300, and
        /// OnAttached makes it wrap rather than trim, so long text spreads over several lines.
        /// </summary>
        TextBlock tooltip = new TextBlock
        {
            MaxWidth = 300,
            TextAlignment = TextAlignment.Left,
        };

        protected override void OnAttached()
        {
            base.OnAttached();
            tooltip.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap);
            tooltip.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.None);

            // TextBlock has no CLR event for text changes, so the descriptor subscribes to
            // TextProperty instead. Together with SizeChanged, this rechecks the tooltip whenever
            // the text or the available width changes.
            DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock));
            AssociatedObject.SizeChanged += OnSizeChanged;
            descriptor.AddValueChanged(AssociatedObject, OnTextChanged);
            AssociatedObject.Loaded += OnLoaded;
        }

        protected override void OnDetaching()
        {
            // The handlers are removed here while AssociatedObject is still set. The value-changed
            // handler must be removed, or the descriptor keeps it registered.
            base.OnDetaching();
            AssociatedObject.Loaded -= OnLoaded;
            AssociatedObject.SizeChanged -= OnSizeChanged;
            DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock));
            descriptor.RemoveValueChanged(AssociatedObject, OnTextChanged);
        }

        public bool isHasDetached { get { return AssociatedObject == null; } }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetToolTip();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (AssociatedObject != null)
            {
                if ((bool)e.NewValue && AssociatedObject.TextTrimming == TextTrimming.None)
                {
                    AssociatedObject.TextTrimming = TextTrimming.CharacterEllipsis;
                }
                if (AssociatedObject.IsLoaded)
                {
                    SetToolTip();
                }
            }
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            SetToolTip();
        }

        private void SetToolTip()
        {
            TextBlock textBlock = AssociatedObject;
            // With no trimming or zero width, the current tooltip is left as it is. Example: text
            // 180 wide plus padding 4 and 4 gives 188, which is more than an ActualWidth of 150,
            // so the tooltip is shown. At an ActualWidth of 200 the tooltip is cleared.
            if (textBlock.TextTrimming != TextTrimming.None && textBlock.ActualWidth > 0)
            {
                // 显示展开的提示文本
                var formattedText = Sdk.Helpers.MakeFormattedText(textBlock.Text, Theme.Brushes[BrushKeys.C1], textBlock.FontSize);
                if (formattedText.Width + textBlock.Padding.Left + textBlock.Padding.Right > textBlock.ActualWidth)
                {
                    tooltip.Text = textBlock.Text;
                    textBlock.ToolTip = tooltip;
                }
                else
                {
                    textBlock.ToolTip = null;
                }
            }
        }
    }
}
