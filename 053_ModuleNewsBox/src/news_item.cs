using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk.Controls;

namespace Module.NewsBox
{
    public class news_item : UserControl
    {
        public string url;
        public TextBlock category_text_block = new TextBlock();
        public ShowTipTextBlock title_text_block = new ShowTipTextBlock();
        public TextBlock date_time_text_block = new TextBlock();

        public news_item(string category, DateTime date_time, string title, string url)
        {
            Padding = new Thickness(2, 0, 2, 0);
            DockPanel panel = new DockPanel() { LastChildFill = true, HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center };
            Content = panel;
            DockPanel.SetDock(category_text_block, Dock.Left);
            category_text_block.Text = category;
            category_text_block.Margin = new Thickness(0, 0, 16, 0);
            panel.Children.Add(category_text_block);
            DockPanel.SetDock(date_time_text_block, Dock.Right);
            // Items from today show only the time, for example 14:05; older items show month and
            // day, for example 03-18, with no year.
            if (date_time.Date.CompareTo(DateTime.Now.Date) == 0)
            {
                date_time_text_block.Text = date_time.ToString("HH:mm");
            }
            else
            {
                date_time_text_block.Text = date_time.ToString("MM-dd");
            }
            panel.Children.Add(date_time_text_block);
            // The title is added last so that LastChildFill gives it the space left between
            // category and time.
            DockPanel.SetDock(title_text_block, Dock.Left);
            title_text_block.Text = title;
            panel.Children.Add(title_text_block);
            category_text_block.VerticalAlignment = VerticalAlignment.Center;
            title_text_block.VerticalAlignment = VerticalAlignment.Center;
            date_time_text_block.VerticalAlignment = VerticalAlignment.Center;
            this.url = url;
        }
    }
}
