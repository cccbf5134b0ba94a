/*
 * Wraps a page in a vertical stack of a top bar, the page fixed at 568 high, and a collapsed
 * bottom bar 22 high, all 1321 wide. Content is that wrapper and SubChild is the page itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.NanoApps.LegacyPages
{
    public sealed class PresentationItem
    {
        public PresentationItem(FrameworkElement content, string KeyName)
        {
            var contentView = new StackPanel();
            contentView.Orientation = Orientation.Vertical;
            contentView.Children.Add(bar);
            contentView.Children.Add(content);

            content.Height = 568;
            contentView.Width = 1321;
            contentView.VerticalAlignment = VerticalAlignment.Center;
            Key = KeyName;

            SubChild = content;
            contentView.Children.Add(BottomBar);
            Content = contentView;
        }

        public PresentationBar bar { get; set; } = new PresentationBar();

        public DockPanel BottomBar { get; set; } = new DockPanel()
        { Height = 22, LastChildFill = false, Visibility = Visibility.Collapsed };

        public FrameworkElement Content { get; set; }

        public FrameworkElement SubChild { get; set; }

        public String Key;

        /// <summary>
        /// Hashing and equality use the wrapper Content by reference. Each constructor makes a new
        /// wrapper, so two items match only if one's Content was set to the other's.
        /// </summary>
        public override int GetHashCode()
        {
            return Content.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var other = obj as PresentationItem;
            if (other == null) return false;
            return this.Content == other.Content;
        }
    }
}
