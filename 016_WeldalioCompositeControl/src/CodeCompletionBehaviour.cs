/*
 * Adds function-name code completion and hover help to an AvalonEdit editor. It draws on a
 * function list that is loaded once into two static caches shared by every instance. Typing a word
 * fills a fresh completion window with cached entries, ranked by how the typed text matches each
 * name; choosing one writes the name back, with "()" for bracket functions. Hovering a word, or
 * inserting text that holds exactly one "(", looks the name up in the function models and shows a
 * tooltip with the function's description or, inside parentheses, its parameter description.
 * Edits, caret moves and resizes close the tooltip or the window so neither outlives its context.
 */
using CefSharp.Wpf.HwndHost;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.Util;
using CompletionItemViewModel = Weldalio.DataVisualization.Component.CompletionItemViewModel;
using MouseHoverTooTipViewModel = Weldalio.DataVisualization.Component.MouseHoverTooTipViewModel;
using MouseHoverToolTipControl = Weldalio.DataVisualization.Component.MouseHoverToolTipControl;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Rendering;
using Microsoft.Xaml.Behaviors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// Hooks the editor's events in OnAttached and unhooks the same set in OnDetaching; the tooltip
    /// and the last completion window belong to each instance, while both caches are static.
    /// </summary>
    public class CodeCompletionBehaviour : Behavior<TextEditor>
    {
        /// <summary>
        /// Keyed by function name, so a later entry with the same name replaces the earlier one.
        /// Its MyCompletionData objects are shared by every editor, so each completion query
        /// overwrites their Priority.
        /// </summary>
        private static readonly Dictionary<string, MyCompletionData> _completionDataDictionary =
            new Dictionary<string, MyCompletionData>();

        /// <summary>
        /// Replaced as a whole once loading succeeds; until then hover lookups find nothing.
        /// </summary>
        private static List<FuncModel> _funcModels = new List<FuncModel>();
        private readonly ToolTip _mouseHoverTooTip;
        /// <summary>
        /// Only the most recent window is tracked, which is why TextAreaTextEntered closes it
        /// before building a new one.
        /// </summary>
        private CompletionWindow _lastCompletionWindow;

        public CodeCompletionBehaviour()
        {
            this._mouseHoverTooTip = new ToolTip() { MaxWidth = 350, BorderThickness = new Thickness(0), Padding = new Thickness(0) };

            // Loading is queued only while the shared cache is empty, at ApplicationIdle priority,
            // so it waits until the dispatcher has no other pending work.
            if (_completionDataDictionary.Count == 0)
            {
                this.Dispatcher.InvokeAsync(async () =>
                {
                    await InitCompletionCacheAsync();
                }, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            }
        }

        /// <summary>
        /// Every handler added here is removed in OnDetaching; the document handlers bind to the
        /// Document present at attach time.
        /// </summary>
        protected override void OnAttached()
        {
            this.AssociatedObject.TextArea.TextEntering += TextAreaTextEntering;
            this.AssociatedObject.TextArea.TextEntered += TextAreaTextEntered;
            this.AssociatedObject.TextArea.SizeChanged += TextArea_SizeChanged;
            this.AssociatedObject.KeyUp += AssociatedObject_KeyUp;
            this.AssociatedObject.MouseHover += AssociatedObject_MouseHover;
            this.AssociatedObject.MouseHoverStopped += AssociatedObject_MouseHoverStopped;
            this.AssociatedObject.Document.Changing += Document_Changing;
            this.AssociatedObject.Document.Changed += Document_Changed;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.TextArea.TextEntering -= TextAreaTextEntering;
            this.AssociatedObject.TextArea.TextEntered -= TextAreaTextEntered;
            this.AssociatedObject.TextArea.SizeChanged -= TextArea_SizeChanged;
            this.AssociatedObject.KeyUp -= AssociatedObject_KeyUp;
            this.AssociatedObject.MouseHover -= AssociatedObject_MouseHover;
            this.AssociatedObject.MouseHoverStopped -= AssociatedObject_MouseHoverStopped;
            this.AssociatedObject.Document.Changing -= Document_Changing;
            this.AssociatedObject.Document.Changed -= Document_Changed;
        }

        /// <summary>
        /// Keyboard navigation closes the tip once it no longer describes what the caret is on.
        /// </summary>
        private void AssociatedObject_KeyUp(object sender, KeyEventArgs e)
        {
            if (this._mouseHoverTooTip != null)
            {
                if (this._mouseHoverTooTip.IsOpen)
                {
                    //补全代码上下翻选的时候关闭悬浮指标提示框
                    if (e.Key == Key.Up || e.Key == Key.Down)
                    {
                        this._mouseHoverTooTip.IsOpen = false;
                    }
                    if (e.Key == Key.Left || e.Key == Key.Right)
                    {
                        // Takes the word around the character before the caret. The tip closes
                        // once the caret moves onto a different word; the word is upper-cased, as
                        // on hover, before the case-sensitive comparison with the stored name.
                        int index = this.AssociatedObject.TextArea.Caret.Offset - 1;
                        string line = this.AssociatedObject.Text;
                        // GetLocation scans outward from index without testing index itself, so
                        // start and end bound the word that holds the character just left of the
                        // caret.
                        int start = GetLocation(index, line, 0);
                        int end = GetLocation(index, line, 1);

                        // With the caret at offset 0, index is -1, both calls return 0, and no
                        // comparison is made.
                        if (end > start)
                        {
                            string funcName = this.AssociatedObject.Document.GetText(start, end - start).ToUpper();
                            if (this._mouseHoverTooTip.Content is MouseHoverToolTipControl mouseToolControl &&
                               mouseToolControl.DataContext is MouseHoverTooTipViewModel viewModel && viewModel.FuncName != funcName)
                            {
                                this._mouseHoverTooTip.IsOpen = false;
                            }
                        }
                    }
                }
            }
        }

        private void TextArea_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.CloseCompletionWindow();
        }

        /// <summary>
        /// Unlike CloseHoverTip, this clears Content even when the tip is already closed.
        /// </summary>
        private void AssociatedObject_MouseHoverStopped(object sender, MouseEventArgs e)
        {
            this._mouseHoverTooTip.IsOpen = false;
            this._mouseHoverTooTip.Content = null;
        }       

        /// <summary>
        /// Maps the pointer to a document offset, extracts the word under it and asks ShowHoverTip
        /// about it; if that word names no function, it tries the function whose parentheses
        /// enclose the word.
        /// </summary>
        private void AssociatedObject_MouseHover(object sender, MouseEventArgs e)
        {
            if (sender is TextEditor textEditor)
            {
                Point currentPoint = e.GetPosition(textEditor);
                TextViewPosition? textViewPos = textEditor.GetPositionFromPoint(currentPoint);

                if (textViewPos != null && textViewPos.HasValue)
                {
                    TextViewPosition textViewPosition = textViewPos.GetValueOrDefault();
                    TextLocation location = textViewPosition.Location;
                    int index = textEditor.Document.GetOffset(location);

                    //start是单词起始位置
                    //end是单词结束位置

                    if (index == textEditor.Document.TextLength)
                    {
                        return;
                    }

                    string curText = textEditor.Document.GetText(index, 1);
                    if (curText.Length > 0)
                    {
                        // A lookup starts only when a letter or digit is under the pointer; once
                        // it does, underscores still extend the word.
                        if (!char.IsLetterOrDigit(curText[0]))
                        {
                            return;
                        }
                    }

                    // Example: in "ABC DEF" with the pointer on 'E' (index 5), the start scan
                    // stops at the space and gives 4, and the end scan runs off the text and gives
                    // 7, so the word is "DEF".
                    int start = this.GetLocation(index, textEditor.Text, 0);
                    int end = this.GetLocation(index, textEditor.Text, 1);

                    if (end > start)
                    {
                        // Upper-cased because ShowHoverTip compares names with case-sensitive
                        // equality.
                        string hoverText = textEditor.Document.GetText(start, end - start).ToUpper();

                        bool result = this.ShowHoverTip(hoverText, textEditor, textViewPosition.Line, currentPoint, false);

                        if (result == false)
                        {
                            // Example with "MA(CLOSE,5)" and the pointer on CLOSE: start is 3, the
                            // backward search finds '(' at 2 and the forward search finds ')' at
                            // 10; the word before the '(' is "MA", so MA's parameter description
                            // is shown.
                            int startIndex = this.GetNearestSymbolIndex(textEditor.Text, start, '(', 0, ')');
                            int endIndex = this.GetNearestSymbolIndex(textEditor.Text, start, ')', 1, '(', true);

                            // start > startIndex requires the hovered word to lie after the '('
                            // rather than be the function name itself.
                            if (startIndex != -1 && start > startIndex && endIndex != -1)
                            {
                                int pos = this.GetLocation(startIndex, textEditor.Text, 0);
                                string newHoverText = textEditor.Document.GetText(pos, startIndex - pos).ToUpper();
                                this.ShowHoverTip(newHoverText, textEditor, textViewPosition.Line, currentPoint, true);
                            }
                        }
                    }
                }
            }
        }        

        /// <summary>
        /// Closes the hover tip as soon as typing begins, but only when no earlier handler has
        /// claimed the input and the default input handler is active.
        /// </summary>
        private void TextAreaTextEntering(object sender, TextCompositionEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }
            TextArea textArea = this.AssociatedObject.TextArea;
            if (textArea.ActiveInputHandler != textArea.DefaultInputHandler)
            {
                return;
            }
            this.CloseHoverTip();
        }

        /// <summary>
        /// Runs after each typed composition: it measures the word ending at the caret and, if any
        /// cached name matches it, shows a new completion window over that word.
        /// </summary>
        private void TextAreaTextEntered(object sender, TextCompositionEventArgs compositionEventArgs)
        {
            try
            {
                if (string.IsNullOrEmpty(compositionEventArgs.Text))
                {
                    return;
                }

                var textArea = sender as TextArea;

                int end = textArea.Caret.Offset;
                int start = this.GetLocation(end, textArea.Document.Text, 0);
                // When the character just typed is not a word character, the backward scan stops
                // on it and returns end, so start falls back to one character before the caret.
                if (start >= end)
                {
                    start = end - 1;
                }
                // A non-word character pushes start past end, so no window opens for it; a "("
                // also gets a ")" inserted at the new start offset, and the caret moves forward by
                // one.
                if (!char.IsLetterOrDigit(compositionEventArgs.Text[0]))
                {
                    start = end + 1;

                    if (compositionEventArgs.Text[0] == '(')
                    {
                        textArea.Document.Insert(start, ")");
                        textArea.Caret.Offset += 1;
                    }
                }

                // Example: typing "A" after an "M" at the start of the document gives end 2, start
                // 0 and the query "MA".
                if (end > start)
                {
                    // The open window is closed first because only the last one is tracked; the
                    // new window's list is filled before it is shown.
                    this.CloseCompletionWindow();
                    CompletionWindow window = this.GetCompletionWindow();
                    bool find = this.FillTheCompletionData(textArea.Document.GetText(start, end - start),
                        window.CompletionList.CompletionData);

                    if (find)
                    {
                        this.ShowCompletionWindow(window);
                        // StartOffset is set here, before the queued Show runs, so the window's
                        // range covers the typed prefix and the chosen text replaces it.
                        window.StartOffset = start;
                    }
                    else
                    {
                        this.CloseCompletionWindow();
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        private void Document_Changing(object sender, DocumentChangeEventArgs e)
        {
            var textDocument = sender as TextDocument;
            if (string.IsNullOrEmpty(textDocument.Text))
            {
                return;
            }

            int len = e.InsertionLength;
            int len2 = e.RemovalLength;
        }

        /// <summary>
        /// 文档发生变化（输入have时，输入h时文档开始变更，无法获取全部字符串）。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Document_Changed(object sender, DocumentChangeEventArgs e)
        {
            var textDocument = sender as TextDocument;

            // Every edit closes the hover tip; only an insertion that holds exactly one "("
            // reopens it further down.
            this.CloseHoverTip();

            if (string.IsNullOrEmpty(textDocument.Text))
            {
                this.CloseCompletionWindow();
                return;
            }

            // Equal lengths include an edit that replaces characters one for one, which is not
            // treated as new input.
            if (e.InsertionLength == e.RemovalLength)
            {
                return;
            }

            // An insertion spanning the whole document while the editor lacks keyboard focus is
            // taken as text set from code and ignored.
            if (e.InsertionLength == textDocument.TextLength && !this.AssociatedObject.IsKeyboardFocusWithin)
            {
                ///change by text
                return;
            }

            ///输入条件过滤，提示窗口筛选由代码补全来做
            if (e.InsertionLength > 0)
            {
                string input = e.InsertedText.Text;

                // Insertions that carry ";" or a line break are ignored.
                if (input.Contains(";") || input.Contains("\n"))
                {
                    return;
                }

                // Example: choosing the bracket function "MA" from the completion list inserts
                // "MA()"; the text before the "(" is "MA", which reaches ShowHoverTip as inserted,
                // without upper-casing.
                if (input.Count(f => f.Equals('(')) == 1)
                {
                    int index = input.IndexOf('(');
                    input = input.Substring(0, index);

                    // For an inserted "(" or an insertion ending in "()", the caret steps back one
                    // character; the Offset > 0 test keeps it from going negative.
                    if (this.AssociatedObject.TextArea.Caret.Offset > 0 &&
                        (e.InsertedText.Text == "(" || e.InsertedText.Text.EndsWith("()")))
                    {
                        this.AssociatedObject.TextArea.Caret.Offset -= 1;
                    }
                    // The tip is anchored at the bottom of the line that holds the end of the
                    // insertion.
                    TextViewPosition textViewPosition = new TextViewPosition(textDocument.GetLocation(e.Offset + e.InsertionLength));
                    Point currentPoint =
                        this.AssociatedObject.TextArea.TextView.GetVisualPosition(textViewPosition, VisualYPosition.LineBottom);
                    this.ShowHoverTip(input, this.AssociatedObject,
                        textViewPosition.Line, currentPoint, false);
                }
            }
        }

        /// <summary>
        /// _lastCompletionWindow stays set; a window that is already closed is skipped on the next
        /// call.
        /// </summary>
        private void CloseCompletionWindow()
        {
            if (this._lastCompletionWindow != null)
            {
                if (!this._lastCompletionWindow.IsClosed)
                {
                    this._lastCompletionWindow.Close();
                }
            }
        }

        /// <summary>
        /// Also clears Content, so the tooltip holds no control until ShowHoverTip builds a new
        /// one.
        /// </summary>
        private void CloseHoverTip()
        {
            if (this._mouseHoverTooTip != null)
            {
                if (this._mouseHoverTooTip.IsOpen)
                {
                    this._mouseHoverTooTip.IsOpen = false;
                    this._mouseHoverTooTip.Content = null;
                }
            }
        }

        /// <summary>
        /// 只会显示当前函数的悬浮提示，如果是参数则只显示参数说明，参数悬浮内容只可能在函数上。
        /// </summary>
        /// <param name="hoverText"></param>
        /// <param name="textEditor"></param>
        /// <param name="lineNumber"></param>
        /// <param name="currentPoint"></param>
        /// <returns></returns>
        private bool ShowHoverTip(string hoverText, TextEditor textEditor, int lineNumber, Point currentPoint, bool showParamDefine)
        {
            // Exact case-sensitive match on Name. It returns false while the models are not loaded
            // or no name matches, which MouseHover uses to try the enclosing function instead.
            var func = _funcModels.FirstOrDefault(f => f.Name == hoverText);
            if (func == null)
            {
                return false;
            }

            // A new view model and control are built on every call rather than reusing the
            // previous content.
            var viewModel = new MouseHoverTooTipViewModel();
            viewModel.FuncName = func.Name;
            viewModel.FuncDisplayName = func.FuncDefine;
            viewModel.ShortBrief = func.ShortDefine;

            //在参数上，最好显示参数的说明
            if (showParamDefine)
            {
                viewModel.Instruction = func.ParamDesp;
                viewModel.IsParam = true;
            }
            else
            {
                //悬浮在函数上，显示函数说明
                viewModel.Instruction = func.Instruction;
                viewModel.IsParam = false;
            }

            var customCtrl = new MouseHoverToolTipControl(viewModel);

            this._mouseHoverTooTip.PlacementTarget = textEditor;
            this._mouseHoverTooTip.Placement = PlacementMode.RelativePoint;
            this._mouseHoverTooTip.VerticalOffset = lineNumber * this.AssociatedObject.TextArea.TextView.DefaultLineHeight - textEditor.VerticalOffset;
            this._mouseHoverTooTip.HorizontalOffset = currentPoint.X;
            this._mouseHoverTooTip.Content = customCtrl;
            this._mouseHoverTooTip.IsOpen = true;
            return true;
        }

        /// <summary>
        /// Searches from location for symbol, backward when direction is 0 and forward when it is
        /// 1, and returns its index or -1. Backward, each pairSymbol met first raises a count that
        /// the next symbol lowers, so nested brackets are skipped unless isSkip is set. Forward,
        /// pairSymbol characters are passed over. Reaching a CRLF line break gives -1, so for CRLF
        /// text the search stays on the current line.
        /// </summary>
        private int GetNearestSymbolIndex(string text, int location, char symbol, int direction, char pairSymbol, bool isSkip = false)
        {
            if (string.IsNullOrEmpty(text))
            {
                return -1;
            }

            if (text.Length == 0)
            {
                return -1;
            }

            if (text.Length < location || location < 0)
            {
                return -1;
            }

            if (direction == 0)
            {
                int count = 0;

                // Example: in "F(G(X),Y)" starting from the 'Y' at 7, the ')' at 5 and the '(' at
                // 3 cancel out, so the '(' at 1 is returned.
                for (int i = location; i >= 0; i--)
                {
                    if (!isSkip && text[i] == pairSymbol)
                    {
                        count++;
                    }
                    else if (text[i] == symbol)
                    {
                        if (count > 0)
                        {
                            count--;
                        }
                        else
                        {
                            return i;
                        }
                    }
                    else if (text[i] == '\n')
                    {
                        if (i - 1 >= 0)
                        {
                            if (text[i - 1] == '\r')
                            {
                                return -1;
                            }
                        }
                    }
                }
            }
            else if (direction == 1)
            {
                for (int i = location; i < text.Length; i++)
                {
                    if (isSkip || text[i] != pairSymbol)
                    {
                        if (text[i] == symbol)
                        {
                            return i;
                        }
                        else if (text[i] == '\r')
                        {
                            if (i + 1 < text.Length)
                            {
                                if (text[i + 1] == '\n')
                                {
                                    return -1;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                return -1;
            }

            return -1;
        }

        /// <summary>
        /// Appends every cached entry whose key matches str, ranked, and reports whether any
        /// matched. Example: for "MA", a key "MA" gets priority 1, "MACD" gets 0.9, and a key that
        /// merely contains "MA" gets 0.5; the list is ordered by priority descending, then by Text.
        /// </summary>
        private bool FillTheCompletionData(string str, IList<ICompletionData> completionDatas)
        {
            bool findCompletionData = false;
            str = str.ToUpper();
            var tmpList = new List<MyCompletionData>();
            foreach (var d in _completionDataDictionary)
            {
                // The tests run in order and continue on a hit, so each entry is added at most
                // once, in its highest tier; the Contains test is case-sensitive against the
                // upper-cased str.
                if (d.Key.Equals(str, StringComparison.OrdinalIgnoreCase))
                {
                    findCompletionData = true;
                    // Priority is written on the shared cached object, so it reflects only the
                    // most recent query.
                    d.Value.Priority = 1;
                    tmpList.Add(d.Value);
                    continue;
                }
                else if (d.Key.StartsWith(str, StringComparison.OrdinalIgnoreCase))
                {
                    findCompletionData = true;
                    d.Value.Priority = 0.9;
                    tmpList.Add(d.Value);
                    continue;
                }
                else if (d.Key.Contains(str))
                {
                    findCompletionData = true;
                    d.Value.Priority = 0.5;
                    tmpList.Add(d.Value);
                    continue;
                }
            }

            var bestList = from f in tmpList orderby f.Priority descending, f.Text select f;
            foreach (var data in bestList)
            {
                completionDatas.Add(data);
            }

            return findCompletionData;
        }

        /// <summary>
        /// Builds a new themed completion window for the editor's text area and records it as the
        /// last window; the caller fills and shows it.
        /// </summary>
        private CompletionWindow GetCompletionWindow()
        {
            var completionWindow = new CompletionWindow(this.AssociatedObject.TextArea)
            {
                CloseAutomatically = true,  
                AllowsTransparency = true,
                SizeToContent = SizeToContent.Height,
                Width = 350,
            };

            completionWindow.Closing += CompletionWindow_Closing;
            // SetResourceReference makes the brushes follow later changes to the F3 and C1
            // resources, as a DynamicResource would.
            completionWindow.SetResourceReference(CompletionWindow.BackgroundProperty, BrushKeys.F3);
            completionWindow.SetResourceReference(CompletionWindow.ForegroundProperty, BrushKeys.C1);

            completionWindow.CompletionList.ListBox.BorderThickness = new Thickness(0);

            if (completionWindow.CompletionItemToolTipScrollerViewer != null)
            {
                completionWindow.CompletionItemToolTipScrollerViewer.SetResourceReference(CompletionWindow.BackgroundProperty, BrushKeys.F3);
                completionWindow.CompletionItemToolTipScrollerViewer.SetResourceReference(CompletionWindow.ForegroundProperty, BrushKeys.C1);
            }

            var scrollViewerStyle = Application.Current.Resources["DiyScrollViewer"] as Style;
            // Registering the style under the ScrollViewer type key makes it the implicit style
            // for scroll viewers inside this window.
            completionWindow.Resources.Add(typeof(ScrollViewer), scrollViewerStyle);


            this._lastCompletionWindow = completionWindow;
            return completionWindow;
        }

        /// <summary>
        /// Unsubscribes itself and clears the window's data list when the window closes.
        /// </summary>
        private void CompletionWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var window = sender as CompletionWindow;
            window.Closing -= CompletionWindow_Closing;
            window.CompletionList.CompletionData.Clear();
        }

        /// <summary>
        /// Show is queued on the dispatcher at Normal priority and skipped if the window closed
        /// before it runs; this lets TextAreaTextEntered set StartOffset first.
        /// </summary>
        private void ShowCompletionWindow(CompletionWindow window)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!window.IsClosed)
                {
                    window.Show();
                }
            }), System.Windows.Threading.DispatcherPriority.Normal);
        }

        /// <summary>
        /// Finds a word boundary near offset, where word characters are letters, digits and '_'.
        /// Direction 0 scans left from offset - 1 and returns the index after the first non-word
        /// character, or 0 at the start of the text. Direction 1 scans right from offset + 1 and
        /// returns the first non-word index, or the text length. The character at offset is never
        /// tested; a negative offset, empty text or any other direction gives 0.
        /// </summary>
        private int GetLocation(int offset, string line, int direction)
        {
            if (offset < 0)
            {
                return 0;
            }

            if (string.IsNullOrEmpty(line))
            {
                return 0;
            }

            if (direction == 0)
            {
                while ((--offset) >= 0)
                {
                    if (!(char.IsLetterOrDigit(line[offset]) || line[offset] == '_'))
                    {
                        return offset + 1;
                    }
                }
            }
            else if (direction == 1)
            {
                int len = line.Length;
                while ((++offset) < len)
                {
                    if (!(char.IsLetterOrDigit(line[offset]) || line[offset] == '_'))
                    {
                        return offset;
                    }
                }
                return line.Length;
            }

            return 0;
        }

        /// <summary>
        /// Reads the function list on a thread-pool thread, then builds the completion entries and
        /// stores the models.
        /// </summary>
        private static async Task InitCompletionCacheAsync()
        {
            try
            {
                var funcList = await Task.Run(() => IndicatorFileManager.GetSystemFunInfoList());

                foreach (var f in funcList)
                {
                    // Functions with no name get no completion entry but remain in _funcModels.
                    if (!string.IsNullOrEmpty(f.Name))
                    {
                        var completion = new MyCompletionData(f.Name, 0, f.Category, f.ShortDefine, f.IsBracketFunction)
                        {
                            Description = IndicatorFileManager.GetComposedFullDesp(f)
                        };

                        _completionDataDictionary[f.Name] = completion;
                    }
                }

                // Assigned after the dictionary is built; if an exception is thrown, it is logged
                // and _funcModels is not replaced.
                _funcModels = funcList;
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, nameof(InitCompletionCacheAsync), "");
            }
        }
    }

    /// <summary>
    /// Completion entry for one function: Content is a prebuilt list item view, Image is one of two
    /// icons, and Complete writes the name back.
    /// </summary>
    public class MyCompletionData : ICompletionData
    {
        private readonly CompletionListBoxItem _completionListBoxItem = null;
        private readonly string _category = "";
        private const string COLOR_STR_CATEGORY = "线形和颜色";
        /// <summary>
        /// Zero means a plain name; any other value makes Complete append "()".
        /// </summary>
        private int _isBracketFunction;

        private readonly Weldalio.UI.Controls.WeldalioIcon _functionIcon = new Weldalio.UI.Controls.WeldalioIcon("GeometryGroup.Formula")
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            IsEnabled = false,
            Width = 12,
            Height = 12,
        };

        private readonly Weldalio.UI.Controls.WeldalioIcon _colorIcon = new Weldalio.UI.Controls.WeldalioIcon("GeometryGroup.BlockLinkScrollColor")
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            IsEnabled = false,
            Width = 12,
            Height = 12,
        };

        /// <summary>
        /// A single holder reused on every read of Image, which sets its Content each time.
        /// </summary>
        private UserControl _image = new UserControl();

        public MyCompletionData(string text, double priority, string category, string shortDefine, int isBracketFunction)
        {
            Text = text;
            Priority = priority;
            _category = category;

            this._completionListBoxItem = new CompletionListBoxItem(new CompletionItemViewModel(text, category, shortDefine));
            this._isBracketFunction = isBracketFunction;
        }

        public System.Windows.Controls.UserControl Image
        {
            get
            {
                // Entries whose category equals COLOR_STR_CATEGORY get the color icon; all others
                // get the formula icon.
                if (_category == COLOR_STR_CATEGORY)
                {
                    _image.Content = _colorIcon;
                }
                else
                {
                    _image.Content = _functionIcon;
                }

                return _image;
            }
        }

        public string Text
        {
            get;
            private set;
        }

        private string GetCompletionText()
        {
            if (_isBracketFunction == 0)
            {
                return Text;
            }

            return Text + "()";
        }

        public object Content
        {
            get
            {
                return _completionListBoxItem;
            }
        }

        public object Description
        {
            get;
            set;
        }

        /// <summary>
        /// Set by FillTheCompletionData on each query: 1 for an exact name, 0.9 for a prefix and
        /// 0.5 for containment.
        /// </summary>
        public double Priority { get; set; }


        /// <summary>
        /// Replaces the segment the window covers, which starts at the typed prefix, with the name
        /// or the name plus "()". Example: with "MA" typed and the bracket function MACD chosen,
        /// "MA" becomes "MACD()".
        /// </summary>
        public void Complete(ICSharpCode.AvalonEdit.Editing.TextArea textArea, ICSharpCode.AvalonEdit.Document.ISegment completionSegment, EventArgs insertionRequestEventArgs)
        {
            textArea.Document.Replace(completionSegment, GetCompletionText());
        }
    }
}
