/*
 * Turns text typed into InputBox into separate TitleBoxSeachItem boxes and keeps the Thicking
 * suggestion popup and MainControlList in step with them. OnInputTextChanged scans the Runs in
 * pa.Inlines; when one holds an ASCII or full-width comma or semicolon, it detaches itself from
 * TextChanged and queues InvokeAddNewQueryItem on the Dispatcher. That method splits the text into
 * boxes, trims surplus boxes, clears InvokeOperation and reattaches the handler.
 * OnInputPreviewKeyDown filters keys, forwards navigation keys to Thicking, copies boxes on Ctrl+C
 * and commits text on Enter or Space. The shared flags isMax and InvokeOperation make it swallow
 * keys while text is too long or a split is pending, and the mouse handlers show a box's close
 * button on hover and remove the box when that area is clicked.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.LayoutManager;
using Weldalio.UI.Controls;
using Weldalio.Widgets;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Product.B2B
{
    public partial class QuoteBarConfigBoard : UserControl,ISetThreeSecurity
    {
        /// <summary>
        /// Runs as a preview handler, so setting e.Handled stops InputBox from acting on the key.
        /// The checks run in a fixed order and several return early: Ctrl+C, a blocked Ctrl+V and
        /// Back/Delete all end the method before the isMax guard and the Enter/Space commit further
        /// down.
        /// </summary>
        public void OnInputPreviewKeyDown(object o, KeyEventArgs e)
        {
            if (e.Key == Key.Left || e.Key == Key.Right)
            {
                // While the suggestion popup is visible, Left and Right are swallowed, so the
                // caret cannot move away from the Run the popup belongs to.
                if (Thicking.Visibility == Visibility.Visible)
                {
                    e.Handled = true;
                    return;
                }
            }

        // When the key code is 155, the key the IME processed is tested instead. Letters and the
        // two numeric ranges below increment i.
        if ((int)e.Key == 155)
            {
                #region 中文输入
                if (e.ImeProcessedKey == Key.A
                || e.ImeProcessedKey == Key.B
                || e.ImeProcessedKey == Key.C
                || e.ImeProcessedKey == Key.D
                || e.ImeProcessedKey == Key.E
                || e.ImeProcessedKey == Key.F
                || e.ImeProcessedKey == Key.G
                || e.ImeProcessedKey == Key.H
                || e.ImeProcessedKey == Key.I
                || e.ImeProcessedKey == Key.J
                || e.ImeProcessedKey == Key.K
                || e.ImeProcessedKey == Key.L
                || e.ImeProcessedKey == Key.M
                || e.ImeProcessedKey == Key.N
                || e.ImeProcessedKey == Key.O
                || e.ImeProcessedKey == Key.P
                || e.ImeProcessedKey == Key.Q
                || e.ImeProcessedKey == Key.R
                || e.ImeProcessedKey == Key.S
                || e.ImeProcessedKey == Key.T
                || e.ImeProcessedKey == Key.U
                || e.ImeProcessedKey == Key.V
                || e.ImeProcessedKey == Key.W
                || e.ImeProcessedKey == Key.X
                || e.ImeProcessedKey == Key.Y
                || e.ImeProcessedKey == Key.Z)
                {
                    i++;

                }

                else if ((int)e.ImeProcessedKey >= 74 && (int)e.ImeProcessedKey <= 83)
                {
                    if (e.ImeProcessedKey != Key.Enter && e.ImeProcessedKey != Key.Space && e.ImeProcessedKey != Key.Back)
                    { i++; }
                }
                else if ((int)e.ImeProcessedKey >= 34 && (int)e.ImeProcessedKey <= 43)
                {
                    if (e.ImeProcessedKey != Key.Enter && e.ImeProcessedKey != Key.Space && e.ImeProcessedKey != Key.Back)
                    { i++; }
                }
                #endregion
            }
            // Comma and semicolon key presses never reach the box. Separators can still arrive as
            // pasted text or full-width IME characters, and OnInputTextChanged splits on those.
            if (e.Key== Key.OemSemicolon || e.Key == Key.OemComma)
        {
                e.Handled = true;
                return;
            }
            // The same ranges are tested on the key itself. Code 155 lies outside all three
            // ranges, so an IME key is never counted both here and in the block above.
            if ((int)e.Key>=44&& (int)e.Key<=69 || ((int)e.Key >= 74 && (int)e.Key <= 83) || ((int)e.Key >= 34 && (int)e.Key <= 43))
            {
                i++;
            }

            // handle other key down command 
            if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Enter || e.Key == Key.Space)
            {
                // Every navigation or commit key is offered to the popup first.
                if (Thicking != null)
                {
                    // 因为输入框的按下导致了dispatcher引起了thicking的点击，导致了listItemBox的RE_Location
                    bool wasVisible = Thicking.Visibility == Visibility.Visible;
                    Thicking.HandledKeyDown(o, e);
                    // IsFromThickingDown records whether the popup was open before it handled the
                    // key. The Enter/Space branch below reads this flag to decide whether to
                    // create a box itself.
                    IsFromThickingDown = wasVisible;
                }
            }
            // Copies the selection as a comma-separated list of box values and Run texts, instead
            // of the text box's own copy.
            if (e.IsKeyPack(Key.C, ModifierKeys.Control))
            {
                TextPointer selectionStart = InputBox.Selection.Start;
                TextPointer selectionEnd = InputBox.Selection.End;
                string selectionText = string.Empty;
                foreach (Inline inline in pa.Inlines)
                {
                    // An inline counts only when it lies wholly inside the selection, starting at
                    // or after its start and ending at or before its end. Partly selected inlines
                    // are left out.
                    if(inline.ContentStart.CompareTo(selectionStart) >= 0 &&
                        inline.ContentEnd.CompareTo(selectionEnd) <= 0)
                    {
                        // the selected text has something to do with the inline
                        string queryText = string.Empty;
                        if(inline is InlineUIContainer)
                        {
                            queryText = ((inline as InlineUIContainer).Child as TitleBoxSeachItem).Value;
                        }
                        else if(inline is Run)
                        {
                            queryText = (inline as Run).Text;
                        }

                        if(!string.IsNullOrEmpty(queryText))
                        {
                            // Pieces are joined with commas and empty ones are skipped. For
                            // example, selected boxes "AAA" and "BBB" with an empty Run between
                            // them give "AAA,BBB".
                            if(!string.IsNullOrEmpty(selectionText)) { selectionText += ","; }
                            selectionText += queryText;
                        }
                    }
                }

                if(!string.IsNullOrEmpty(selectionText))
                {
                    Clipboard.SetDataObject(selectionText);
                }

                // Marked handled even when nothing was copied, so the default copy never runs.
                e.Handled = true;
                return;
            }
            // Ctrl+V is ignored when the clipboard holds no text, so only text can be pasted into
            // the box.
            if (e.IsKeyPack(Key.V, ModifierKeys.Control) && !Clipboard.ContainsText())
            {
                e.Handled = true;
                return;
            }

            // handle back space and delete down
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                // Decrements i, and at zero or below the popup is hidden.
                i--;
                if (i <= 0)
                {
                    Thicking.Visibility = Visibility.Hidden;
                }
                IsFromBack = true;
                // Appends every box container to Remove_Event_List without clearing it first.
                foreach (Inline inline in pa.Inlines)
                {
                    InlineUIContainer temp = inline as InlineUIContainer;
                    if (temp != null)
                    {
                        Remove_Event_List.Add(temp);
                    }

                }
                #region get name
                try
                {
                    // Pairs boxes and MainControlList entries by index and copies each entry's
                    // Securityzs into the Tag of the box at the same position.
                    int count_lsv = MainControlList.Count;
                    for (int n = 0; n < count_lsv; n++)
                    {
                        if (Remove_Event_List[n].Child is TitleBoxSeachItem && MainControlList[n].Securityzs != null)
                        { (Remove_Event_List[n].Child as TitleBoxSeachItem).Tag = MainControlList[n].Securityzs; }
                    }
                }
                catch (Exception)
                {
                    // If the indexing above throws, Remove_Event_List is cleared and rebuilt from
                    // the current containers, leaving the Tags as they were.
                    if (Remove_Event_List.Count != 0)
                    {
                        Remove_Event_List.Clear();
                    }
                    foreach (Inline inline in pa.Inlines)
                    {
                        InlineUIContainer temp = inline as InlineUIContainer;
                        if (temp != null)
                        {
                            Remove_Event_List.Add(temp);
                        }
                    }
                }
                #endregion
                // Returns without setting Handled, so InputBox still performs the deletion itself;
                // the isMax guard below is not reached for these keys.
                return;
            }

            // While text is over MaxLength or a split is queued, the key is swallowed, but the
            // code below still runs, so Enter and Space can still commit.
            if (isMax || InvokeOperation != null)
            {
                e.Handled = true;
            }

            #region 统计保留之前的输入框个数
            List<TitleBoxSeachItem> oldList = new List<TitleBoxSeachItem>();
            foreach (Inline inline in pa.Inlines)
            {
                if (inline is InlineUIContainer)
                {
                    oldList.Add((inline as InlineUIContainer).Child as TitleBoxSeachItem);
                }
            }
            int oldCount = oldList.Count;
            #endregion

            // Enter and Space commit the current text as a box, unless the popup was open and has
            // taken the key.
            if (e.Key == Key.Enter || e.Key == Key.Space)
            {
                if (!IsFromThickingDown)
                {
                    AddNewQueryItem();
                }

                // The flag is cleared after every commit, so the next Enter or Space creates a box
                // unless the popup handles a key again.
                IsFromThickingDown = false;

                oldList.Clear();
                foreach (Inline inline in pa.Inlines)
                {
                    if (inline is InlineUIContainer)
                    {
                        oldList.Add((inline as InlineUIContainer).Child as TitleBoxSeachItem);
                    }
                }
                // Resets i after a commit.
                i = 0;

                // Handled, so no newline or space is inserted into the box.
                e.Handled = true;

            }



        }

        /// <summary>
        /// get security in inputbox
        /// </summary>
        /// <param name="pa"></param>
        public void getSeucrityDataInBox(Paragraph pa)
        {
            // Collects the Security Tags of the Runs in the given paragraph into
            // SecurityInputboxList. The limit is checked before each add, so the list never grows
            // past three through this method.
            foreach (Inline inline in pa.Inlines)
            {
                if (inline is Run)
                {
                    Run run = inline as Run;
                    if (run.Tag != null)
                    {
                        object obj = run.Tag;
                        if (obj is Security && IsCanAddSecurityList())
                        {
                            // 添加SecurityInputboxList
                            SecurityInputboxList.Add(((Security)obj));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 判断添加boxSecurity 是否可以
        /// </summary>
        /// <returns></returns>
        private bool IsCanAddSecurityList()
        {
            // The cap of three also gates OnInputTextChanged, which does nothing once the list is
            // full.
            if (SecurityInputboxList.Count >= 3)
            {
                return false;
            }
            return true;
        }

        
        public void InputBoxShowed()
        {
            this.InputBox.Focus();
        }
        private void OnPreviewMouseOver(object o, MouseEventArgs e)
        {
            // Hit-tests the mouse position. With snapToText false, pos is null when the pointer is
            // not over content.
            TextPointer pos = InputBox.GetPositionFromPoint(e.GetPosition(InputBox), false);
            if (pos == null)
            {
                // Hides the close button of the box hovered last and forgets it.
                if (MouseOverZH != null)
                {
                    MouseOverZH.close.Visibility = Visibility.Hidden;
                    MouseOverZH = null;
                }

                return;
            }

            // The element next to the pointer in its logical direction is the box under the mouse,
            // if there is one.
            UIElement element =
                pos.GetAdjacentElement(pos.LogicalDirection) as UIElement;

            if (element != null && element is TitleBoxSeachItem)
            {
                TitleBoxSeachItem temp = element as TitleBoxSeachItem;
                // Moving straight from one box to another hides the old box's close button before
                // the new one is shown, so at most one is visible.
                if (MouseOverZH != null && temp != MouseOverZH) { MouseOverZH.close.Visibility = Visibility.Hidden; }
                MouseOverZH = temp;
                InputBox.Cursor = Cursors.Arrow;
                temp.close.Visibility = Visibility.Visible;
                MouseOverZH = temp;
            }
            else
            {
                if (MouseOverZH != null)
                {
                    MouseOverZH.close.Visibility = Visibility.Hidden;
                    MouseOverZH = null;
                }
            }
        }

        private void OnPreviewInputMouseDown(object o, MouseButtonEventArgs e)
        {
            // While the popup is open, every mouse press on the box is swallowed.
            if (Thicking.Visibility == Visibility.Visible)
            {
                e.Handled = true;
                return;
            }

            // Compares the enum's name. A right click clears the context menu and is swallowed, so
            // no menu appears.
            if (e.ChangedButton.ToString().Equals("Right")) // 右键单击
            {
                InputBox.ContextMenu = null;
                e.Handled = true;
                return;
            }

            TextPointer pos = InputBox.GetPositionFromPoint(e.GetPosition(InputBox), false);

            if (pos == null)
            {
                return;
            }
            List<Run> Event_lastrun = new List<Run>();

            foreach (Inline inline in pa.Inlines)
            {
                if (!(inline is InlineUIContainer))
                {
                    Run temp = inline as Run;
                    if (temp != null)
                    {
                        Event_lastrun.Add(temp);
                    }
                }
            }

            try
            {
                UIElement element =
                pos.GetAdjacentElement(pos.LogicalDirection) as UIElement;

                if (element != null && element is TitleBoxSeachItem)
                {
                    TitleBoxSeachItem temp = element as TitleBoxSeachItem;
                    Point p = e.GetPosition(temp);
                    // Only a click in the right-hand 10 pixels, above the bottom 10 pixels,
                    // removes the box. For example, on an 80 by 24 box, a click at X 75, Y 8
                    // removes it, and a click at X 40 does not.
                    if (p.X > temp.ActualWidth - 10 && p.Y < temp.ActualHeight - 10)
                    {
                        // 移除此Inline

                        InlineUIContainer container = temp.Parent as InlineUIContainer;
                        TitleBoxSeachItem tem_v = container.Child as TitleBoxSeachItem;
                        // The Tag must be a Security or null. Any other type makes this cast throw
                        // before anything is removed, and the outer catch ends the click
                        // unhandled.
                        Security _name = (Security)tem_v.Tag;
                        pa.Inlines.Remove(container);
                        // The matching MainControlList entry is found by Security equality with
                        // the removed box's Tag.
                        List<TempItemInputBox> _li = MainControlList.Where(item => item.Securityzs != null && item.Securityzs.Equals(_name)).ToList();
                        try
                        {
                            if (_li.Count != 0)
                            {
                                TempItemInputBox tempitem = _li[0];
                                MainControlList.Remove(tempitem);
                            }
                            else
                            {
                                // With no Security match, the entry is found by name instead.
                                // Names have ';' stripped, and each name still shown by a
                                // remaining box is struck out; the first name left over identifies
                                // the entry to remove.
                                List<string> ErrorNAME = new List<string>();//容器中心的文本框个数
                                List<string> ID = MainControlList.Select(it => it.Name).ToList();//列表中需要的名称
                                List<string> listmain = new List<string>();//需要的名称去除分号
                                foreach (var item in ID)
                                {
                                    if (item.Contains(";"))
                                    {
                                        string itm = item.Replace(";", "");
                                        listmain.Add(itm);
                                    }
                                    else
                                    {
                                        listmain.Add(item);
                                    }
                                }
                                //容器中的所有非text box
                                foreach (Inline inline in pa.Inlines)
                                {
                                    InlineUIContainer temptext = inline as InlineUIContainer;
                                    if (temptext != null)
                                    {
                                        TitleBoxSeachItem titemItemAdd = temptext.Child as TitleBoxSeachItem;
                                        if (titemItemAdd != null)
                                        {
                                            if (titemItemAdd.Value != null)
                                            {
                                                ErrorNAME.Add(titemItemAdd.Value);
                                            }
                                        }
                                    }
                                }
                                if (ErrorNAME.Count != 0)
                                {
                                    foreach (var item in ErrorNAME)
                                    {
                                        // Remove drops only the first equal name, so duplicate
                                        // names are struck out one per remaining box.
                                        if (listmain.Contains(item))
                                        {
                                            listmain.Remove(item);
                                        }
                                    }

                                    // For example, entries named "AAA" and "BBB" with one box
                                    // "BBB" left give listmain ["AAA"], so the entry named "AAA"
                                    // is removed.
                                    if (listmain.Count != 0)
                                    {
                                        List<TempItemInputBox> listTemp = MainControlList.Where(item => item.Name.Equals(listmain[0])).ToList();
                                        if (listTemp.Count != 0)
                                        {
                                            MainControlList.Remove(listTemp[0]);
                                        }
                                    }
                                }
                                // When no boxes remain and exactly one name was left, the first
                                // entry is removed.
                                if (ErrorNAME.Count.Equals(0) & listmain.Count.Equals(1))
                                {
                                    if (MainControlList.Count != 0)
                                    {
                                        MainControlList.RemoveAt(0);
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // If the lookup throws, the first entry is removed, so one entry still
                            // leaves MainControlList for the removed box.
                            if (MainControlList.Count != 0)
                            {
                                MainControlList.RemoveAt(0);
                            }
                        }
                        // Set only when a box was removed; other clicks go on to InputBox
                        // normally.
                        e.Handled = true;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        private void InputBoxOpen()
        {
            // Turns IsCanAddInControlBox on and focuses InputBox; InputBoxClose turns it off
            // again.
            IsCanAddInControlBox = true;
            this.InputBox.Focus();
        }
        private void InputBoxClose()
        {
            IsCanAddInControlBox = false;
        }

        public void OnInputTextChanged(object o, TextChangedEventArgs e)
        {
            // Once SecurityInputboxList holds three entries, text changes are ignored.
            if (!IsCanAddSecurityList())
            {
                return;
            }
            // Returns while InvokeAddNewQueryItem is running or queued, so text changes made by
            // the split itself are not scanned again.
            if (isAdding || InvokeOperation != null)
            {
                return;
            }

            // Works on a snapshot of the Runs, because the queued split changes pa.Inlines later.
            List<Inline> inlines = pa.Inlines.Where(run => (run is Run)).ToList();
            foreach (Run run in inlines)
            {
                int count = run.Text.Length;
                // Separators are tested in the order ASCII comma, ASCII semicolon, full-width
                // comma, full-width semicolon, and only the first found is used. A Run holding
                // both ',' and ';' is split on ',' alone.
                if (run.Text.Contains(","))
                {
                    // The handler detaches before queuing the split; InvokeAddNewQueryItem
                    // reattaches it when it finishes.
                    InputBox.TextChanged -= OnInputTextChanged;
                    InvokeOperation = this.Dispatcher.BeginInvoke(new Action<char, Run>(InvokeAddNewQueryItem), ',', run);
                }
                else if (run.Text.Contains(";"))
                {
                    InputBox.TextChanged -= OnInputTextChanged;
                    InvokeOperation = this.Dispatcher.BeginInvoke(new Action<char, Run>(InvokeAddNewQueryItem), ';', run);
                }
                else if (run.Text.Contains("，"))
                {
                    InputBox.TextChanged -= OnInputTextChanged;
                    InvokeOperation = this.Dispatcher.BeginInvoke(new Action<char, Run>(InvokeAddNewQueryItem), '，', run);
                }
                else if (run.Text.Contains("；"))
                {
                    InputBox.TextChanged -= OnInputTextChanged;
                    InvokeOperation = this.Dispatcher.BeginInvoke(new Action<char, Run>(InvokeAddNewQueryItem), '；', run);
                }

                // Keeps typed Runs centred on the line, like the box containers.
                if (run.BaselineAlignment != BaselineAlignment.Center)
                {
                    run.BaselineAlignment = BaselineAlignment.Center;
                }

                // max length
                if (count > MaxLength)
                {
                    // A Run longer than MaxLength sets isMax and stops the scan. isMax then makes
                    // OnInputPreviewKeyDown swallow keys until a later scan or a split clears it.
                    isMax = true;
                    break;
                }

                isMax = false;

                // check if for iwencai query 
                if (InvokeOperation == null)
                {
                    try
                    {
                        // The popup is updated only for the Run that ends at the caret, meaning
                        // the one being typed.
                        if (run.ContentEnd.CompareTo(InputBox.CaretPosition) == 0)
                        {
                            Rect rect = run.ContentStart.GetCharacterRect(LogicalDirection.Forward);
                            double left = rect.Left;
                            // Subtracts a width of zero, so left stays the Run's left edge.
                            double panelActualWidth = 0;
                            left -= panelActualWidth;
                            if (string.IsNullOrEmpty(run.Text))
                            {
                                Thicking.Visibility = Visibility.Hidden;
                            }
                            else if (Thicking.GetIwencaiQuery() != run.Text)
                            {
                                // The popup is refreshed only when the query changes, so repeated
                                // events for the same text do not move it.
                                Thicking.SetIwencaiQuery(run.Text);
                                // Places the popup under the Run. For example, a default left
                                // margin of 5 and a Run starting at X 120 give a left margin of
                                // 125, with the top fixed at 33.
                                Thicking.Margin = new Thickness(ThickingDefaultMargin.Left + left, 33, 0, 0);

                                //赋值每次查询到的，添加进去的Run
                                Thicking.ReleatedRun = run;
                                // Records which Run the popup's suggestions apply to.
                                Thicking.Visibility = Visibility.Visible;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                }

            }

            // With no Runs left, the popup is hidden.
            if (inlines.Count == 0)
            {
                Thicking.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Runs on the Dispatcher after OnInputTextChanged. It merges the text of consecutive Runs,
        /// empties those Runs and inserts one box per non-empty piece of that text, split on the
        /// given separator. isAdding blocks re-entry from the text changes it causes.
        /// </summary>
        public void InvokeAddNewQueryItem(char split, Run runwithSecurity)
        {
            isAdding = true;
            List<Inline> list = pa.Inlines.ToList();
            string name = string.Empty;
            Inline NowIn = null;
            List<object> tagList = new List<object>();
            foreach (Inline inline in list)
            {
                // NowIn ends up as the last inline, which is where leftover text is inserted after
                // the loop.
                NowIn = inline;
                if (inline is Run)
                {
                    Run run = inline as Run;
                    name += run.Text;
                    // Each Run's Tag is kept in order, so split pieces can take back their own
                    // Tags when BeforeHand_ReSet is set.
                    tagList.Add(run.Tag);
                    //尝试将Tag存储
                    run.Text = string.Empty;
                    run.BaselineAlignment = BaselineAlignment.Center;
                }
                else if (!string.IsNullOrEmpty(name))
                {
                    // Text gathered before a box is split and inserted ahead of that box. For
                    // example, "AAA,BBB," split on ',' gives "AAA", "BBB" and "", so two boxes are
                    // made.
                    string[] split_list = name.Split(split);
                    // pos counts empty pieces too, so a Tag is chosen by a piece's position in the
                    // raw split.
                    int pos = -1;
                    foreach (string item in split_list)
                    {
                        pos++;
                        if (!string.IsNullOrEmpty(item))
                        {
                            InlineUIContainer queryBox = new InlineUIContainer() { BaselineAlignment = BaselineAlignment.Center };
                            TitleBoxSeachItem titemItem = new TitleBoxSeachItem() { Value = item, Height = ItemHeight };
                            // Without BeforeHand_ReSet, or once tagList runs out, every piece
                            // takes the Tag of the Run that held the separator.
                            if (BeforeHand_ReSet && pos < tagList.Count)
                            {
                                titemItem.Tag = tagList[pos];
                            }
                            else
                            {
                                titemItem.Tag = runwithSecurity.Tag;
                            }
                            queryBox.Child = titemItem;
                            pa.Inlines.InsertBefore(inline, queryBox);
                            SetPointerEnd();
                            name = string.Empty;
                        }
                    }
                    // BeforeHand_ReSet affects only the first group of text that is split.
                    BeforeHand_ReSet = false;
                }
            }

            // Text after the last box is inserted before the final inline, so the emptied trailing
            // Run stays last and keeps the caret.
            if (!string.IsNullOrEmpty(name))
            {
                var arr = name.Split(split).ToList();
                foreach (string item in arr)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        InlineUIContainer queryBox = new InlineUIContainer() { BaselineAlignment = BaselineAlignment.Center };
                        TitleBoxSeachItem titemItem = new TitleBoxSeachItem() { Value = item, Height = ItemHeight };
                        if (BeforeHand_ReSet)
                        {
                            List<string> arr1 = arr.Where(it => it != "").ToList();
                            // Here the index counts non-empty pieces only, and a repeated piece
                            // takes the index of its first occurrence. For example, "AAA,,BBB"
                            // gives BBB index 1.
                            int idx = arr1.IndexOf(item);
                            titemItem.Tag = idx < tagList.Count ? tagList[idx] : runwithSecurity.Tag;
                        }
                        else
                        {
                            titemItem.Tag = runwithSecurity.Tag;
                        }
                        queryBox.Child = titemItem;
                        pa.Inlines.InsertBefore(NowIn, queryBox);
                        SetPointerEnd();
                        name = string.Empty;
                    }
                }
                BeforeHand_ReSet = false;
            }


            // Clears both flags, so typing and text scanning resume.
            isAdding = false;
            isMax = false;

            // When NofityQuery returns true, the loading state is shown.
            if (NofityQuery())
            {
                CastResult(ResultType.Lodding);
            }

            // Clearing InvokeOperation ends the key swallowing in OnInputPreviewKeyDown and lets
            // OnInputTextChanged scan again.
            InvokeOperation = null;

            #region 对容器进行逻辑判定，如果大于默认的个数，则回退一个
            List<Run> runs = new List<Run>(); ;
            List<TitleBoxSeachItem> titles = new List<TitleBoxSeachItem>();
            foreach (Inline inline in pa.Inlines)
            {
                InlineUIContainer containers = inline as InlineUIContainer;
                if (containers != null)
                {
                    TitleBoxSeachItem child = (containers).Child as TitleBoxSeachItem;
                    if (child != null)
                    {
                        titles.Add(child);
                    }
                }
                else
                {
                    Run temp = inline as Run;
                    if (temp != null)
                    {
                        runs.Add(temp);
                    }
                }
            }

            // If there are more boxes than MainControlList entries, one untagged box is dropped.
            // titles cannot be empty here, because its count exceeds a count of zero or more.
            if (titles.Count > MainControlList.Count)
            {
                TitleBoxSeachItem lastOne = titles.Last();
                if (titles.Count != 0)
                {
                    // Removes the item from the local list only; the paragraph is trimmed below.
                    titles.Remove(lastOne);
                    //合并对应MainTextItem数量
                    List<Inline> list_textitem = new List<Inline>();
                    list_textitem = pa.Inlines.Where(item => item is InlineUIContainer).ToList();
                    if (list_textitem.Count != 0)
                    {
                        // Picks the first box whose Tag is null as the one to drop.
                        List<Inline> list_winthSeucrity = list_textitem.Where(it => ((it as InlineUIContainer).Child as TitleBoxSeachItem).Tag == null).ToList();
                        if (list_winthSeucrity.Count != 0)
                        {
                            Inline inline = list_winthSeucrity.FirstOrDefault<Inline>();
                            list_textitem.Remove(inline);
                            // Rebuilds the paragraph from the remaining containers only, so every
                            // Run is removed along with the dropped box.
                            pa.Inlines.Clear();
                            foreach (var item in list_textitem)
                            {
                                pa.Inlines.Add(item);
                            }
                        }
                    }

                }
            }
            #endregion

            // Hides the popup after every split and reattaches the text handler that
            // OnInputTextChanged detached.
            Thicking.Visibility = Visibility.Hidden;
            InputBox.TextChanged += OnInputTextChanged;
        }

        /// <summary>
        /// Returns its input unchanged.
        /// </summary>
        public string ReferredToAsConversion(string str)
        {
            return str;
        }
    }
}
