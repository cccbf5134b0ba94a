/*
 * Keeps a rich text input box of security tokens in step with MainControlList, and restores a
 * saved group of up to five securities. Each token in paragraph pa is an InlineUIContainer whose
 * TitleBoxSeachItem child carries a Security in its Tag. Tokens and entries are matched by
 * Security equality. Text-changed handlers and the sync methods compare the two collections, then
 * remove or reorder entries so the list follows what the box still shows. SetDefaultGroupLayout
 * empties both and calls ReadToXMLSetState, which writes each saved security back as a text run
 * plus entry or removes its control from one of three control lists.
 */
namespace Product.B2B
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.Xml.XPath;
    using Weldalio.Core;
    using Weldalio.Sdk;
    using Weldalio.UI;
    using Weldalio.UI.Controls;

    public partial class QuoteBarConfigBoard : UserControl, ISetThreeSecurity
    {
        /// <summary>
        /// Removes at most one stale entry per call. When the box holds fewer tokens than
        /// MainControlList has entries, the first entry whose Security no longer appears among the
        /// tokens is dropped. For example, entries A, B, C against tokens A, C give B, and B's
        /// entry is removed. Tokens that outnumber entries change nothing.
        /// </summary>
        private void SyNcChangedInputBox()
        {
            // Only embedded UI containers count as tokens; plain runs in the paragraph are
            // skipped.
            var allIUCs = new List<Inline>();
            foreach (var item in pa.Inlines)
            {
                if (item is InlineUIContainer)
                {
                    allIUCs.Add(item as InlineUIContainer);
                }
            }
            bool GuardNum = false;
            // Equal counts are taken as already in step, so the method returns without comparing
            // any securities.
            if (allIUCs.Count != this.MainControlList.Count)
            {
                GuardNum = true;
            }
            else
            {
                return;
            }
            if (GuardNum)
            {
                var MainlistSec = new List<Security>();
                var InputboxlistSec = new List<Security>();
                var needRemoveSecuity = new List<Security>();
                foreach (TempItemInputBox item in MainControlList)
                {
                    MainlistSec.Add(item.Securityzs);
                }
                foreach (var item in allIUCs)
                {
                    // Each token's child must be a TitleBoxSeachItem tagged with a Security; any
                    // other child or tag makes this cast throw.
                    InputboxlistSec.Add((Security)(((item as InlineUIContainer).Child as TitleBoxSeachItem).Tag));
                }
                if (MainControlList.Count > allIUCs.Count)
                {
                    // Except compares by Security equality and yields each missing security once,
                    // in entry order.
                    needRemoveSecuity = MainlistSec.Except(InputboxlistSec).ToList();
                }
                if (needRemoveSecuity.Count != 0)
                {
                    // Only the first missing security is handled, and only its first matching
                    // entry is removed, so a second deleted token needs another call.
                    var item = MainControlList.Where(it => it.Securityzs.Equals(needRemoveSecuity[0])).ToList();
                    MainControlList.Remove(item[0]);
                }
            }
        }
        /// <summary>
        /// Rebuilds MainControlList in the order the tokens now stand in the box. Each token with a
        /// non-null Tag and Value becomes a new entry named from Value. It takes FromId and SortId
        /// from the existing entry with the same Security, and from the last one when several
        /// match.
        /// </summary>
        private void SetSyncMainListBySort()
        {
            ObservableCollection<TempItemInputBox> newManlist = new ObservableCollection<TempItemInputBox>();
            foreach (var elem in pa.Inlines)
            {
                var item = elem as InlineUIContainer;
                if (item != null)
                {
                    var abc = item.Child as TitleBoxSeachItem;
                    if (abc != null)
                    {
                        TempItemInputBox it = new TempItemInputBox();
                        // A token missing its Tag or Value is left out, so the new list can end
                        // shorter than MainControlList and then nothing is reordered.
                        if (abc.Tag != null && abc.Value != null)
                        {
                            it.Name = abc.Value;
                            it.Securityzs = (Security)abc.Tag;
                            foreach (var st in MainControlList)
                            {
                                if (st.Securityzs.Equals(it.Securityzs))
                                {
                                    it.FromId = st.FromId;
                                    it.SortId = st.SortId;
                                }
                            }

                            newManlist.Add(it);

                        }
                    }


                }
            }
            var i = 0;
            foreach (var item in newManlist)
            {
                // The counts do not change inside this loop, so either every position is
                // overwritten or, on a count mismatch, none is. For example, entries A, B with
                // tokens B, A give the list B, A as new objects that keep their old ids.
                if (MainControlList.Count.Equals(newManlist.Count))
                {
                    MainControlList[i] = item;
                    i++;

                }
            }
        }

        /// <summary>
        /// Switches the current input language to the first installed one whose culture name is
        /// en-US or whose layout name matches the given name. With no match the current language
        /// stays as it is.
        /// </summary>
        private void ChangeinputToEnglish()
        {
            foreach (System.Windows.Forms.InputLanguage it in System.Windows.Forms.InputLanguage.InstalledInputLanguages)
            {
                if (it.Culture.Name.Trim().Equals("en-US") || it.LayoutName.Trim().Equals("美式键盘"))
                {
                    System.Windows.Forms.InputLanguage.CurrentInputLanguage = it;
                    break;
                }
            }
        }
        private void TextChangedForSort(object sender, TextChangedEventArgs e)
        {
            var mcl = MainControlList;
            List<Inline> nowInlines = pa.Inlines.Where(item => item is InlineUIContainer).ToList();

        }
        /// <summary>
        /// Returns the text with every ';' removed, the same separator FromResultListResetTxt
        /// appends to run text. For example "ABC;" becomes "ABC", and text without ';' comes back
        /// unchanged.
        /// </summary>
        private string qudiaoMaohao(string str)
        {
            if (str.Contains(";"))
            {
                str = str.Replace(";", "");
            }
            return str;
        }
        /// <summary>
        /// Builds a ToolTip style whose only setter sets the font size.
        /// </summary>
        private Style MakeToolTipStyle()
        {
            Style style = new Style(typeof(ToolTip));
            Setter setter = new Setter();
            setter.Property = Control.FontSizeProperty;
            // The value is a double literal because FontSize is a double property, and a boxed int
            // would not match the property type.
            setter.Value = 15.0;
            style.Setters.Add(setter);
            return style;
        }
        /// <summary>
        /// Every double click in the box is marked handled here, so handlers that skip handled
        /// events do not act on it.
        /// </summary>
        private void InputBox_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// Brings MainControlList in line with the box after tokens were deleted, but only when
        /// IsFromBack was set beforehand. Remove_Event_List holds the tokens seen before the
        /// change, and the first of them that is no longer in the box decides which entry goes.
        /// </summary>
        private void TextChangedForRemove(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!IsFromBack)
                {
                    return;
                }
                var RichTextBox_temp_num = 0;
                // The flag is cleared at once, so later text changes are ignored until IsFromBack
                // is set again.
                IsFromBack = false;
                var inputbox_items = new List<InlineUIContainer>();
                var beforeControls = new List<InlineUIContainer>();

                // RichTextBox_temp_num ends equal to inputbox_items.Count; both count only
                // embedded UI containers.
                foreach (var elem in this.pa.Inlines)
                {
                    var item = elem as InlineUIContainer;
                    if (item != null)
                    {
                        RichTextBox_temp_num++;
                        inputbox_items.Add(item);
                    }
                }
                // One token left out of five means the box has already dropped some tokens. Only
                // the entry matching the remaining token is kept, so the list then holds one entry.
                if (inputbox_items.Count == 1 && MainControlList.Count == 5)
                {
                    // A missing child or tag gives a null keepTag, and when no entry matches
                    // keepTag the first entry is the one kept.
                    var keepTag = (inputbox_items[0].Child as TitleBoxSeachItem)?.Tag;
                    var keep = MainControlList.FirstOrDefault(it => Equals(it.Securityzs, keepTag)) ?? MainControlList[0];
                    // Removing from the end leaves the indexes of entries not yet visited
                    // unchanged.
                    for (int i = MainControlList.Count - 1; i >= 0; i--)
                    {
                        if (MainControlList[i] != keep)
                        {
                            MainControlList.RemoveAt(i);
                        }
                    }
                    Remove_Event_List.Clear();
                    return;
                }
                // This runs when no token is left but the list still has entries. All entries are
                // removed from the front, so the list ends empty and matches the box.
                if (RichTextBox_temp_num == 0 && MainControlList.Count != 0)
                {
                    while (MainControlList.Count != 0)
                    {
                        MainControlList.RemoveAt(0);
                    }
                    Remove_Event_List.Clear();
                    return;
                }
                if (Remove_Event_List == null || inputbox_items.Count.Equals(0))
                {
                    Remove_Event_List.Clear();
                    return;
                }
                // Tokens from Remove_Event_List that are missing from the box are the ones just
                // deleted. For example, tokens T1, T2 before and only T1 now give T2.
                foreach (var item in Remove_Event_List)
                {
                    if (!inputbox_items.Contains(item))
                    {
                        beforeControls.Add(item);
                    }
                }
                // With no token missing, no entry is removed, but the list of earlier tokens is
                // still cleared for the next change.
                if (beforeControls.Count == 0)
                {
                    Remove_Event_List.Clear();
                    return;
                }

                TitleBoxSeachItem before_remove = beforeControls[0].Child as TitleBoxSeachItem;

                // Entries are matched by comparing their Security with the deleted token's Tag.
                var remove_List = MainControlList.Where(item => item.Securityzs.Equals(before_remove.Tag)).ToList();

                // Each count from one to five removes only the first matching entry, and more than
                // five matches remove nothing. Remove_Event_List is cleared on every path that
                // returns normally.
                if (remove_List.Count.Equals(5))
                {
                    this.MainControlList.Remove(remove_List[0]);
                }
                else if (remove_List.Count.Equals(4))
                {
                    this.MainControlList.Remove(remove_List[0]);
                }
                else if (remove_List.Count.Equals(3))
                {
                    this.MainControlList.Remove(remove_List[0]);
                }
                else if (remove_List.Count.Equals(2))
                {
                    this.MainControlList.Remove(remove_List[0]);
                }
                else if (remove_List.Count.Equals(1))
                {
                    this.MainControlList.Remove(remove_List[0]);
                }
                Remove_Event_List.Clear();
            }
            catch (Exception)
            {
                // Any exception resets both sides to empty. All entries are removed one by one and
                // every inline in the box is cleared, so list and box still agree.
                if (MainControlList.Count != 0)
                {
                    var length = MainControlList.Count;
                    for (int i = 0; i < length; i++)
                    {
                        MainControlList.RemoveAt(0);
                    }
                }
                pa.Inlines.Clear();

            }
        }

        /// <summary>
        /// Opens the popup and restarts its timer. Stopping first resets the interval, so a second
        /// call within two seconds keeps the tip open a full interval from the latest call. The
        /// popup's content, interval and closing Tick handler come from ShowBeforeTip, which must
        /// have run first.
        /// </summary>
        private void BeforeTipOpen()
        {
            before_tip_popup.IsOpen = true;
            before_tip_timer.Stop();
            before_tip_timer.Start();
        }
        /// <summary>
        /// Works like BeforeTipOpen for the other popup, and relies on ShowAfterTip for its
        /// content, interval and closing handler.
        /// </summary>
        private void AfterTipOpen()
        {
            after_tip_popup.IsOpen = true;
            after_tip_timer.Stop();
            after_tip_timer.Start();
        }
        /// <summary>
        /// Removes at most one control per call. For each security in turn it looks in
        /// listControl_two, then listControl_three, then listControl_one, and checks the next list
        /// only when the previous one had no match. A single exact match is removed and the method
        /// returns at once.
        /// </summary>
        private void FromResultListResetControl(List<SecurityInformation> list)
        {
            foreach (var item in list)
            {
                var sec = item.security;
                var find_list_control_index = listControl_two.Where(ite => ite.Sec.Equals(sec)).ToList();
                if (find_list_control_index.Count == 1)
                {
                    listControl_two.Remove(find_list_control_index[0]);
                    return;
                }
                else if (find_list_control_index.Count == 0)
                {
                    find_list_control_index = listControl_three.Where(ite => ite.Sec.Equals(sec)).ToList();
                    if (find_list_control_index.Count == 1)
                    {
                        listControl_three.Remove(find_list_control_index[0]);
                        return;
                    }
                }
                // listControl_one is reached only when neither listControl_two nor
                // listControl_three had any match. Several matches in one list end the search for
                // that security without removing anything. For example, with A found nowhere and B
                // found once in listControl_three, B's control is removed and the loop ends.
                if (find_list_control_index.Count == 0)
                {
                    find_list_control_index = listControl_one.Where(ite => ite.Sec.Equals(sec)).ToList();
                    if (find_list_control_index.Count == 1)
                    {
                        listControl_one.Remove(find_list_control_index[0]);
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Writes a saved security back into the box as a Run that shows the name plus ';' and is
        /// tagged with the Security. It then adds the entry that MapText builds from that run, so
        /// each restored run gets one entry.
        /// </summary>
        private void FromResultListResetTxt(SecurityInformation ss)
        {
            Run run = new Run()
            {
                Text = ss.sName + ";",
                Tag = ss.security
            };
            pa.Inlines.Add(run);
            MainControlList.Add(MapText(run));
        }
        /// <summary>
        /// Restores the saved group. The count from Configger selects how many saved entries are
        /// read, and each is restored by its whereFrom value: as a text run through
        /// FromResultListResetTxt, or by removing a control through FromResultListResetControl.
        /// Entries are handled in saved order, so text runs appear in that order. A count other
        /// than 1 to 5 restores nothing.
        /// </summary>
        public void ReadToXMLSetState()
        {
            // Convert.ToInt16 throws when the count is not numeric or lies outside the Int16
            // range.
            int length = Convert.ToInt16(this.Configger.GetAGoupCount());
            var MomentList = new List<SecurityInformation>();
            switch (length)
            {
                case 1:
                    SecurityInformation state_one = Configger.GetA_One_SecurityInformation();
                    string source_fromone = state_one.whereFrom;
                    // A null whereFrom throws here, and a value that matches neither constant
                    // leaves that entry unrestored.
                    if (source_fromone.Equals(XMLPosition.IsFromTxt))
                    {
                        FromResultListResetTxt(state_one);
                    }
                    else if (source_fromone.Equals(XMLPosition.IsFromUserControl))
                    {
                        MomentList.Add(state_one);
                        FromResultListResetControl(MomentList);
                    }
                    break;
                case 2:
                    SecurityInformation two_state_one = Configger.GetA_One_SecurityInformation();
                    SecurityInformation two_state_two = Configger.GetA_Two_SecurityInformation();
                    if (two_state_one.whereFrom.Equals(XMLPosition.IsFromTxt))
                    {
                        this.FromResultListResetTxt(two_state_one);
                    }
                    else if (two_state_one.whereFrom.Equals(XMLPosition.IsFromUserControl))
                    {
                        MomentList.Add(two_state_one);
                        this.FromResultListResetControl(MomentList);
                    }
                    if (two_state_two.whereFrom.Equals(XMLPosition.IsFromTxt))
                    {
                        FromResultListResetTxt(two_state_two);
                    }
                    else if (two_state_two.whereFrom.Equals(XMLPosition.IsFromUserControl))
                    {
                        MomentList.Add(two_state_one);
                        MomentList.Add(two_state_two);
                        FromResultListResetControl(MomentList);
                    }
                    break;
                case 3:
                    SecurityInformation three_state_one = this.Configger.GetA_One_SecurityInformation();
                    SecurityInformation three_state_two = this.Configger.GetA_Two_SecurityInformation();
                    SecurityInformation three_state_three = this.Configger.GetA_Three_SecurityInformation();
                    // From three entries on, MomentList holds all of them before any is restored.
                    // Each user-control entry therefore starts a pass over the whole group that
                    // removes at most one control.
                    MomentList.Add(three_state_one);
                    MomentList.Add(three_state_two);
                    MomentList.Add(three_state_three);
                    if (three_state_one.whereFrom.Equals(XMLPosition.IsFromTxt))
                    {
                        FromResultListResetTxt(three_state_one);
                    }
                    else if (three_state_one.whereFrom.Equals(XMLPosition.IsFromUserControl))
                    {
                        this.FromResultListResetControl(MomentList);
                    }
                    if (three_state_two.whereFrom.Equals(XMLPosition.IsFromTxt))
                    {
                        FromResultListResetTxt(three_state_two);
                    }
                    else if (three_state_two.whereFrom.Equals(XMLPosition.IsFromUserControl))
                    {
                        this.FromResultListResetControl(MomentList);
                    }
                    if (three_state_three.whereFrom.Equals(XMLPosition.IsFromTxt))
                    {
                        FromResultListResetTxt(three_state_three);
                    }
                    else if (three_state_three.whereFrom.Equals(XMLPosition.IsFromUserControl))
                    {
                        FromResultListResetControl(MomentList);
                    }
                    break;
                case 4:
                    SecurityInformation four_state_one = this.Configger.GetA_One_SecurityInformation();
                    SecurityInformation four_state_two = this.Configger.GetA_Two_SecurityInformation();
                    SecurityInformation four_state_three = this.Configger.GetA_Three_SecurityInformation();
                    SecurityInformation four_state_four = this.Configger.GetA_Four_SecurityInformation();
                    MomentList.Add(four_state_one);
                    MomentList.Add(four_state_two);
                    MomentList.Add(four_state_three);
                    MomentList.Add(four_state_four);
                    if (four_state_one.whereFrom.Equals(XMLPosition.IsFromTxt))
                    {
                        FromResultListResetTxt(four_state_one);
                    }
                    else if (four_state_one.whereFrom.Equals(XMLPosition.IsFromUserControl))
                    {
                        this.FromResultListResetControl(MomentList);
                    }
                    if (four_state_two.whereFrom.Equals(XMLPosition.IsFromTxt))
                    {
                        FromResultListResetTxt(four_state_two);
                    }
                    else if (four_state_two.whereFrom.Equals(XMLPosition.IsFromUserControl))
                    {
                        this.FromResultListResetControl(MomentList);
                    }
                    if (four_state_three.whereFrom.Equals(XMLPosition.IsFromTxt))
                    {
                        FromResultListResetTxt(four_state_three);
                    }
                    else if (four_state_three.whereFrom.Equals(XMLPosition.IsFromUserControl))
                    {
                        this.FromResultListResetControl(MomentList);
                    }
                    if (four_state_four.whereFrom.Equals(XMLPosition.IsFromTxt))
                    {
                        FromResultListResetTxt(four_state_four);
                    }
                    else if (four_state_four.whereFrom.Equals(XMLPosition.IsFromUserControl))
                    {
                        this.FromResultListResetControl(MomentList);
                    }
                    break;
                case 5:
                    SecurityInformation five_state_one = this.Configger.GetA_One_SecurityInformation();
                    SecurityInformation five_state_two = this.Configger.GetA_Two_SecurityInformation();
                    SecurityInformation five_state_three = this.Configger.GetA_Three_SecurityInformation();
                    SecurityInformation five_state_four = this.Configger.GetA_Four_SecurityInformation();
                    SecurityInformation five_state_five = this.Configger.GetA_Five_SecurityInformation();
                    MomentList.Add(five_state_one);
                    MomentList.Add(five_state_two);
                    MomentList.Add(five_state_three);
                    MomentList.Add(five_state_four);
                    MomentList.Add(five_state_five);
                    if (five_state_one.whereFrom.Equals(XMLPosition.IsFromTxt))
                    {
                        FromResultListResetTxt(five_state_one);
                    }
                    else if (five_state_one.whereFrom.Equals(XMLPosition.IsFromUserControl))
                    {
                        this.FromResultListResetControl(MomentList);
                    }
                    if (five_state_two.whereFrom.Equals(XMLPosition.IsFromTxt))
                    {
                        this.FromResultListResetTxt(five_state_two);
                    }
                    else if (five_state_two.whereFrom.Equals(XMLPosition.IsFromUserControl))
                    {
                        FromResultListResetControl(MomentList);
                    }
                    if (five_state_three.whereFrom.Equals(XMLPosition.IsFromTxt))
                    {
                        FromResultListResetTxt(five_state_three);
                    }
                    else if (five_state_three.whereFrom.Equals(XMLPosition.IsFromUserControl))
                    {
                        FromResultListResetControl(MomentList);
                    }
                    if (five_state_four.whereFrom.Equals(XMLPosition.IsFromTxt))
                    {
                        FromResultListResetTxt(five_state_four);
                    }
                    else if (five_state_four.whereFrom.Equals(XMLPosition.IsFromUserControl))
                    {
                        FromResultListResetControl(MomentList);
                    }
                    if (five_state_five.whereFrom.Equals(XMLPosition.IsFromTxt))
                    {
                        FromResultListResetTxt(five_state_five);
                    }
                    else if (five_state_five.whereFrom.Equals(XMLPosition.IsFromUserControl))
                    {
                        FromResultListResetControl(MomentList);
                    }
                    break;
            }
        }
        /// <summary>
        /// Replaces the current group with the saved one. It empties MainControlList, clears the
        /// box, reloads through ReadToXMLSetState and puts the caret at the end.
        /// </summary>
        private void SetDefaultGroupLayout(string GroupNode)
        {
            ObservableCollection<TempItemInputBox> tempList = new ObservableCollection<TempItemInputBox>();
            var mainlength = MainControlList.Count;
            for (int i = 0; i < mainlength; i++)
            {
                tempList.Add(MainControlList[i]);
            }
            // Removing index 0 once per original entry empties the list one item at a time, and
            // each removal raises its own change notification.
            for (int i = 0; i < mainlength; i++)
            {
                MainControlList.RemoveAt(0);
            }
            // Both sides are emptied before reloading because ReadToXMLSetState only adds runs and
            // entries. Without this, the saved group would be appended after the old one.
            if (pa.Inlines.Count != 0)
            {
                pa.Inlines.Clear();
            }
            this.ReadToXMLSetState();
            this.SetPointerEnd();
        }
        private List<Run> FromTextAddBox(List<SecurityInformation> l1, ObservableCollection<TempItemInputBox> l2)
        {
            var result = new List<System.Windows.Documents.Run>();
            ObservableCollection<Security> l1_list = new ObservableCollection<Security>();
            ObservableCollection<Security> l2_list = new ObservableCollection<Security>();
            ObservableCollection<Security> l1_without_l2 = new ObservableCollection<Security>();
            foreach (var item in l1)
            {
                var sec = item.security;
                l1_list.Add(sec);
            }
            foreach (var item in l2)
            {
                var sec = item.Securityzs;
                l2_list.Add(sec);
            }
            foreach (var item in l1_list)
            {
                if (!l2_list.Contains(item))
                {
                    l1_without_l2.Add(item);
                }

            }
            if (l1_without_l2.Count.Equals(1))
            {
                foreach (var item in l1)
                {
                    item.security.Equals(l1[0]);
                }
            }
            if (l2.Count.Equals(2))
            {
                Run run = new Run();
            }
            else if (l2.Count.Equals(1))
            {
            }
            else if (l2.Count.Equals(0))
            {
            }
            foreach (var item in l1_list)
            {
                Run run = new Run();
            }
            return result;
        }
        /// <summary>
        /// 将光标控制在最后文字的后面。
        /// </summary>
        public void SetPointerEnd()
        {
            // Focus comes first, so the empty selection placed at ContentEnd shows as the caret
            // after the last content.
            InputBox.Focus();
            TextPointer tpe = InputBox.Document.ContentEnd;
            InputBox.Selection.Select(tpe, tpe);
        }
        /// <summary>
        /// Empties MainControlList when it has entries, then removes from listControl_one every
        /// control whose Sec is a key of B2BProduct.TabConfig.BottomNormalSecurityIndex. Both
        /// branches end with this same removal. Nothing happens when listControl_one is null.
        /// </summary>
        public void ResetAGroup()
        {
            if (listControl_one != null)
            {
                if (this.MainControlList.Count == 0)
                {
                    // The matches are copied with ToList before any is removed, so listControl_one
                    // is not changed while the query is still reading it.
                    var removeControlList = listControl_one.Where(ite => B2BProduct.TabConfig.BottomNormalSecurityIndex.Keys.Contains(ite.Sec)).ToList();
                    foreach (var item in removeControlList)
                    {
                        listControl_one.Remove(item);
                    }
                }
                else if (this.MainControlList.Count != 0)
                {
                    var length = this.MainControlList.Count;
                    for (int i = 0; i < length; i++)
                    {
                        this.MainControlList.RemoveAt(0);
                    }
                    var removeControlList = listControl_one.Where(ite => B2BProduct.TabConfig.BottomNormalSecurityIndex.Keys.Contains(ite.Sec)).ToList();
                    foreach (var item in removeControlList)
                    {
                        listControl_one.Remove(item);
                    }
                }
            }
        }
        /// <summary>
        /// Builds the content and behaviour of the first tip popup without showing it, and must run
        /// before BeforeTipOpen opens it. The popup is a rounded Border around a Label holding the
        /// message TextBlock. It is centred on this control, shifted by a 400 top margin, and
        /// closes after two seconds or on a click outside.
        /// </summary>
        public void ShowBeforeTip()
        {
            Label label = new Label() { Padding = new Thickness(5, 2, 5, 2) };
            Border border = new Border() { CornerRadius = new System.Windows.CornerRadius(3) };
            border.Child = label;
            border.SetBackgroundKey(BrushKeys.L2);
            before_tip_popup.Child = border;
            var text = new System.Windows.Controls.TextBlock() { Text = "请至少添加一个指数" };
            label.Content = text;
            before_tip_popup.Margin = new System.Windows.Thickness(0, 400, 0, 0);
            before_tip_popup.PlacementTarget = this;
            // A NaN width lets the label size itself to its text, up to MaxWidth 450.
            label.Width = double.NaN;
            label.MaxWidth = 450;
            label.Height = 40;
            text.SetForegroundKey(BrushKeys.DataUnchanged);
            text.SetFontSizeKey(FontKeys.Bigger);
            label.HorizontalContentAlignment = HorizontalAlignment.Center;
            label.VerticalContentAlignment = VerticalAlignment.Center;
            before_tip_popup.Focusable = true;
            before_tip_popup.Width = double.NaN;
            before_tip_popup.Height = 42;
            // AllowsTransparency lets the rounded border corners show without a filled popup
            // background behind them.
            before_tip_popup.AllowsTransparency = true;
            before_tip_popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Center;
            before_tip_popup.StaysOpen = false;
            before_tip_popup.IsOpen = false;
            // The timer fires once after two seconds; its handler closes the popup and stops the
            // timer, so the next BeforeTipOpen starts a fresh interval.
            before_tip_timer.Interval = new TimeSpan(0, 0, 2);
            before_tip_timer.Tick += (sender, e1) =>
            {
                before_tip_popup.IsOpen = false;
                before_tip_timer.Stop();
            };

        }


        /// <summary>
        /// Builds the second tip popup the same way as ShowBeforeTip, with its own message, popup
        /// and timer, and must run before AfterTipOpen.
        /// </summary>
        public void ShowAfterTip()
        {
            Label label = new Label() { Padding = new Thickness(5, 2, 5, 2) };
            Border border = new Border() { CornerRadius = new System.Windows.CornerRadius(3) };
            border.Child = label;
            border.SetBackgroundKey(BrushKeys.L2);
            after_tip_popup.Child = border;
            var text = new System.Windows.Controls.TextBlock() { Text = "添加已达上限" };
            label.Content = text;
            after_tip_popup.Margin = new System.Windows.Thickness(0, 400, 0, 0);
            after_tip_popup.PlacementTarget = this;
            label.Width = double.NaN;
            label.MaxWidth = 450;
            label.Height = 40;
            text.SetForegroundKey(BrushKeys.DataUnchanged);
            text.SetFontSizeKey(FontKeys.Bigger);
            label.HorizontalContentAlignment = HorizontalAlignment.Center;
            label.VerticalContentAlignment = VerticalAlignment.Center;
            after_tip_popup.Focusable = true;
            after_tip_popup.Width = double.NaN;
            after_tip_popup.Height = 42;
            after_tip_popup.AllowsTransparency = true;
            after_tip_popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Center;
            after_tip_popup.StaysOpen = false;
            after_tip_popup.IsOpen = false;
            after_tip_timer.Interval = new TimeSpan(0, 0, 2);
            after_tip_timer.Tick += (sender, e1) =>
            {
                after_tip_popup.IsOpen = false;
                after_tip_timer.Stop();
            };

        }
        /// <summary>
        /// Empties SecurityInputboxList; the Count check skips the Clear call when the list is
        /// already empty.
        /// </summary>
        private void ClearList()
        {
            if (SecurityInputboxList.Count != 0)
            {
                SecurityInputboxList.Clear();
            }
        }


    }
}
