/*
 * Shows a text file as read-only, line-numbered AvalonEdit text. Each left mouse press in the
 * editor reports an action named after the file with the "imglast" label; for example, a pypath
 * ending in demo.py sends "demo".
 */
using System.IO;
using System.Text;
using System.Windows.Controls;
using System.Windows.Media;

using Weldalio.Sdk;
using PageNames = Weldalio.Context.Misc.PageNames;

using ICSharpCode.AvalonEdit;

namespace Weldalio.DataVisualization.Component
{
    public class OringinCodeView : UserControl
    {
        TextEditor _funcEditor;
        public OringinCodeView(string pypath)
        {
            if (_funcEditor == null)
            {
                _funcEditor = new TextEditor();
            }
            _funcEditor.ShowLineNumbers = true;
            _funcEditor.IsReadOnly = true;
            _funcEditor.Background = new SolidColorBrush(Color.FromRgb(247, 244, 237));
            this.Content = _funcEditor;
            // The file is decoded as GB2312 whatever its actual encoding, and the using block
            // closes it after one full read. A missing path throws from the constructor.
            Encoding encode = Encoding.GetEncoding("GB2312");
            using (StreamReader sr = new StreamReader(pypath, encode))
            {
                _funcEditor.Text = sr.ReadToEnd();
            }
            _funcEditor.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, "indexstore", "all", Path.GetFileNameWithoutExtension(pypath), "imglast");
            };
        }
    }
}
