/*
 * Code-behind for a two-mode search box for smart stock picking. A read-only MiniBox shows the
 * query text. Double-clicking it switches ViewState to Edit, which shows a rich-text InputBox.
 * Each edit mirrors the text back to MiniBox and pushes it to SmartStockPickVM. It also takes the
 * word before the caret and fetches up to five suggestions over HTTP into a dropdown. Keyboard,
 * click or paste then replace that word or the whole text. On the first switch to Edit, the editor
 * and dropdown are moved into a canvas inside AdornerElement, so AdornerElement must be a Grid
 * before then.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Weldalio.Context;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Core.Helpers;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Microsoft.Scripting.Utils;

namespace Weldalio.Widgets
{
    public partial class FloatingSearchBox
    {
        /// <summary>
        /// Serves only as the identifier in the change arguments passed to PropertyChanged;
        /// ViewState itself is stored in _viewState, not through GetValue.
        /// </summary>
        public static readonly DependencyProperty ViewStateProperty = DependencyProperty.Register("ViewState", typeof(InputState), typeof(FloatingSearchBox), new PropertyMetadata(InputState.ReadOnly));

        public enum InputState
        {
            ReadOnly = 0,
            Edit = 1,
            Disable = 2,
        }

        /// <summary>
        /// Called by the ViewState setter on every real state change, and by HandleTextChanged
        /// after each edit while in Edit.
        /// </summary>
        public PropertyChangedCallback PropertyChanged = null;

        private Popup _userGuideTip = null;

        /// <summary>
        /// Start of the word the shown suggestions were fetched for; committing a suggestion
        /// replaces the text from here to the caret.
        /// </summary>
        private TextPointer suggestionStart;

        private InputState _viewState = InputState.ReadOnly;
        private Paragraph _paragraph = null;

        public static IWeldalioContext context => WeldalioContextHelper.WeldalioContext;
        public IApmCenter apmCenter => context?.GetInterface<IApmCenter>();

        public IMiscHelper miscHelper => context?.GetInterface<IMiscHelper>();
        /// <summary>
        /// Sends a GET with the word appended to _wencaitipsUrl and deserializes the reply. A
        /// missing reply or a null collection yields an empty collection rather than null, so
        /// callers can test Count directly.
        /// </summary>
        private async Task<ObservableCollection<string>> QueryWencaiTipsAsync(string value)
        {

            ObservableCollection<string> tipsResult = new ObservableCollection<string>();
            var tipsRes = JsonHelper.NewDeserializeObjectByString<WencaiTipsResultDataModel>(await Globals.HttpGetStringAsync(_wencaitipsUrl + value));

            if (tipsRes != null && tipsRes.ResultCollection != null)
            {
                // At most five tips are kept. A response with 8 entries gives the first 5, and a
                // null or empty response gives an empty collection, which closes the dropdown.
                if (tipsRes.ResultCollection.Count > 5)
                {
                    var tipsStr = tipsRes.ResultCollection.Take(5).ToList();
                    tipsResult.AddRange(tipsStr);
                }
                else
                    tipsResult.AddRange(tipsRes.ResultCollection);
            }
            return tipsResult;
        }
        /// <summary>
        /// Built lazily on first access and reused afterwards. It is a bubble-shaped popup anchored
        /// to MiniBox that shows the first-use tip text.
        /// </summary>
        public Popup UserGuideTip
        {
            get
            {
                if (_userGuideTip == null)
                {
                    // StaysOpen keeps it up until the timed close in the constructor, even while
                    // the user clicks elsewhere.
                    _userGuideTip = new Popup()
                    {
                        StaysOpen = true,
                        AllowsTransparency = true,
                        PlacementTarget = MiniBox,
                        Placement = PlacementMode.Top,
                        VerticalOffset = 75
                    };

                    Grid _main = new Grid();
                    // Outline path drawn behind the text; its width and height match the 160 by 30
                    // content grid laid over it.
                    Path _outPopup = new Path()
                    {
                        Fill = Theme.Brushes["Brush.F1"],
                        Stroke = Theme.Brushes["Brush.L3"],
                        StrokeThickness = 1,
                        SnapsToDevicePixels = true,
                        Data = PopopHelper.GetPathGeometry(160d, 30, 0, 7, 0.5, Weldalio.Sdk.Direction.left)
                    };


                    Grid _content = new Grid
                    {
                        Height = 30,
                        Width = 160
                    };

                    TextBlock _tips = new TextBlock()
                    {
                        Text = Theme.Strings["SmartStockPick.FirstTip"],
                        Foreground = Theme.Brushes["Brush.C1"],
                        Margin = new Thickness(8, 0, 0, 0),
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                        MaxWidth = 160,
                        TextWrapping = TextWrapping.Wrap
                    };

                    _content.Children.Add(_tips);

                    _main.Children.Add(_outPopup);
                    _main.Children.Add(_content);

                    _userGuideTip.Child = _main;

                }
                return _userGuideTip;
            }
        }
        /// <summary>
        /// Host for the floating editor; ToggleFloatingEditor casts it to Grid, and suggestion
        /// coordinates are computed relative to it.
        /// </summary>
        public UIElement AdornerElement { get; set; }


        /// <summary>
        /// Reparenting happens once: on the first call inputGrid is still a child of this panel, so
        /// it and suggestionList are moved onto a new canvas in AdornerElement. Later calls find
        /// inputGrid gone from Children and only toggle visibility. Hiding also collapses the
        /// dropdown so it never floats without its editor.
        /// </summary>
        private void ToggleFloatingEditor(bool isShow = true)
        {
            if (Children.Contains(inputGrid))
            {
                Children.Remove(inputGrid);
                var canvas = new Canvas { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
                (AdornerElement as Grid).Children.Add(canvas);
                Panel.SetZIndex(canvas, 1);
                // suggestionList must leave inputGrid before joining the canvas, since an element
                // can have only one parent; on the canvas it can be positioned freely at the
                // caret.
                inputGrid.Children.Remove(suggestionList);
                canvas.Children.Add(inputGrid);
                canvas.Children.Add(suggestionList);
                //添加显示框出现的位置
                Canvas.SetLeft(inputGrid, 8);
                Canvas.SetTop(inputGrid, 8);
            }
            if (isShow)
                inputGrid.Visibility = Visibility.Visible;
            else
            {
                inputGrid.Visibility = Visibility.Collapsed;
                suggestionList.Visibility = Visibility.Collapsed;
            }
        }

        #region 输入建议语
        /// <summary>
        /// Bound as suggestionList's DataContext; its collection is cleared and refilled in place,
        /// so the binding stays on the same instance.
        /// </summary>
        WencaiTipsResultDataModel WencaiTipsResultData { get; set; } = new WencaiTipsResultDataModel()
        {
            ResultCollection = new ObservableCollection<string>()
        };
        /// <summary>
        /// Base address for suggestion requests; the word is appended as the query value.
        /// </summary>
        private readonly string _wencaitipsUrl = "http://tips.example/i/index/index/app/7/?q=";
        #endregion

        /// <summary>
        /// Tags of the condition containers present in the paragraph after the last deletion; used
        /// to find which ones a deletion removed.
        /// </summary>
        public List<string> SysConditionGuid { get; private set; } = new List<string>();

        /// <summary>
        /// Last word suggestions were requested for; a repeat of the same word skips the request.
        /// </summary>
        string _curRuntext = string.Empty;//当前分词
        public FloatingSearchBox()
        {
            this.InitializeComponent();

            // Keeps the view model's flag in step with MiniBox visibility. When MiniBox hides, any
            // open guide tip and the dropdown are closed.
            MiniBox.IsVisibleChanged += (s, e) =>
            {
                SmartStockPickVM.CurIntance.SearchTxbVisibility = (bool)e.NewValue;
                var no_Show = miscHelper.PersonalCenter.GetValue("function_set/information/smartpicktip_no_show");
                if ((bool)e.NewValue)
                {
                    // The tip opens only when the stored setting equals this exact value. The
                    // setting is rewritten to "true" before the five-second delay, so a later read
                    // no longer matches.
                    if (no_Show == "bad_value")
                    {
                        Dispatcher.InvokeAsync(new Func<Task>(async () =>
                        {
                            UserGuideTip.IsOpen = true;
                            miscHelper.PersonalCenter.SetValue("function_set/information/smartpicktip_no_show", "true");
                            await Task.Delay(5000);
                            UserGuideTip.IsOpen = false;
                        }), DispatcherPriority.Background);
                    }
                }
                else
                {
                    if (_userGuideTip != null && _userGuideTip.IsOpen)
                    {
                        _userGuideTip.IsOpen = false;
                    }
                    suggestionList.Visibility = Visibility.Collapsed;
                }
                // On the my-strategy page the hot-recommend area is shown when the box is hidden
                // and hidden when it is shown.
                if (SmartStockPickVM.CurIntance.CurPageIsMyStrategy)
                {
                    SmartStockPickVM.CurIntance.HotRecommendShowHandle(!(bool)e.NewValue);
                }

            };

            // inputGrid is moved out of this control's tree into the adorner canvas, so it cannot
            // rely on inheriting DataContext and is handed the new value directly.
            DataContextChanged += (s, e) =>
            {
                inputGrid.DataContext = e.NewValue;
                suggestionList.DataContext = WencaiTipsResultData;
            };
            InputBox.PreviewKeyDown += InputBox_PreviewKeyDown;
        }


        private void MiniBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ViewState = InputState.Edit;
        }

        /// <summary>
        /// Flattens the paragraph to plain text. Run text and the text of a TextBlock inside an
        /// InlineUIContainer are kept, in document order; any other inline or container child adds
        /// nothing.
        /// </summary>
        private string GetTextFromInline(InlineCollection inlines)
        {
            var content = new StringBuilder();
            foreach (Inline item in inlines)
            {
                if (item is Run run)
                {
                    content.Append(run.Text);
                }
                else if (item is InlineUIContainer uiContainer)
                {
                    if (uiContainer.Child is TextBlock tb)
                    {
                        content.Append(tb.Text);
                    }
                }

            }
            return content.ToString();
        }
        /// <summary>
        /// Reading joins all inlines as text. Writing replaces every inline, including condition
        /// containers, with a single Run and moves the caret to the end.
        /// </summary>
        private string DocumentContent
        {
            get
            {
                return GetTextFromInline(Paragraph.Inlines);
            }
            set
            {
                Paragraph.Inlines.Clear();
                Paragraph.Inlines.Add(new Run(value));

                InputBox.CaretPosition = InputBox.Document.ContentEnd;
            }
        }

        /// <summary>
        /// A selection change right after an edit only consumes the IsTextChanged flag and keeps
        /// the dropdown open. Any other selection change, such as a caret move by mouse or arrow,
        /// closes it.
        /// </summary>
        private void InputBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (!IsTextChanged)
            {
                suggestionList.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
                IsTextChanged = false;
        }
        private bool IsTextChanged { get; set; } = false;

        /// <summary>
        /// MiniBox mirrors the editor text, and ClosedBtn appears only while that text is
        /// non-empty.
        /// </summary>
        private void InputBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            MiniBox.Text = DocumentContent;
            ClosedBtn.Visibility = string.IsNullOrEmpty(MiniBox.Text) ? Visibility.Collapsed : Visibility.Visible;
            HandleTextChanged(sender, e);
        }
        /// <summary>
        /// Because the method is async void, exceptions are caught and reported below rather than
        /// left to escape to the dispatcher.
        /// </summary>
        private async void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            e.Handled = true;
            try
            {
                if (e.Changes != null)
                {
                    IsTextChanged = true;

                    //删除时删除关联内容
                    if (e.Changes.Any() && e.Changes.FirstOrDefault().RemovedLength > 0)
                    {
                        List<string> _sysguid = new List<string>();
                        foreach (var item in Paragraph.Inlines)
                        {
                            if (item is InlineUIContainer inlineUIContainer)
                            {
                                if (!string.IsNullOrEmpty(inlineUIContainer.Tag?.ToString()))
                                {
                                    _sysguid.Add(inlineUIContainer.Tag.ToString());
                                    SysConditionGuid.Remove(inlineUIContainer.Tag.ToString());
                                }
                            }
                        }
                        if (SysConditionGuid.Any())
                        {
                            SmartStockPickVM.CurIntance.RemoveSelection(SysConditionGuid);
                        }
                        SysConditionGuid.Clear();
                        SysConditionGuid = _sysguid;
                    }
                    // The view model receives the full flattened text after every change.
                    SmartStockPickVM.CurIntance.SearchContent = ContentText;
                }

                // Suggestions are looked up only for a real edit made while the box has keyboard
                // focus and the mouse is over it; otherwise the dropdown is collapsed.
                if (IsTextChanged && InputBox.IsKeyboardFocused && InputBox.IsMouseOver)
                {
                    TextPointer caret = InputBox.CaretPosition;
                    TextRange wordRange = GetCurrentWordRange(caret);
                    // An empty word or the same word as the last request closes the dropdown
                    // without a new request.
                    if (!string.IsNullOrEmpty(wordRange?.Text) && !_curRuntext.Equals(wordRange.Text))
                    {
                        _curRuntext = wordRange.Text;
                        var result = await QueryWencaiTipsAsync(wordRange.Text);
                        if (result.Count > 0)
                        {
                            suggestionList.SelectedIndex = -1;
                            suggestionStart = wordRange.Start;
                            //过滤关键词显示建议语
                            Rect caretRect = caret.GetCharacterRect(LogicalDirection.Forward);
                            // The dropdown lives on the adorner canvas, so MiniBox's origin is
                            // translated into AdornerElement coordinates. The caret's X offset is
                            // added, and the list sits one InputBox height below.
                            Point screenPoint = MiniBox.TranslatePoint(new Point(0, 0), AdornerElement);
                            Canvas.SetLeft(suggestionList, screenPoint.X + caretRect.X);
                            Canvas.SetTop(suggestionList, screenPoint.Y + InputBox.ActualHeight);
                            WencaiTipsResultData.ResultCollection.Clear();
                            WencaiTipsResultData.ResultCollection.AddRange(result);
                            suggestionList.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            suggestionList.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        suggestionList.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    suggestionList.Visibility = Visibility.Collapsed;
                }
                // While editing, listeners get a notification on every text change, with old and
                // new values both Edit.
                if (ViewState == InputState.Edit)
                {
                    PropertyChanged?.Invoke(this, new DependencyPropertyChangedEventArgs(ViewStateProperty, InputState.Edit, InputState.Edit));
                }
            }
            catch (Exception ex)
            {
                apmCenter.GenerateWidgetApmInfo("Iwencai_selected_securites_Widget", nameof(HandleTextChanged), "搜索信息改变", ex);
            }
        }

        // 提交选择到 RichTextBox
        private void CommitSelection()
        {
            // 获取选中的建议文本
            string suggestion = suggestionList.SelectedItem.ToString();
            // 插入候选文本
            if (suggestion != null && suggestionStart != null)
            {
                suggestionList.Visibility = Visibility.Collapsed;
                // 获取用户输入的当前位置
                TextPointer caret = InputBox.CaretPosition;

                // 创建一个 TextRange 来表示当前输入的文本
                TextRange typedRange = new TextRange(suggestionStart, caret);

                // 清空之前的部分并插入选中的建议词
                typedRange.Text = SmartStockPickVM.EnsureTrailingDelimiter(suggestion);

                // 移动光标到“空格”后的位置
                InputBox.CaretPosition = typedRange.End;
                // Clears the edit flag so the next selection change is treated as a caret move and
                // keeps the dropdown closed.
                IsTextChanged = false;
                InputBox.Focus();
            }
        }

        /// <summary>
        /// Walks backward one position at a time from the caret until a boundary, and returns
        /// start..caret. For "abc 平安" with the caret at the end, the walk stops at the space and
        /// gives "平安".
        /// </summary>
        private TextRange GetCurrentWordRange(TextPointer caret)
        {
            // 向前查找词的起点
            TextPointer start = caret;
            while (start != null && !IsWordBoundary(start, LogicalDirection.Backward))
            {
                start = start.GetPositionAtOffset(-1, LogicalDirection.Backward);
            }

            TextPointer end = caret;

            // 如果找到有效的起点和终点，返回包含词的范围
            if (start != null && end != null)
            {
                return new TextRange(start, caret);
            }

            return null; // 如果没有找到有效的范围，返回 null
        }
        /// <summary>
        /// A position counts as a boundary when no character can be read in that direction, such as
        /// at a run or element edge, or when the character is neither a CJK ideograph nor a letter
        /// or digit. A null position also counts, which ends the backward walk.
        /// </summary>
        private static bool IsWordBoundary(TextPointer position, LogicalDirection direction)
        {
            if (position == null)
                return true;

            // 获取与当前 TextPointer 相关的字符
            char[] charArray = new char[1];
            if (position.GetTextInRun(direction, charArray, 0, 1) == 0)
            {
                return true; // 读取不到文本，认为是边界
            }

            char currentChar = charArray[0];

            // 判断当前字符是否是分隔符或边界字符
            if (IsChineseChar(currentChar))
            {
                return false; // 中文字符不作为边界处理
            }

            if (char.IsLetterOrDigit(currentChar))
            {
                return false; // 合法字符（字母或数字），不是边界
            }

            // 默认所有其他情况为边界处理
            return true;
        }

        private static bool IsChineseChar(char c)
        {
            // Covers the CJK Unified Ideographs block, so characters like 平 are kept inside a
            // word.
            return c >= 0x4e00 && c <= 0x9fff; // 判断是否是中文字符的 Unicode 范围
        }
        /// <summary>
        /// Paste is taken over only when the selection spans the whole document; then the content
        /// is replaced by clipboard plain text in one Run. A partial selection falls through to the
        /// default paste. Clipboard failures are logged and the content is left as it was.
        /// </summary>
        private void InputBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ApplicationCommands.Paste)
            {
                suggestionList.Visibility = Visibility.Collapsed;
                if (!InputBox.Selection.Contains(InputBox.Document.ContentStart) || !InputBox.Selection.Contains(InputBox.Document.ContentEnd))
                    return;
                e.Handled = true;

                try
                {
                    DocumentContent = Clipboard.GetText() ?? string.Empty;
                }
                catch (Exception ex)
                {
                    Logger.Error("Error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Acts only while the dropdown is visible. Enter or Space commits a highlighted item or
        /// just closes the list; the key itself is not marked handled, so it still reaches the box.
        /// </summary>
        private void InputBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!suggestionList.IsVisible) return;

            if (e.Key == Key.Enter || e.Key == Key.Space)
            {
                if (suggestionList.SelectedIndex != -1)
                {
                    CommitSelection();
                }
                else
                    suggestionList.Visibility = Visibility.Collapsed;

            }
            else if (e.Key == Key.Down)
            {
                // Wraps around; with 5 items, index 4 moves to (4+1)%5 = 0.
                suggestionList.SelectedIndex = (suggestionList.SelectedIndex + 1) % suggestionList.Items.Count;
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // Adding Count keeps the result non-negative; with 5 items, index 0 moves to
                // (0-1+5)%5 = 4.
                suggestionList.SelectedIndex = (suggestionList.SelectedIndex - 1 + suggestionList.Items.Count) % suggestionList.Items.Count;
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                suggestionList.Visibility = Visibility.Collapsed;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Setting the current value does nothing. Otherwise the UI is switched, then
        /// PropertyChanged fires with the old value still in _viewState, and only then is the new
        /// value stored.
        /// </summary>
        public InputState ViewState
        {
            get
            {
                return this._viewState;
            }
            set
            {
                if (value == this._viewState)
                {
                    return;
                }

                switch (value)
                {
                    case InputState.ReadOnly:
                        {
                            MiniBox.Visibility = Visibility.Visible;
                            this.ToggleFloatingEditor(false);
                            // Leaving Edit on the my-strategy page submits the text as a new
                            // query, but only when a strategy is checked and its stored question
                            // differs from the text.
                            if (InputState.Edit.Equals(_viewState))
                            {
                                if (SmartStockPickVM.CurIntance.CurPageIsMyStrategy)
                                {
                                    var checkStage = SmartStockPickVM.CurIntance.SmartStockStrategyList.FirstOrDefault(p => p.IsChecked);
                                    if (checkStage != null && string.Compare(checkStage.WencaiQuestions, DocumentContent) != 0)
                                    {
                                        SmartStockPickVM.CurIntance.SetQuery(DocumentContent);
                                    }
                                }

                            }
                        }
                        break;
                    case InputState.Edit:
                        {
                            // Hidden rather than Collapsed keeps MiniBox's layout space, which the
                            // dropdown positioning measures from.
                            MiniBox.Visibility = Visibility.Hidden;
                            this.ToggleFloatingEditor(true);
                            this.InputBox.Focus();
                        }
                        break;
                    // Disable changes no controls here; the value is still stored and announced.
                    case InputState.Disable:
                        {

                        }
                        break;
                }
                this.PropertyChanged?.Invoke(this, new DependencyPropertyChangedEventArgs(ViewStateProperty, this._viewState, value));
                this._viewState = value;
            }
        }

        /// <summary>
        /// Created lazily. If the document does not hold this paragraph, for example its initial
        /// empty block, the document is cleared and this paragraph becomes its only block. All text
        /// therefore lives in one paragraph.
        /// </summary>
        public Paragraph Paragraph
        {
            get
            {
                if (this._paragraph == null)
                {
                    this._paragraph = new Paragraph();
                }
                if (!InputBox.Document.Blocks.Contains(this._paragraph))
                {
                    InputBox.Document.Blocks.Clear();
                    InputBox.Document.Blocks.Add(this._paragraph);
                }
                return this._paragraph;
            }
        }

        public void AppendText(string text)
        {
            AppendText(new Run() { Text = text });
        }

        /// <summary>
        /// Adds an inline, such as a condition container, after the existing content and moves the
        /// caret to the end. Focus is taken only when the box does not already have it.
        /// </summary>
        public void AppendText(Inline runText)
        {
            this.Paragraph.Inlines.Add(runText);
            this.InputBox.CaretPosition = InputBox.Document.ContentEnd;
            if (!InputBox.IsFocused)
            {
                this.InputBox.Focus();
            }
        }

        public void Clear()
        {
            this.Paragraph.Inlines.Clear();
        }
        /// <summary>
        /// A null or empty value clears the inlines without moving the caret. Any other value goes
        /// through DocumentContent, which rebuilds the text as one Run.
        /// </summary>
        public string ContentText
        {
            get
            {
                {
                    return DocumentContent;
                }
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    Paragraph.Inlines.Clear();
                    return;
                }
                this.DocumentContent = value;
            }
        }

        /// <summary>
        /// Input box and search button are enabled or disabled together.
        /// </summary>
        public void IsEnableInput(bool value)
        {
            InputBox.IsEnabled = value;
            SearchBtn.IsEnabled = value;
        }
        /// <summary>
        /// Mouse selection of a suggestion. Marking the event handled keeps the list from taking
        /// the click. The word is replaced as in CommitSelection, and the query is also submitted
        /// at once.
        /// </summary>
        private void TextBlock_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            string suggestion = (sender as TextBlock).Text;
            if (suggestionStart != null)
            {
                suggestionList.Visibility = Visibility.Collapsed;
                TextPointer caret = InputBox.CaretPosition;
                TextRange typedRange = new TextRange(suggestionStart, caret);
                typedRange.Text = SmartStockPickVM.EnsureTrailingDelimiter(suggestion);

                InputBox.CaretPosition = typedRange.End;
                IsTextChanged = false;
                SmartStockPickVM.CurIntance.SetQuery(DocumentContent);
                InputBox.Focus();
            }
        }

    }

    /// <summary>
    /// Maps Visibility to bool and back for bindings.
    /// </summary>
    class Visibility2BoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Visible gives true; Hidden, Collapsed and non-Visibility values give false.
            return (Visibility.Visible).Equals(value);
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // true maps to Visible; false and any non-bool value map to Collapsed.
            if (value is bool boolValue)
            {
                return boolValue ? Visibility.Visible : Visibility.Collapsed;
            }
            return Visibility.Collapsed;
        }
    }
}
