/*
 * Carries the slider texts for one chart position and writes them into a chart_grid_mask. apply
 * fills the y, secondary y and x sliders, while apply_slider_x1 fills only slider_x1.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class report_data
    {
        public String slider_x_content;
        public DateTime slider_x_datetime;
        public String slider_y_content;
        public String slider_ya_content;


        public report_data(String slider_x_content, String slider_y_content, String slider_ya_content, DateTime slider_x_datetime)
        {
            this.slider_x_content = slider_x_content;
            this.slider_y_content = slider_y_content;
            this.slider_ya_content = slider_ya_content;
            this.slider_x_datetime = slider_x_datetime;
        }

        public void apply(chart_grid_mask mask)
        {
            mask.slider_y.Text = slider_y_content;
            mask.slider_ya.Text = slider_ya_content;
            // An empty or null secondary y text hides slider_ya rather than showing an empty box.
            if (String.IsNullOrEmpty(slider_ya_content))
            {
                mask.slider_ya.Visibility = Visibility.Collapsed;
            }
            else
            {
                mask.slider_ya.Visibility = Visibility.Visible;
            }

            // Width is 9 pixels per character, so a 16-character label gets 144; slider_x_content
            // must not be null. The Tag keeps the exact time beside the text.
            mask.slider_x.Width = slider_x_content.Length * 9;
            mask.slider_x.Text = slider_x_content;
            mask.slider_x.Tag = slider_x_datetime;
        }

        public void apply_slider_x1(chart_grid_mask mask)
        {
            // Uses the same 9-pixels-per-character width, but sets Content instead of Text and
            // stores no time.
            mask.slider_x1.Width = slider_x_content.Length * 9;
            mask.slider_x1.Content = slider_x_content;
        }
    }
}
