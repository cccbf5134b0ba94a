/*
 * Shows log output as coloured lines in a read-only rich text box. The constructor subscribes
 * OnLogOutput to LogHelper.Quote.LogOutput. Each event appends one line prefixed by its level,
 * coloured from LogBrushDictionary.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Weldalio.UI.Controls;

namespace Weldalio.Common
{
    using Weldalio.Sdk;
    using Weldalio.Util;
    using Serilog.Events;
    using System;


    class LoggerPage : UserControl
    {
        /// <summary>
        /// Only these five levels have a colour entry, and OnLogOutput looks the event's level up
        /// here.
        /// </summary>
        static Dictionary<LogEventLevel, Brush> LogBrushDictionary { get; } = new Dictionary<LogEventLevel, Brush>()
        {
            {LogEventLevel.Debug,Brushes.Green },
            {LogEventLevel.Information,Brushes.White },
            {LogEventLevel.Warning,Brushes.Yellow },
            {LogEventLevel.Error,Brushes.Red },
            {LogEventLevel.Fatal,Brushes.Cyan },
        };
        private RichTextBox LogBox { get; } = new RichTextBox()
        {
            IsReadOnly = true,
            AcceptsReturn = true,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            VerticalScrollBarVisibility = ScrollBarVisibility.Visible
        };
        public LoggerPage()
        {
            LogBox.SetValue(FrameworkElement.MarginProperty, ThickNessHelper.zero);

            // An implicit Paragraph style with zero margin keeps consecutive log lines from being
            // spaced apart.
            Style p = new Style(typeof(Paragraph));
            p.Setters.Add(new Setter((Block.MarginProperty), ThickNessHelper.zero));
            LogBox.Resources.Add(typeof(Paragraph), p);


            // The event can arrive from any thread, so the write to the box is marshalled to the
            // UI thread. The handler is removed when the window that holds the page closes, so
            // lines keep arriving while another tab is shown.
            LogHelper.Quote.LogOutput += OnLogOutput;
            this.Loaded += (s, e) =>
            {
                Window window = Window.GetWindow(this);
                if (window != null)
                {
                    // Removing before adding keeps a single Closed handler when Loaded fires more
                    // than once, such as when the page is shown again.
                    window.Closed -= OnWindowClosed;
                    window.Closed += OnWindowClosed;
                }
            };


            this.Content = LogBox;
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            LogHelper.Quote.LogOutput -= OnLogOutput;
        }

        private void OnLogOutput(string log_content, LogEventLevel LogLevel)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Setting the text on an empty range at the document end appends it, and the
                // colour applies only to that range. The level name is padded to seven characters
                // so short names line up; longer names such as Information are not cut.
                new System.Windows.Documents.TextRange(LogBox.Document.ContentEnd, LogBox.Document.ContentEnd)
                {
                    Text = @"【" + LogLevel.ToString().PadRight(7, ' ') + @"】-- " + log_content
                }.ApplyPropertyValue(TextElement.ForegroundProperty, LogBrushDictionary[LogLevel]);
            }));
        }
    }
}
