/*
 * Shows a source file in a read-only AvalonEdit editor with line numbers, and reports an action
 * tagged with the file name every time the editor gets a left mouse press.
 */
using Weldalio.Sdk;
using Weldalio.Context.Misc;
using ICSharpCode.AvalonEdit.Highlighting;
using System;
using System.IO;
using System.Text;
using System.Windows.Controls;
using Path = System.IO.Path;

namespace Weldalio.Widgets
{
    public class OringinCodeView : UserControl
    {
        private ICSharpCode.AvalonEdit.TextEditor _funcEditor;

        public OringinCodeView(String pypath)
        {

            if (_funcEditor == null) _funcEditor = new ICSharpCode.AvalonEdit.TextEditor();

            _funcEditor.ShowLineNumbers = true;
            _funcEditor.IsReadOnly = true;

            this.Content = _funcEditor;
            // The whole file is read with Encoding.Default when the view is constructed, so a
            // missing path throws from the constructor.
            _funcEditor.Text = File.ReadAllText(pypath, Encoding.Default);
            _funcEditor.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                // The report uses the file name without its extension, so "a/b/x.py" is reported
                // as "x".
                WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, "indexstore", "all", Path.GetFileNameWithoutExtension(pypath), "imglast");
            };
            
           
        }
 


    }
}
