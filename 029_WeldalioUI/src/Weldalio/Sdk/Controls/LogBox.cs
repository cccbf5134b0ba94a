/*
 * Provides a read-only rich text log view that appends coloured text at the end of its document.
 * The constructor applies the theme's RichTextBox style and removes paragraph margins. OutputLog
 * marshals each append onto the control's dispatcher and picks the text colour from a per-level
 * brush table.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
#pragma warning disable 1591

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// Log display component
    /// </summary>
    public class LogBox : RichTextBox
    {
        public LogBox()
        {
            // Binds to the style keyed by RichTextBox, which the subclass would not otherwise
            // inherit, and follows later theme changes.
            this.SetResourceReference(StyleProperty, typeof(RichTextBox));
            this.IsReadOnly = true;
            this.AcceptsReturn = true;
            this.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            this.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            var style = new Style(typeof(Paragraph));
            style.Setters.Add(new Setter(Block.MarginProperty, new Thickness(0.0)));
            Resources.Add(typeof(Paragraph), style);

        }

        static Dictionary<LogLevel, Brush> LogBrushDictionary { get; } = new Dictionary<LogLevel, Brush>
        {
            { LogLevel.Ok,Brushes.Green },
            { LogLevel.Prompt,Brushes.Cyan},
            { LogLevel.Info,Brushes.White},
            { LogLevel.Warning,Brushes.Yellow},
            { LogLevel.Error, Brushes.Red}
        };

        void OutputLog(string log_content, LogLevel LogLevel)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                TextRange tr = new TextRange(this.Document.ContentEnd, this.Document.ContentEnd)
                {
                    Text = log_content
                };
                // A level missing from the table throws KeyNotFoundException inside the invoked
                // action.
                tr.ApplyPropertyValue(TextElement.ForegroundProperty, LogBrushDictionary[LogLevel]);
                ScrollToEnd();
            }));
        }
    }
}
