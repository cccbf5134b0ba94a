/*
 * Keeps the board's input area and its "(n/5)" counter label in step with changes to its input
 * collections. When an item is added to MainControlList, an accepted TempItemInputBox is shown as
 * a "Name;" Run in the paragraph. Semicolons are then stripped from every name, and the counter is
 * refreshed. When an item is removed, its source decides whether a matching Run in TxtInputList or
 * an ItemControl in AllControlList is dropped. A second handler makes InputBox read-only while
 * SecurityInputboxList holds three entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Product.B2B
{
    /// <summary>
    /// QuoteBarConfigBoard.xaml 的交互逻辑
    /// </summary>
    public partial class QuoteBarConfigBoard : UserControl,ISetThreeSecurity
    {
        #region 自定义方法


        /// <summary>
        /// 集合改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainControlList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            try
            {
                NotifyCollectionChangedEventArgs arg = e;
                switch (arg.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        // Only the first entry of NewItems is read. It is typed dynamic so that
                        // Name and Securityzs resolve at run time for whatever item type arrives.
                        dynamic newItem = (arg.NewItems.SyncRoot as object[])[0];

                        // Only a TempItemInputBox that also passes IsCanAddInBox becomes text in
                        // the paragraph; other items add nothing to it.
                        if (IsCanAddInBox(newItem) && (newItem is TempItemInputBox))
                        {
                            List<Inline> inlines = pa.Inlines.ToList();

                            // For an item named "AB", the Run text is "AB;". The Tag keeps the
                            // item's Security object, which the Remove branch compares against Run
                            // Tags in TxtInputList.
                            Run tempRun = new Run() { Text = newItem.Name + ";", Tag = newItem.Securityzs };
                            pa.Inlines.Add(tempRun);
                            SetPointerEnd();
                        }
                        else//如果是自定义控件
                        {
                            foreach (var item in pa.Inlines)
                            {

                            }
                        }



                        //截去item中的分号
                        foreach (var item in MainControlList)
                        {
                            // After the Run text is built with its trailing semicolon, the stored
                            // item names are cleaned, so "AB;" becomes "AB" in MainControlList.
                            if (item.Name.Contains(";"))
                            {
                                item.Name = item.Name.Replace(";", "");
                            }
                        }

                        // Five is the cap shown in the label. At exactly five items the counter
                        // turns red; any other count uses the themed C2 brush. With three items
                        // the label reads "(3/5)".
                        if (MainControlList.Count.Equals(5))
                        {
                            LiveOrDie.Foreground = Brushes.Red;
                        }
                        else
                        {
                            LiveOrDie.SetForegroundKey(BrushKeys.C2);
                        }
                        LiveOrDie.Text = "(" + MainControlList.Count + "/5)";

                        break;

                    case NotifyCollectionChangedAction.Remove:
                        // Only the first removed entry is handled, read as a TempItemInputBox.
                        TempItemInputBox itemRemove = (arg.OldItems.SyncRoot as object[])[0] as TempItemInputBox;
                        SetSyncMainListBySort();
                        Security itemSecurity = itemRemove.Securityzs;
                        // The item's FromId picks the collection to prune. Typed entries (txt)
                        // lose their Run in TxtInputList, and picked controls (userCtrl) lose
                        // their ItemControl in AllControlList.
                        if (itemRemove.FromId.Equals(IsWhereFrom.txt))
                        {
                            // When no Run's Tag matches the removed Security, no Run is
                            // removed.
                            Run tempRun = TxtInputList.FirstOrDefault((Run item) => Equals(item.Tag, itemRemove.Securityzs));
                            if (tempRun != null)
                            {
                                TxtInputList.Remove(tempRun);
                            }

                            LiveOrDie.Text = "(" + MainControlList.Count + "/5)";
                        }
                        else if (itemRemove.FromId.Equals(IsWhereFrom.userCtrl))
                        {
                            // Controls are matched by the text form of their security Code. If
                            // none match, no control is removed.
                            ItemControl tempItemControl = AllControlList.FirstOrDefault(item => item.Sec.Code.ToString().Equals(itemSecurity.Code.ToString()));
                            if (tempItemControl != null)
                            {
                                AllControlList.Remove(tempItemControl);
                            }
                            InputBoxOpen();
                            LiveOrDie.Text = "(" + MainControlList.Count + "/5)";
                        }
                        // The colour is recomputed after every removal. The label text itself is
                        // only rewritten inside the two FromId branches above.
                        if (MainControlList.Count.Equals(5))
                        {
                            LiveOrDie.Foreground = Brushes.Red;
                        }
                        else
                        {
                            LiveOrDie.SetForegroundKey(BrushKeys.C2);
                        }

                        break;



                    // Replace, Move and Reset changes leave the input area and counter untouched.
                    case NotifyCollectionChangedAction.Replace:
                        break;

                    case NotifyCollectionChangedAction.Move:
                        break;

                    case NotifyCollectionChangedAction.Reset:
                        break;
                    default:

                        break;
                }
            }
            catch (Exception e1)
            {
                
            }
            
        }

        private void TitleInputboxList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventArgs arg = e;
            switch (arg.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    dynamic newItem = (arg.NewItems.SyncRoot as object[])[0];

                    // The count of SecurityInputboxList, not of the list that raised the event,
                    // decides the outcome. Exactly three entries lock InputBox; any other count,
                    // including more than three, leaves it editable.
                    if (SecurityInputboxList.Count == 3)
                    {
                        InputBox.IsReadOnly = true;
                    }
                    else
                    {
                        InputBox.IsReadOnly = false;
                    }
                    break;
                // Removing from this list does not unlock InputBox; it is only re-evaluated on the
                // next Add.
                case NotifyCollectionChangedAction.Remove:
                    break;



                case NotifyCollectionChangedAction.Replace:
                    break;

                case NotifyCollectionChangedAction.Move:
                    break;

                case NotifyCollectionChangedAction.Reset:
                    break;
                default:

                    break;
            }
        }



        #endregion


    }
}
