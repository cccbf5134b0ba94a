/*
 * Attaches function-name completion and hover help to an AvalonEdit text editor. Typing, deleting,
 * and caret or mouse movement all start with the same step: GetLocation finds the run of letters,
 * digits and underscores around an offset. That word is then used in one of two ways. It can
 * filter the shared function list into a fresh completion window, or it can be looked up to fill
 * one reusable tooltip. The function list and completion items are static, so all attached editors
 * share them, and they are rebuilt on each attach. Only the last completion window is tracked, so
 * each filter step closes it before building the next one, and the window is shown later through
 * the dispatcher.
 */
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.CodeCompletion;
using Microsoft.Xaml.Behaviors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.UI;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Rendering;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization.Component
{
    public class CodeCompletionBehaviour : Behavior<TextEditor>
    {
        /// <summary>
        /// Created once in the constructor and reused; each hover or insertion only swaps its
        /// Content and placement.
        /// </summary>
        private readonly ToolTip _mouseHoverTooTip;//鼠标悬停的提示框
        /// <summary>
        /// Keyed by function name and static, so every instance shares it and each attach rewrites
        /// entries of the same name. The same MyCompletionData objects go into every completion
        /// window, and filtering overwrites their Priority in place.
        /// </summary>
        private static readonly Dictionary<string, MyCompletionData> _completionDataDictionary = new Dictionary<string, MyCompletionData>();
        /// <summary>
        /// Set by GetCompletionWindow so the next filter step, a resize or an empty document can
        /// close the window still on screen.
        /// </summary>
        private CompletionWindow _lastCompletionWindow; //弹出的补全窗口
        /// <summary>
        /// Full function records used for hover lookup; replaced as a whole by InitCompletionCache.
        /// </summary>
        private static List<Weldalio.Sdk.FuncModel> _funcModels = new List<Weldalio.Sdk.FuncModel>();
        #region Public Methods        

        /// <summary>
        /// Hooks text-area, editor and document events, then loads the function cache; OnDetaching
        /// removes the same handlers.
        /// </summary>
        protected override void OnAttached()
        {
            this.AssociatedObject.TextArea.TextEntering += TextAreaTextEntering;//输入前关闭悬停提示
            this.AssociatedObject.TextArea.TextEntered += TextAreaTextEntered;//输入字母的提示
            this.AssociatedObject.TextArea.SizeChanged += TextArea_SizeChanged; ;//尺寸改变时关闭补全窗口
            this.AssociatedObject.KeyUp += AssociatedObject_KeyUp; //按键弹起的时候
            this.AssociatedObject.MouseHover += AssociatedObject_MouseHover;//文字上面悬停
            this.AssociatedObject.MouseHoverStopped += AssociatedObject_MouseHoverStopped;//悬停停止
            this.AssociatedObject.Document.Changing += Document_Changing;
            this.AssociatedObject.Document.Changed += Document_Changed;
            InitCompletionCache();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.TextArea.TextEntering -= TextAreaTextEntering;//输入前关闭悬停提示
            this.AssociatedObject.TextArea.TextEntered -= TextAreaTextEntered;//输入字母的提示
            this.AssociatedObject.TextArea.SizeChanged -= TextArea_SizeChanged; ;//尺寸改变时关闭补全窗口
            this.AssociatedObject.KeyUp -= AssociatedObject_KeyUp; //按键弹起的时候
            this.AssociatedObject.MouseHover -= AssociatedObject_MouseHover;//文字上面悬停
            this.AssociatedObject.MouseHoverStopped -= AssociatedObject_MouseHoverStopped;//悬停停止
            this.AssociatedObject.Document.Changing -= Document_Changing;
            this.AssociatedObject.Document.Changed -= Document_Changed;
        }

        #endregion
        /// <summary>
        /// 按键弹起的时候判断是否要关闭悬停提示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssociatedObject_KeyUp(object sender, KeyEventArgs e)
        {
            // Acts only while a hover tip is shown. Vertical movement always hides it, and
            // horizontal movement hides it only when the caret leaves the word the tip describes.
            if (_mouseHoverTooTip != null && _mouseHoverTooTip.IsOpen)
            {
                if (e.Key == Key.Up || e.Key == Key.Down)
                {
                    _mouseHoverTooTip.IsOpen = false;
                }
                if (e.Key == Key.Left || e.Key == Key.Right)
                {
                    // The character just before the caret decides the word: the left scan starts
                    // from it and the right scan from the caret. Example: text "MA(C" with the
                    // caret at 2 gives offset 1, start 0, end 2, word "MA".
                    int offset = this.AssociatedObject.TextArea.Caret.Offset - 1;
                    var text = this.AssociatedObject.Text;
                    var lastLocation = GetLocation(offset, text, 0);
                    var nextLocation = GetLocation(offset, text, 1);
                    if (nextLocation > lastLocation)
                    {
                        var hoverText = this.AssociatedObject.Document.GetText(lastLocation, nextLocation - lastLocation);
                        if (_mouseHoverTooTip.Content is MouseHoverToolTipControl mouseHoverToolTipControl)
                        {
                            if (mouseHoverToolTipControl.DataContext is MouseHoverTooTipViewModel viewModel)
                            {
                                // Upper-cased here, as on hover, before the case-sensitive
                                // comparison.
                                if (hoverText.ToUpper() != viewModel.FuncName)
                                {
                                    _mouseHoverTooTip.IsOpen = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void TextArea_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CloseCompletionWindow();
        }

        /// <summary>
        /// Unlike CloseHoverTip, this hides and clears the tip without checking whether it was
        /// open.
        /// </summary>
        private void AssociatedObject_MouseHoverStopped(object sender, MouseEventArgs e)
        {
            _mouseHoverTooTip.IsOpen = false;
            _mouseHoverTooTip.Content = null;
        }

        private void AssociatedObject_MouseHover(object sender, MouseEventArgs e)
        {
            if (sender is TextEditor textEditor)
            {
                // The pointer is mapped to a document position; no value means the pointer is not
                // over text.
                var currentPoint = e.GetPosition(textEditor);
                var textViewPosition = textEditor.GetPositionFromPoint(currentPoint);
                if (textViewPosition.HasValue)
                {
                    var textLocation = textViewPosition.Value.Location;
                    var offset = textEditor.Document.GetOffset(textLocation);
                    if (offset == textEditor.Document.TextLength)//以防文字输入到末尾的地方移动
                        return;
                    var indexChar = textEditor.Document.GetText(offset, 1);
                    if (indexChar.Length > 0 && !char.IsLetterOrDigit(indexChar[0]))//光标根本不再文字内
                        return;
                    // The hovered character lies inside [start, end). Example: in "MA(CLOSE,5)"
                    // with the pointer on 'L' (offset 4), the left scan stops at '(' and gives 3,
                    // and the right scan stops at ',' and gives 8, so the word is CLOSE.
                    int start = GetLocation(offset, textEditor.Text, 0);
                    int end = GetLocation(offset, textEditor.Text, 1);
                    if (end > start)//如果结尾比起始位置大才算正常
                    {
                        var hoverText = textEditor.Document.GetText(start, end - start).ToUpper();
                        // If the word is not a function name, fall back to the function whose
                        // argument list holds it and show that function's parameter description.
                        if (!ShowHoverTip(hoverText, textEditor, textViewPosition.Value.Line, currentPoint))
                        {
                            // The left search for '(' counts ')' so closed inner calls are passed
                            // over, and the right search takes the first ')' on the line. In
                            // "MA(CLOSE,5)" from start 3 they give 2 and 10, and the word before
                            // index 2 is MA.
                            var dataParentheticalIndex = GetNearestSymbolIndex(textEditor.Text, start, '(', 0, ')', false);
                            var parenthesesRightIndex = GetNearestSymbolIndex(textEditor.Text, start, ')', 1, '(', true);
                            if (dataParentheticalIndex != -1 && start > dataParentheticalIndex
                                                             && parenthesesRightIndex != -1)
                            {
                                var dataStart = GetLocation(dataParentheticalIndex, textEditor.Text, 0);
                                var dataHoverText = textEditor.Document.GetText(dataStart, dataParentheticalIndex - dataStart).ToUpper();
                                ShowHoverTip(dataHoverText, textEditor, textViewPosition.Value.Line, currentPoint, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hides the hover tip just before typed text goes in, unless an earlier handler already
        /// consumed the input.
        /// </summary>
        private void TextAreaTextEntering(object sender, TextCompositionEventArgs e)
        {
            if (e.Handled)
                return;
            TextArea textArea = this.AssociatedObject.TextArea;
            // 补全窗口可以显示的时候，不处理输入
            if (textArea.ActiveInputHandler != textArea.DefaultInputHandler)
                return;
            CloseHoverTip();//关闭悬停的提示,鼠标输入的时候
        }
        /// <summary>
        /// 输入文字的时候判断是否要弹出补全框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="compositionEventArgs"></param>
        private void TextAreaTextEntered(object sender, TextCompositionEventArgs compositionEventArgs)
        {
            // TextEntered runs after the text is in the document, so the caret is already past the
            // typed characters.
            if (string.IsNullOrEmpty(compositionEventArgs.Text)) return;
            TextArea textArea = sender as TextArea;
            int offset = textArea.Caret.Offset;
            // The filter starts at the beginning of the word that ends at the caret. If no word
            // character precedes the caret, start equals offset, so it is pulled back one to take
            // in the last typed character. At offset 0 that gives -1, which the later start >= 0
            // check rejects.
            int start = GetLocation(offset, textArea.Document.Text, 0);
            if (start >= offset)
            {
                start = offset - 1;
            }
            // Non-word input moves start past the caret, so offset > start fails and no list
            // opens. Typing "(" also inserts ")" at offset + 1 and steps the caret forward.
            if (!char.IsLetterOrDigit(compositionEventArgs.Text[0]))
            {
                start = offset + 1;
                if (compositionEventArgs.Text[0] == '(') //如果输入的是左括号的话,括号要补全
                {
                    textArea.Document.Insert(start, ")");
                    textArea.Caret.Offset++;
                }
            }
            // Example: typing 'A' after "M" at the start of the document gives offset 2, start 0
            // and the filter "MA".
            if (offset > start)
            {
                // The old window must close first, because GetCompletionWindow overwrites the only
                // reference to it.
                CloseCompletionWindow();
                CompletionWindow completionWindow = GetCompletionWindow();
                // Items are filled before showing. When nothing matches, the new window is never
                // shown, though it stays the tracked window.
                if (start >= 0 && FillTheCompletionData(textArea.Document.GetText(start, offset - start), completionWindow.CompletionList.CompletionData))
                {
                    ShowCompletionWindow(completionWindow);
                    // This is set after the call but before the deferred Show runs; committing an
                    // item replaces text from StartOffset to the caret.
                    completionWindow.StartOffset = start;  //补全行起始位置（显示起始位置）
                }
            }
        }

        private void Document_Changing(object sender, DocumentChangeEventArgs e)
        {
            // Changing fires before the edit, so Text and offsets still describe the old content.
            // Only pure deletions that leave some text open a list here.
            var document = sender as TextDocument;
            if (string.IsNullOrEmpty(document.Text)) return;
            if (e.InsertionLength == e.RemovalLength) return;
            if (e.RemovalLength > 0 && e.InsertionLength == 0)
            {
                //only filter removed, others by TextEntered show pptContent
                if (document.Text.Length > e.RemovalLength)
                {
                    // Reached only when some text will remain after the deletion. The word ending
                    // where the removal starts becomes the filter.
                    CloseCompletionWindow();
                    CompletionWindow completionWindow = GetCompletionWindow();
                    // The text before e.Offset is untouched by the removal, so its word is the
                    // filter that remains. Example: deleting the X of "MAX" gives end 2, start 0
                    // and filter "MA". Deleting all of "MAX" from "A MAX" gives end 2 and start 2,
                    // so no list opens.
                    var end = e.Offset;
                    int start = GetLocation(end, document.Text, 0);

                    if (end > start)
                    {
                        if (FillTheCompletionData(document.GetText(start, end - start),
                            completionWindow.CompletionList.CompletionData))
                        {
                            ShowCompletionWindow(completionWindow);
                            completionWindow.StartOffset = start; //补全行起始位置（显示起始位置）
                        }
                    }
                }
            }
        }


        private void Document_Changed(object sender, DocumentChangeEventArgs e)
        {
            var document = sender as TextDocument;
            CloseHoverTip();//文本内容改变的时候也让悬停的提示框关闭
            if (string.IsNullOrEmpty(document.Text))
            {
                CloseCompletionWindow();
                return;
            }

            // Equal lengths mean no net change in size, such as a same-length replacement; no tip
            // is shown for these.
            if (e.InsertionLength == e.RemovalLength) return;

            // When the insertion is the entire text and the editor lacks keyboard focus, the
            // change is skipped, so setting the whole text opens no tip.
            if (e.InsertionLength == document.TextLength && !AssociatedObject.IsKeyboardFocusWithin)
                return;

            if (e.InsertionLength > 0)
            {
                string insertionText = e.InsertedText.Text;
                var lParentheses = insertionText.Count(i => i.Equals('('));
                if (lParentheses == 1)//暂时增加一次只能输入一个括号
                {
                    var lParenthesesIndex = insertionText.IndexOf('(');
                    // The text before the bracket names the function. Example: "MAX()" from a
                    // completion yields "MAX", while a lone "(" yields an empty name.
                    insertionText = insertionText.Substring(0, lParenthesesIndex);
                    if (AssociatedObject.TextArea.Caret.Offset > 0 &&
                        (e.InsertedText.Text == "(" || e.InsertedText.Text.EndsWith("()")))
                    {
                        // For a lone "(" or text ending in "()", the caret moves back one place;
                        // after "MAX()" it lands between the brackets.
                        AssociatedObject.TextArea.Caret.Offset -= 1;
                    }
                    // The tip goes under the line holding the end of the insertion, at that
                    // position's visual X.
                    var textViewPosition = new TextViewPosition(document.GetLocation(e.Offset + e.InsertionLength));
                    //获得文本在控件中的位置
                    var currentPoint = AssociatedObject.TextArea.TextView.GetVisualPosition(textViewPosition, VisualYPosition.LineBottom);
                    ShowHoverTip(insertionText, AssociatedObject, textViewPosition.Line, currentPoint);
                }
            }
        }

        #region Private Methods
        private void CloseCompletionWindow()//关闭上一个补全窗口
        {
            if (_lastCompletionWindow != null && !_lastCompletionWindow.IsClosed)
                _lastCompletionWindow.Close();
        }


        /// <summary>
        /// Clearing Content drops the hosted control along with hiding the tip.
        /// </summary>
        private void CloseHoverTip()//关闭文本的悬停提示框
        {
            if (_mouseHoverTooTip != null && _mouseHoverTooTip.IsOpen)
            {
                _mouseHoverTooTip.IsOpen = false;
                _mouseHoverTooTip.Content = null;
            }
        }



        /// <summary>
        /// A width limit with no border or padding, so the hosted MouseHoverToolTipControl sets the
        /// look.
        /// </summary>
        public CodeCompletionBehaviour()
        {
            _mouseHoverTooTip = new ToolTip
            {
                MaxWidth = 350,
                BorderThickness = new Thickness(0),
                Padding = new Thickness(0)
            };
        }


        /// <summary>
        /// 获取提示框
        /// </summary>
        /// <param name="hoverText"></param>
        /// <param name="textEditor"></param>
        /// <param name="lineNumber"></param>
        /// <param name="currentPoint"></param>
        /// <param name="showParamDefine">为true的时候展示参数定义原型，为false的时候展示函数定义原型</param>
        /// <returns></returns>
        private bool ShowHoverTip(string hoverText, TextEditor textEditor, int lineNumber, Point currentPoint, bool showParamDefine = false)
        {
            // This is an exact, case-sensitive search over the stored names, and the callers pass
            // words that are already upper-cased. It returns false when nothing matches, so the
            // caller can fall back.
            var model = _funcModels.FirstOrDefault(f => f.Name == hoverText);
            if (model != null)
            {
                var viewModel = new MouseHoverTooTipViewModel
                {
                    FuncName = model.Name,//函数名
                    FuncDisplayName = model.FuncDefine,//函数定义
                    ShortBrief = model.ShortDefine,//函数简要
                };
                // Parameter mode shows ParamDesp, as the mouse-hover fallback does for a word
                // inside a call's arguments; otherwise the tip shows the general instruction.
                if (showParamDefine)
                {
                    viewModel.Instruction = model.ParamDesp;
                    viewModel.IsParam = true;
                }
                else
                {
                    viewModel.Instruction = model.Instruction;
                    viewModel.IsParam = false;
                }
                var content = new MouseHoverToolTipControl(viewModel);
                _mouseHoverTooTip.PlacementTarget = textEditor;
                _mouseHoverTooTip.Placement = System.Windows.Controls.Primitives.PlacementMode.RelativePoint;
                _mouseHoverTooTip.VerticalOffset = lineNumber * this.AssociatedObject.TextArea.TextView.DefaultLineHeight - textEditor.VerticalOffset;
                _mouseHoverTooTip.HorizontalOffset = currentPoint.X;
                _mouseHoverTooTip.Content = content;
                _mouseHoverTooTip.IsOpen = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// 往左或者往右查找第一个括号的下标
        /// </summary>
        /// <param name="text"></param>
        /// <param name="location"></param>
        /// <param name="symbol">要查找的符号</param>
        /// <param name="direction">方向，0向左，1向右</param>
        /// <param name="pairSymbol">成对的符号</param>
        /// <param name="isSkip">为true的时候不处理成对的符号</param>
        /// <returns></returns>
        static int GetNearestSymbolIndex(string text, int location, char symbol, int direction, char pairSymbol, bool isSkip)
        {
            // Returns -1 for empty text, an out-of-range start or an unknown direction. It also
            // returns -1 when "\r\n" comes first, which keeps the search on the current line.
            if (string.IsNullOrEmpty(text)) return -1;
            if (text.Length == 0) return -1;
            if (text.Length < location || location < 0) return -1;

            if (direction == 0)
            {
                // Each pairSymbol met raises counter and each later symbol cancels one, so
                // balanced inner pairs are passed over. Example: in "A(B(x),y" from index 7, ')'
                // at 5 sets counter to 1, '(' at 3 cancels it, and '(' at 1 is returned.
                int counter = 0;
                for (int i = location; i >= 0; i--)
                {
                    if (!isSkip && text[i] == pairSymbol)
                    {
                        counter++;
                    }
                    else if (text[i] == symbol)
                    {
                        if (counter > 0)
                        {
                            counter--;
                        }
                        else
                        {
                            return i;
                        }
                    }
                    else if (text[i] == '\n' && i - 1 >= 0 && text[i - 1] == '\r') //向左找到换行符则返回-1
                    {
                        return -1;
                    }
                }
            }
            else if (direction == 1)
            {
                // Going right, a pairSymbol is only stepped over when isSkip is false, never
                // counted, so the first symbol found is returned.
                for (int i = location; i < text.Length; i++)
                {
                    if (!isSkip && text[i] == pairSymbol)
                    {
                        continue;
                    }

                    if (text[i] == symbol)
                    {
                        return i;
                    }

                    if (text[i] == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        return -1;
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
        /// 填充自动补全列表
        /// </summary>
        /// <param name="str"></param>
        /// <param name="completionDatas"></param>
        /// <returns></returns>
        private static bool FillTheCompletionData(string str, IList<ICompletionData> completionDatas)
        {
            // Appends the matches to the given collection and reports whether anything matched.
            bool bReturn = false;
            str = str.ToUpper();//统一大写
            var values = new List<MyCompletionData>();
            foreach (var p in _completionDataDictionary)
            {
                // There are three tiers: exact name gets priority 1, prefix 0.9 and containment
                // 0.5, and the last check uses the upper-cased filter without ignoring case.
                // Example: with names MA, MAX and SMA, the filter "ma" matches them in that order.
                if (p.Key.Equals(str, StringComparison.OrdinalIgnoreCase))//全相等
                {
                    bReturn = true;
                    p.Value.Priority = 1;
                    values.Add(p.Value);
                }
                else if (p.Key.StartsWith(str, StringComparison.OrdinalIgnoreCase))//前缀相等
                {
                    bReturn = true;
                    p.Value.Priority = 0.9;
                    values.Add(p.Value);
                }
                else if (p.Key.Contains(str))//包含
                {
                    bReturn = true;
                    p.Value.Priority = 0.5;
                    values.Add(p.Value);
                }
            }
            // Highest priority first, then by Text within a tier.
            foreach (var item in values.OrderByDescending(f => f.Priority).ThenBy(f => f.Text))
            {
                completionDatas.Add(item);
            }
            return bReturn;
        }

        /// <summary>
        /// Each call builds a new window on this editor's text area and records it as the one to
        /// close next.
        /// </summary>
        private CompletionWindow GetCompletionWindow()
        {
            CompletionWindow completionWindow = new(this.AssociatedObject.TextArea)
            {
                CloseAutomatically = true,
                AllowsTransparency = true,
                SizeToContent = SizeToContent.Height,
                Width = 350,
            };
            // The handler detaches itself on close, so the closed window keeps no delegate
            // pointing at this behaviour.
            completionWindow.Closing += CompletionWindow_Closing;
            // Resource references keep the window's brushes in step with the theme keys.
            completionWindow.SetResourceReference(Control.BackgroundProperty, BrushKeys.F3);
            completionWindow.SetResourceReference(Control.ForegroundProperty, BrushKeys.C1);
            completionWindow.CompletionList.ListBox.BorderThickness = new Thickness(0);

            if (completionWindow.CompletionItemToolTipScrollerViewer != null)
            {
                completionWindow.CompletionItemToolTipScrollerViewer.SetResourceReference(Control.BackgroundProperty, BrushKeys.F3);
                completionWindow.CompletionItemToolTipScrollerViewer.SetResourceReference(Control.ForegroundProperty, BrushKeys.C1);
            }
            var scrollViewerStyle = Application.Current.Resources["DiyScrollViewer"] as Style;
            // Keyed by the ScrollViewer type, so scroll viewers inside the window take the
            // application's DiyScrollViewer style implicitly.
            completionWindow.Resources.Add(typeof(ScrollViewer), scrollViewerStyle);
            _lastCompletionWindow = completionWindow;
            return completionWindow;
        }



        private void CompletionWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (sender is CompletionWindow currentCompletionWindow)
                currentCompletionWindow.Closing -= CompletionWindow_Closing;
        }


        void ShowCompletionWindow(CompletionWindow window)
        {
            // Showing is queued on the dispatcher, so the caller sets StartOffset and the current
            // edit finishes first.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (window.IsClosed) return; //提供此方法是因为通知可以在发送通知的线程上收到，如果补全窗口的显示在后台线程上完成，可能会出现异常窗口已经关闭
                window.Show();
            }));
        }


        /// <summary>
        /// 判断光标前的字符应该从什么位置开始过滤内容
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="line"></param> 
        /// <param name="direction">查找方向，0:往左查找，1:往右查找</param>  
        /// <returns>前字符的起始索引</returns>
        private static int GetLocation(int offset, string line, int direction)
        {
            // Letters, digits and underscore count as word characters. The left scan starts at
            // offset - 1 and returns the index after the first non-word character, or 0 at the
            // start. The right scan starts at offset + 1 and returns the first non-word index, or
            // the length. Example: "a+MAX" from offset 5 leftward gives 2; a negative offset or
            // empty text gives 0.
            if (offset < 0) return 0;
            if (string.IsNullOrEmpty(line)) return 0;
            if (0 == direction)
            {
                //开始往左扫
                while ((offset = offset - 1) >= 0)
                {
                    if (!char.IsLetterOrDigit(line[offset]) && line[offset] != '_')//除去字母数字其余的
                    {                                                              //整个if内的意思是说找到 (offset+1)以前的最后一个空格，并返回下一个字符地位置
                        return offset + 1;
                    }
                }
            }
            else if (1 == direction)
            {
                //开始往右扫
                int maxLen = line.Length;
                while ((offset = offset + 1) < maxLen)
                {
                    if (!char.IsLetterOrDigit(line[offset]) && line[offset] != '_')//除去字母数字其余的
                    {                                                              //整个if内的意思是说找到 offset以后的第一个空格，并返回其位置
                        return offset;
                    }
                }
                return line.Length;
            }
            return 0;
        }

        /// <summary>
        /// 只初始化系统函数库，不初始化用户函数库,函数名转成大写以便检索
        /// </summary>
        static void InitCompletionCache()
        {
            // Runs on every attach, and entries with the same name overwrite each other, so the
            // last wins. Functions without a name get no completion item but stay in _funcModels.
            var list = Weldalio.Sdk.IndicatorFileManager.GetSystemFunInfoList();//取出函数库
            foreach (var fun in list)                              //循环函数库每一个函数
            {
                if (string.IsNullOrEmpty(fun.Name)) continue;
                // Priority starts at 0 and is rewritten by each filtering pass.
                var funData = new MyCompletionData(fun.Name, 0, fun.Category, fun.ShortDefine, fun.IsBracketFunction);
                funData.Description = Weldalio.Sdk.IndicatorFileManager.GetComposedFullDesp(fun);
                _completionDataDictionary[fun.Name] = funData;
            }
            _funcModels = list;
        }

        #endregion

    }
}
