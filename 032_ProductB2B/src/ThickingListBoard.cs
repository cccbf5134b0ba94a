/*
 * Shows a dropdown of at most five security suggestions under the quote bar's input and writes the
 * chosen one into the run being typed. SetIwencaiQuery requests securities for the typed text and
 * fill_options_from_code_list_items puts the reply into five reusable rows, or a single
 * placeholder row when nothing matches. A row is committed either by a mouse press on it or by
 * Enter or Space forwarded to HandledKeyDown. A commit sets ReleatedRun's text to the name plus
 * ';' and tags it with the Security. It then registers the run with the nearest
 * QuoteBarConfigBoard and reorders that board's MainControlList to match chip order. The static
 * IsNull flag marks the no-result state and blocks selection in every instance.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.DataModel.Business;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Linq;
using Weldalio.Core.Interfaces;

namespace Product.B2B
{
    /// <summary>
    /// A UserControl whose content is a bordered ListBox. Rows are built once in the constructor
    /// and later only have their content, tag and visibility changed.
    /// </summary>
    class ThickingListBoard : UserControl
    {
        private Border border = new Border();

        public bool IsCanGoOnEvent = true;
        /// <summary>
        /// Set to true only by a keyboard commit in HandledKeyDown.
        /// </summary>
        public bool IsCanWriteInBox = false;

        public ThickingListBoard()
        {
            // Exactly five rows are created. This count must match the cap of five in
            // fill_options_from_code_list_items, which indexes the rows directly.
            for (int i = 0; i < 5; i++)
            {
                ListBoxItem item = new ListBoxItem
                {
                    Width = 240,
                };
                // The commit runs on PreviewMouseDown, so it happens on the press itself, before
                // the ListBox changes its selection. The row must hold a valid Security, a
                // non-null name and a code other than the no-result placeholder text.
                item.PreviewMouseDown += (sender, e) =>
                {
                    try
                    {
                        // While IsNull is set, the press is only marked handled and the popup
                        // stays open.
                        if (IsNull == false)
                        {
                            ListBoxItem bschose = sender as ListBoxItem;
                            if (ReleatedRun != null)
                            {
                                if (((bschose.Tag as Security) != null) && (Security.IsNullOrBad((Security)bschose.Tag) == false))
                                {
                                    if (((bschose.Content as ZSDock).Nzs != null))
                                    {
                                        if ((bschose.Content as ZSDock).Czs != "没有找到合适的股票")
                                        {
                                            ReleatedRun.Text = (bschose.Content as ZSDock).Nzs + ";";
                                            ReleatedRun.Tag = bschose.Tag;
                                            // If no QuoteBarConfigBoard encloses this control, the
                                            // run text and tag are still changed but nothing is
                                            // registered with a board.
                                            QuoteBarConfigBoard parent_module = this.get_nearest_parent_with_type<QuoteBarConfigBoard>();
                                            if (parent_module != null)
                                            {
                                                // Only the mouse path calls SetPointerEnd, and it
                                                // does so before the run is added to the board.
                                                parent_module.SetPointerEnd();
                                                parent_module.TxtInputList.Add(ReleatedRun);
                                                // Passes the same ';' character that ends the run
                                                // text.
                                                parent_module.InvokeAddNewQueryItem(';', ReleatedRun);
                                                IsCanGoOnEvent = false;
                                                // An exception while reordering is swallowed, so the
                                                // run already registered above stays in place.
                                                try
                                                {
                                                    SortParentMainList(parent_module);
                                                }
                                                catch (Exception)
                                                {
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                            // When results exist, the popup collapses after any press, even if the
                            // row failed the checks and nothing was written.
                            Visibility = Visibility.Collapsed;
                            e.Handled = true;
                        }
                        else
                        {
                            e.Handled = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception in the handler also closes the popup and consumes the
                        // press.
                        Visibility = Visibility.Collapsed;
                        e.Handled = true;
                    }



                };
                item.SetForegroundKey(BrushKeys.C2);
                liBstData.Items.Add(item);
            }
            base.Padding = new Thickness(3);
            liBstData.SetBackgroundKey(BrushKeys.F3);
            // Hiding clears ReleatedRun so that a later key or click cannot write into a run that
            // is no longer being edited. Both commit paths check it for null. Showing the popup
            // selects the first row.
            this.IsVisibleChanged += (sender, e) =>
            {
                if (!(bool)e.NewValue)
                    ReleatedRun = null;
                if (base.IsVisible == true)
                {
                    liBstData.SelectedIndex = 0;
                }
            };
            border.Child = liBstData;
            border.SetBorderBrushKey(BrushKeys.L4);
            border.BorderThickness = new Thickness(1);
            base.Content = border;
        }

        public static bool IsNull = false;

        /// <summary>
        /// Forwarded key handler from the input bar. Up and Down stay within the shown rows and
        /// are always consumed; Enter or Space commits the selected row only if it holds a valid
        /// security.
        /// </summary>
        public void HandledKeyDown(object o, KeyEventArgs e)
        {
            // While IsNull is set, every key forwarded here is consumed, including typing keys,
            // whether the popup is visible or not.
            if (IsNull)
            {
                e.Handled = true;
                return;
            }
            // When the popup is hidden, the key is left unhandled so the input bar processes it
            // normally.
            if (!this.IsVisible)
            {
                return;
            }
            if (e.Key == Key.Down)
            {
                // Down moves only onto a visible row. With three results, rows 0 to 2 are shown,
                // so at index 2 the collapsed row 3 stops the move.
                if (liBstData.SelectedIndex < liBstData.Items.Count - 1 && (liBstData.Items[liBstData.SelectedIndex + 1] as ListBoxItem).Visibility == Visibility.Visible)
                {
                    liBstData.SelectedIndex++;
                }
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Up)
            {
                // Up needs no visibility check because results fill rows from index 0 upward, so
                // every row above the selection is visible.
                if (liBstData.SelectedIndex > 0)
                {
                    liBstData.SelectedIndex--;
                }
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Enter || e.Key == Key.Space)
            {
                // Unlike the mouse path, this path neither calls SetPointerEnd nor collapses the
                // popup, and it does not test for the placeholder code. If the row fails any
                // check, the key is left unhandled, so a Space still reaches the input bar.
                if ((ReleatedRun != null) && (((liBstData.SelectedItem as ListBoxItem) != null)))
                {
                    ListBoxItem bschose = liBstData.SelectedItem as ListBoxItem;
                    try
                    {
                        // An invalid cast of the Tag or Content throws, and the catch below treats
                        // that as an invalid row.
                        if ((bschose == null) || (bschose.Tag == null) || ((Security)bschose.Tag == null) || Security.IsNullOrBad((Security)bschose.Tag) || ((bschose.Content as ZSDock).Nzs == null))
                        {
                            return;
                        }
                    }
                    catch (Exception)
                    {

                        return;
                    }
                    if (bschose.IsVisible)
                    {
                        IsCanWriteInBox = true;
                        ReleatedRun.Text = (bschose.Content as ZSDock).Nzs + ";";
                        ReleatedRun.Tag = bschose.Tag;
                        QuoteBarConfigBoard parent_module = this.get_nearest_parent_with_type<QuoteBarConfigBoard>();
                        if (parent_module != null)
                        {
                            parent_module.TxtInputList.Add(ReleatedRun);
                            parent_module.InvokeAddNewQueryItem(';', ReleatedRun);
                            try
                            {
                                SortParentMainList(parent_module);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        e.Handled = true;
                    }

                }
            }
        }

        /// <summary>
        /// Runs the same algorithm as QuoteBarConfigBoard.SortMainList, but on the given board's
        /// paragraph and MainControlList: chips are numbered by position, matching entries take
        /// those numbers, and the sorted copy is written back by index.
        /// </summary>
        void SortParentMainList(QuoteBarConfigBoard parent_module)
        {
            List<Inline> Inline_in_controls = parent_module.pa.Inlines.Where(it => it is InlineUIContainer).ToList();
            int i = 0;
            foreach (InlineUIContainer uic in Inline_in_controls)
            {
                i++;
                (uic.Child as TitleBoxSeachItem).SortId = i;
            }
            foreach (TempItemInputBox temp in parent_module.MainControlList)
            {
                for (int j = 0, len = Inline_in_controls.Count; j < len; j++)
                {
                    InlineUIContainer uic = Inline_in_controls[j] as InlineUIContainer;
                    if (uic != null)
                    {
                        TitleBoxSeachItem ItemShowInline = uic.Child as TitleBoxSeachItem;
                        if (ItemShowInline != null)
                        {
                            if (ItemShowInline.Tag.Equals(temp.Securityzs))
                            {
                                temp.SortId = ItemShowInline.SortId;
                                Inline_in_controls.Remove(Inline_in_controls[j]);
                                break;
                            }
                        }
                    }
                }
            }
            List<TempItemInputBox> temp2 = parent_module.MainControlList.ToList();
            temp2.Sort(delegate (TempItemInputBox rep1, TempItemInputBox rep2)//冒泡顺序
            {
                if (rep1.SortId > rep2.SortId)
                {
                    return 1;
                }
                else if (rep1.SortId == rep2.SortId)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            });
            int k = 0;
            foreach (TempItemInputBox temp in temp2)
            {
                parent_module.MainControlList[k] = temp;
                k++;
            }
        }


        /// <summary>
        /// Holds the latest requested query, upper-cased. It is used to recognise replies that
        /// belong to an older request.
        /// </summary>
        private string _IwencaiQuery = string.Empty;

        public string GetIwencaiQuery()
        {
            return _IwencaiQuery;
        }

        /// <summary>
        /// async void: exceptions from the request are not observed by callers. Replies to
        /// overlapping calls may arrive out of order, so a reply to an older query is dropped.
        /// </summary>
        public async void SetIwencaiQuery(string query_key)
        {
            // The upper-cased key is kept in a local and in the field. Example: a request for "60"
            // followed by one for "600" leaves the field at "600", so if the reply for "60"
            // arrives last it no longer matches and is skipped.
            string requested = _IwencaiQuery = query_key.ToUpper();
            var QueryReply = new CodeListReplyData(await NewProtocol.DataCenter.RequestQuerySecuritiesV2(_IwencaiQuery, ""));
            if (requested != _IwencaiQuery)
                return;
            fill_options_from_code_list_items(QueryReply, _IwencaiQuery);
        }

        Security _ones = Security.BadSecurity;

        public Security one_securty
        {
            get { return _ones; }
            set
            {
                _ones = value;
            }
        }

        /// <summary>
        /// 输入的datalist
        /// </summary>
        /// <param name="reply"></param>
        /// <param name="_IwencaiQuery"></param>
        private void fill_options_from_code_list_items(CodeListReplyData reply, string _IwencaiQuery)
        {
            // A null data list returns at once and leaves the rows exactly as the previous reply
            // left them.
            var items = reply.data;
            int temp = 0;
            if (items == null)
            {
                return;
            }
            // Every row is collapsed first, so rows that the new reply does not fill stay hidden.
            foreach (var tbl in liBstData.Items)
            {
                (tbl as ListBoxItem).Visibility = Visibility.Collapsed;
            }
            // An empty reply sets the static IsNull and reuses row 0 to show a placeholder. The
            // placeholder's children are replaced by a single TextBlock, so the code, name and
            // market columns do not appear.
            if (items.Count == 0)
            {
                (IsNull) = true;

                ListBoxItem tbl1 = (liBstData.Items[0] as ListBoxItem);
                tbl1.Visibility = Visibility.Visible;
                ZSDock dd = new ZSDock("没有找到合适的股票", "", "", "");
                TextBlock tt = new TextBlock() { Text = "没有找到合适的股票" };
                dd.Children.Clear();
                dd.Children.Add(tt);
                dd.Tag = null;
                tbl1.Content = dd;
                return;
            }
            if (items.Count != 0)
            {
                (IsNull) = false;
            }
            foreach (var item in items)//iwencai的items
            {

                string prefix = item.name.ToString();
                string datastring = item.code.ToString();//iwencai的code
                // A null market_display becomes an empty third column. The name, code and
                // market_str fields are read without a null check.
                string pm_ex = item.market_display == null ? "" : item.market_display.ToString();
                string market = item.market_str.ToString();
                ZSDock temp2 = new ZSDock(datastring, prefix, pm_ex, market);

                ListBoxItem tlbitem = liBstData.Items[temp] as ListBoxItem;
                tlbitem.Visibility = Visibility.Visible;
                // The row's Tag is the Security that ZSDock builds from market_str and the code as
                // received. Both commit paths read the Security from this Tag.
                tlbitem.Tag = temp2.Tag;
                tlbitem.Content = temp2;
                temp++;
                // The loop stops after the fifth row. Example: with seven items, items 1 to 5 fill
                // rows 0 to 4 and the method returns before the selection reset below. With three
                // items, rows 0 to 2 are filled and row 0 is selected.
                if (temp == 5)//每次只能够5个，再多跨过
                {
                    return;
                }
            }
            liBstData.SelectedIndex = 0;
        }

        /// <summary>
        /// The run that a commit overwrites. It is replaced from outside this class and set to null
        /// whenever the popup is hidden.
        /// </summary>
        public System.Windows.Documents.Run ReleatedRun = new Run();
        private ListBox liBstData = new ListBox();
    }


    /// <summary>
    /// One suggestion row with three left-docked columns: the code, the name and the market display
    /// text.
    /// </summary>
    class ZSDock : DockPanel // 基金模块单个基金显示Content
    {
        private TextBlock code_zs = new TextBlock { Margin = new Thickness(0, 0, 4, 0) };
        private TextBlock name_zs = new TextBlock { Margin = new Thickness(0, 0, 4, 0) };
        private TextBlock market_zs = new TextBlock();

        private string czs = string.Empty;
        private string nzs = string.Empty;
        private string mzs = string.Empty;

        private Security _security = Security.BadSecurity;
        private string _market = string.Empty;
        public ZSDock(string czs, string nzs, string mzs, string market)
        {
            this.czs = czs;
            this.nzs = nzs;
            this.mzs = mzs;
            _market = market;
            // Security has to be assigned before setDock, because setDock reads its Market. Both
            // Security and Tag are built from the constructor's code, so they keep the code as
            // received even when the shown code is rewritten.
            this.Security = new Security(market, czs);
            setDock();
            this.Tag = new Security(_market, czs);
        }
        void setDock()
        {
            // For a Hong Kong security whose code is longer than three characters and starts with
            // "HK", every "HK" is replaced by "0" for display only. Example: "HK0700" becomes
            // "00700".
            if (Czs.Length > 3 && Security.Market.IsOneOf(Markets.HongkongStock) && Czs.Substring(0, 2).Equals("HK"))//这个为了支持正常显示带700000开头的源代码
            {
                Czs = Czs.Replace("HK", "0");
            }
            code_zs.Text = Czs;
            code_zs.Width = 50;
            code_zs.Margin = new Thickness(10, 0, 0, 5);
            code_zs.SetForegroundKey(BrushKeys.SecurityName);
            name_zs.Text = Nzs;
            name_zs.Width = 78;
            name_zs.Margin = new Thickness(5, 0, 0, 5);
            name_zs.SetForegroundKey(BrushKeys.SecurityName);
            market_zs.Text = Mzs;
            market_zs.Width = 80;
            market_zs.Margin = new Thickness(5, 0, 0, 5);
            market_zs.SetForegroundKey(BrushKeys.C4);

            this.Children.Add(code_zs);
            DockPanel.SetDock(code_zs, Dock.Left);
            this.Children.Add(name_zs);
            DockPanel.SetDock(name_zs, Dock.Left);
            this.Children.Add(market_zs);
            DockPanel.SetDock(market_zs, Dock.Left);
        }
        public string Czs
        {
            get { return czs; }
            set { czs = value; }
        }
        public string Nzs
        {
            get { return nzs; }
            set { nzs = value; }
        }
        public string Mzs
        {
            get { return mzs; }
            set { mzs = value; }
        }
        public Security Security
        {
            get { return _security; }
            set { _security = value; }
        }

        public string market
        {
            get { return _market; }
            set { _market = value; }
        }
    }

    /// <summary>
    /// A Run that also carries a Security, which is BadSecurity until it is set.
    /// </summary>
    public class RunSecurity :Run
    {
        private Security _security = Security.BadSecurity;

        public Security Security
        {
            get { return _security; }
            set { _security = value; }
        }
    }
}
