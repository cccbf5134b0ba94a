/*
 * Turns typed text in the rich-text paragraph pa into search-item chips, reports whether any chip
 * holds a value, and rebuilds chips from a comma-separated string. Three observable control lists
 * each drive a grid: their change handlers return removed controls to AllControlList and re-lay
 * their grid after sorting by SelfIndex. Text runs added to TxtInputList are mapped into
 * MainControlList, which FromAddToSortMainAndPa reorders to match the chip order in pa. Many
 * members share pa, isAdding, isMax and Thicking, so AddNewQueryItem resets those flags before it
 * asks NofityQuery for a result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using Product.B2B;
namespace Product.B2B
{
    /// <summary>
    /// QuoteBarConfigBoard.xaml 的交互逻辑
    /// </summary>
    public partial class QuoteBarConfigBoard : UserControl, ISetThreeSecurity
    {
        #region 业务功能
        /// <summary>
        /// 添加项目
        /// </summary>
        public bool AddNewQueryItem()
        {
            // isAdding stays true for the whole rebuild and is cleared only near the end, so an
            // exception in between leaves it set.
            isAdding = true;
            //1、确定插入的位置
            //获取标题框,先把所有的Run文本取出来，合起来作为搜索内容
            List<Inline> rans = pa.Inlines.ToList();
            string txtTemp = string.Empty;
            Inline lastRan = null;
            // run0 collects the same text as txtTemp and the last non-null Tag, and it is what
            // goes into TxtInputList when the trailing text becomes a chip.
            Run run0 = new Run();//最后输入的，需要隔离
            object tag = null;
            foreach (Inline item in rans)
            {
                lastRan = item;
                // Each Run adds its text to the pending segment and is then emptied, so its text
                // now lives only in txtTemp and run0.
                if (item is Run)
                {
                    Run tempRan = item as Run;
                    txtTemp += tempRan.Text;
                    if (tempRan.Tag != null)
                    { tag = tempRan.Tag; }
                    
                    run0.Text = txtTemp;
                    if (tempRan.Tag != null)
                    { run0.Tag = tempRan.Tag; }
                    
                    tempRan.Text = string.Empty;
                    tempRan.BaselineAlignment = BaselineAlignment.Center;
                }
                else
                {
                    //不是运行的，就是要添加新的查询控制的
                    InlineUIContainer uIElement = new InlineUIContainer();
                    uIElement.BaselineAlignment = BaselineAlignment.Center;
                    if (!string.IsNullOrEmpty(txtTemp))
                    {
                        TitleBoxSeachItem titleTemp = new TitleBoxSeachItem
                        {
                            Height = ItemHeight,
                            Value = txtTemp,
                            Tag = tag,
                        };
                        uIElement.Child = titleTemp;
                        pa.Inlines.InsertBefore(item, uIElement);
                        SetPointerEnd();
                        txtTemp = string.Empty;
                        tag = null;
                    }
                    
                }
                
            }
            //结束的情况:主要是一次性复制加了空格的内容
            if (!string.IsNullOrEmpty(txtTemp))
            {
                InlineUIContainer uIElement = new InlineUIContainer();
                uIElement.BaselineAlignment = BaselineAlignment.Center;
                if (!string.IsNullOrEmpty(txtTemp))
                {
                    TitleBoxSeachItem titleTemp = new TitleBoxSeachItem
                    {
                        Height = ItemHeight,
                        Value = txtTemp,
                        Tag = tag,
                    };
                    uIElement.Child = titleTemp;
                    if (Thicking.IsCanWriteInBox)
                    {
                        Thicking.IsCanWriteInBox = false;
                        // The trailing chip goes before lastRan, the final inline of the copied
                        // list, so it stays ahead of that inline.
                        pa.Inlines.InsertBefore(lastRan, uIElement);
                        if(run0 != null)
                        TxtInputList.Add(run0);
                    }
                    SetPointerEnd(); 
                    txtTemp = string.Empty;
                }
            }
            isAdding = false;
            isMax = false;
            Thicking.Visibility = Visibility.Collapsed;
            
            // The result is true only if at least one chip in pa has a non-empty value after the
            // rebuild.
            var flag = NofityQuery();
            if (flag)
                CastResult(ResultType.Lodding);
            return flag;
        }
        #region 事件的传递
        public void CastResult(ResultType type)
        {
        }
        #endregion
        /// <summary>
        /// 通知启动查询
        /// </summary>
        public bool NofityQuery()
        {
            string isscs = string.Empty;
            foreach (Inline item in pa.Inlines)
            {
                if (item is InlineUIContainer)
                {
                    TitleBoxSeachItem titeitem = (item as InlineUIContainer).Child as TitleBoxSeachItem;
                    if (!string.IsNullOrEmpty(titeitem.Value))
                    {
                        if (!string.IsNullOrEmpty(isscs))
                        {
                            isscs += ",";
                        }
                        isscs += titeitem.Value;
                    }
                }
            }
            if (!string.IsNullOrEmpty(isscs))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 显示内容
        /// </summary>
        /// <param name="msg"></param>
        public void set_query(string msg)
        {

            // Null or empty input just clears all chips and leaves the caret alone.
            if (string.IsNullOrEmpty(msg))
            {
                pa.Inlines.Clear();
                return;
            }
            // Empty entries are skipped, so "a,,b" yields two chips, "a" and "b". Chips built here
            // get no Height or Tag, unlike those from AddNewQueryItem.
            string[] isxs = msg.Split(',');

            pa.Inlines.Clear();
            foreach (string item in isxs)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    InlineUIContainer uIElement = new InlineUIContainer();
                    uIElement.BaselineAlignment = BaselineAlignment.Center;

                    TitleBoxSeachItem titleTemp = new TitleBoxSeachItem
                    {
                        Value = item,

                    };
                    uIElement.Child = titleTemp;
                    pa.Inlines.Add(uIElement);
                    SetPointerEnd();
                }
            }
            try
            {

                // Any exception from moving the caret to the end is swallowed, so the chips stay
                // even if the caret cannot be placed.
                InputBox.CaretPosition = pa.ContentEnd;
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// 第3个盘发生变化了,并且对照于所有的控件集合里
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListControl_three_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove rebuild the grid; Replace events, such as those SortList raises
            // when it writes items back, fall through without effect.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    var newItem = (e.NewItems.SyncRoot as object[])[0];

                    ResetThreeGrid();
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // The first removed control goes back into AllControlList before the grid is
                    // rebuilt from the remaining items.
                    dynamic reItem = (e.OldItems.SyncRoot as object[])[0];
                    AllControlList.Add(reItem);
                    ResetThreeGrid();
                    break;

            }
        }


        /// <summary>
        /// 重构数据布局
        /// </summary>
        void ResetThreeGrid()
        {
            // Children are cleared first so that each control is added to the grid only once.
            grid_three.Children.Clear();
            SortList(listControl_three);
            for (int i = 0; i < listControl_three.Count; i++)
            {
                grid_three.Children.Add(listControl_three[i]);
                // Positions fill two rows of eight: index 3 goes to row 0, column 3, and index 11
                // to row 1, column 3. Index 8 lands in column 0, the same as i - 8. From index 16
                // on, controls are added but their row and column are not set here.
                if (i < 8)
                {
                    Grid.SetColumn(listControl_three[i], i);
                    Grid.SetRow(listControl_three[i], 0);
                }
                else if (i == 8)
                {
                    Grid.SetColumn(listControl_three[i], 0);
                    Grid.SetRow(listControl_three[i], 1);
                }
                else if (i > 8 && i < 16)
                {
                    Grid.SetColumn(listControl_three[i], i - 8);
                    Grid.SetRow(listControl_three[i], 1);
                }
            }
        }
        void ResetTwoGrid()
        {
            grid_two.Children.Clear();
            SortList(listControl_two);
            for (int i = 0; i < listControl_two.Count; i++)
            {
                grid_two.Children.Add(listControl_two[i]);
                if (i < 8)
                {
                    Grid.SetColumn(listControl_two[i], i);
                    Grid.SetRow(listControl_two[i], 0);
                }
                else if (i == 8)
                {
                    Grid.SetColumn(listControl_two[i], 0);
                    Grid.SetRow(listControl_two[i], 1);
                }
                else if (i > 8 && i < 16)
                {
                    Grid.SetColumn(listControl_two[i], i - 8);
                    Grid.SetRow(listControl_two[i], 1);
                }
            }
        }
        /// <summary>
        /// Sorts a copy by SelfIndex in ascending order and writes it back by index, so the
        /// collection object and its subscribers stay the same. List.Sort is not stable, so
        /// controls with equal SelfIndex may swap places.
        /// </summary>
        void SortList(ObservableCollection<ItemControl> listControl)
        {
            var sortTemp = listControl.ToList();
            sortTemp.Sort((ItemControl rep1, ItemControl rep2) =>
            {


                if (rep1.SelfIndex > rep2.SelfIndex)
                {
                    return 1;
                }
                if (rep1.SelfIndex == rep2.SelfIndex)
                {
                    return 0;
                }
                return -1;

            });

            int i = 0;
            foreach (var item in sortTemp)
            {
                // Each indexer write raises a Replace notification, and the grid handlers ignore
                // it.
                listControl[i] = item;
                i++;
            }

        }
        void ResetOneGrid()
        {

            // Same two-row layout as the other grids, applied to grid and listControl_one.
            grid.Children.Clear();
            SortList(listControl_one);
            for (int i = 0; i < listControl_one.Count; i++)
            {
                grid.Children.Add(listControl_one[i]);
                if (i < 8)
                {
                    Grid.SetColumn(listControl_one[i], i);
                    Grid.SetRow(listControl_one[i], 0);
                }
                else if (i == 8)
                {
                    Grid.SetColumn(listControl_one[i], 0);
                    Grid.SetRow(listControl_one[i], 1);
                }
                else if (i > 8 && i < 16)
                {
                    Grid.SetColumn(listControl_one[i], i - 8);
                    Grid.SetRow(listControl_one[i], 1);
                }
            }
        }
        private void ListControl_one_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:

                    var newItem = (e.NewItems.SyncRoot as object[])[0];


                    ResetOneGrid();
                    break;
                case NotifyCollectionChangedAction.Remove:
                    dynamic reItem = (e.OldItems.SyncRoot as object[])[0];
                   // Returns the removed control to AllControlList, then rebuilds the first grid.
                   AllControlList.Add(reItem);
                    ResetOneGrid();
                    break;

            }
        }
        private void ListControl_two_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    var newItem = (e.NewItems.SyncRoot as object[])[0];

                    ResetTwoGrid();
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Like the other lists, the second list returns its first removed control to
                    // AllControlList and then re-lays its grid.
                    dynamic reItem = (e.OldItems.SyncRoot as object[])[0];
                    AllControlList.Add(reItem);
                    ResetTwoGrid();
                    break;

            }
        }
        /// <summary>
        /// Returns true only when FromId equals userCtrl; txt and any other source give false.
        /// </summary>
        bool IsCanAddInBox(TempItemInputBox tempItem)
        {
            if (tempItem.FromId.Equals(IsWhereFrom.txt))
            {
                return false;
            }
            if (tempItem.FromId.Equals(IsWhereFrom.userCtrl))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 文本列表改变了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TxtInputList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Only the first added item is mapped, so a batch Add notification with
                    // several items would map just one of them.
                    dynamic newItem = (e.NewItems.SyncRoot as object[])[0];
                    MainControlList.Add(MapText(newItem));
                        
                   
                    break;
                // Removing from TxtInputList does not remove anything from MainControlList.
                case NotifyCollectionChangedAction.Remove:
                    break;

            }
        }
        
        /// <summary>
        /// 从添加的搜索框到即时排序搜索框
        /// </summary>
        void FromAddToSortMainAndPa()
        {

            var paList = pa.Inlines.Where(it => it is InlineUIContainer).ToList();
            int i = 0;
            foreach (var item in paList)
            {
                i++;
                (((item as InlineUIContainer).Child) as TitleBoxSeachItem).SortId = i;

            }
            foreach (var item in MainControlList)
            {
                foreach (var it in paList)
                {
                    // Entries with no matching chip keep whatever SortId they had before this
                    // call.
                    if(((it as InlineUIContainer).Child as TitleBoxSeachItem).Tag?.Equals(item.Securityzs) == true)
                    {
                        item.SortId = ((it as InlineUIContainer).Child as TitleBoxSeachItem).SortId;
                    }
                }
            }
            var sortTemp = MainControlList.ToList();
            sortTemp.Sort((TempItemInputBox rep1, TempItemInputBox rep2) =>
            {


                if (rep1.SortId > rep2.SortId)
                {
                    return 1;
                }
                if (rep1.SortId == rep2.SortId)
                {
                    return 0;
                }
                return -1;

            });

            // Writing back by index keeps the same MainControlList instance, and each write raises
            // a Replace notification.
            int it2 = 0;
            foreach (var item in sortTemp)
            {
                MainControlList[it2] = item;
                it2++;
            }
        }

        #endregion
    }
}
