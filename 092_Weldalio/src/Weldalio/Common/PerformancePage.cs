/*
 * Shows performance output from LogHelper.Quote.POutput in a read-only rich text box, one coloured
 * entry per event. The constructor subscribes OnPOutput. Each event's text is appended unchanged
 * at the document end, in the colour its level maps to.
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


    class PerformancePage : UserControl
    {
        /// <summary>
        /// This is the same level-to-colour table as the log page, and only these five levels have
        /// entries.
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
        public PerformancePage()
        {
            LogBox.SetValue(FrameworkElement.MarginProperty, ThickNessHelper.zero);

            // Zero paragraph margins keep the appended entries tightly packed.
            Style p = new Style(typeof(Paragraph));
            p.Setters.Add(new Setter((Block.MarginProperty), ThickNessHelper.zero));
            LogBox.Resources.Add(typeof(Paragraph), p);

            // The event can be raised off the UI thread, so the change is queued on the
            // dispatcher. The handler is removed when the window that holds the page closes.
            LogHelper.Quote.POutput += OnPOutput;
            this.Loaded += (s, e) =>
            {
                Window window = Window.GetWindow(this);
                if (window != null)
                {
                    // Removing first prevents a second Closed handler from being added when the
                    // page loads again.
                    window.Closed -= OnWindowClosed;
                    window.Closed += OnWindowClosed;
                }
            };


            this.Content = LogBox;
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            LogHelper.Quote.POutput -= OnPOutput;
        }

        private void OnPOutput(string log_content, LogEventLevel LogLevel)
        {
            this.Dispatcher.InvokeAsync(new Action(() =>
            {
                // The text is added at the end without any prefix, and only that inserted range is
                // coloured.
                new System.Windows.Documents.TextRange(LogBox.Document.ContentEnd, LogBox.Document.ContentEnd)
                {
                    Text = log_content
                }.ApplyPropertyValue(TextElement.ForegroundProperty, LogBrushDictionary[LogLevel]);
            }));
        }
    }
}
