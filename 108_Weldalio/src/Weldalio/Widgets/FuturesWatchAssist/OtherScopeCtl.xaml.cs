/*
 * Shows a flat list of check boxes for a secondary scope, taken from the children of a node that
 * FuturesWatchAssistManager returns for a key. Child check changes and clicks on text are
 * forwarded through the two events. Unlike the monitor-scope control, it keeps no head-to-child
 * sync, and each load replaces HeadCBItem with the new node object.
 */
using Weldalio.Widgets.FuturesWatchAssist.Model;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.Widgets.FuturesWatchAssist
{
    /// <summary>
    /// OtherScopeCtl.xaml 的交互逻辑
    /// </summary>
    public partial class OtherScopeCtl : UserControl
    {

        #region Attributes
        /// <summary>
        /// Defaults to Horizontal when the XAML doesn't set it.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty
            = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(OtherScopeCtl),
            new PropertyMetadata(Orientation.Horizontal));
        public CheckBoxItemModel HeadCBItem { get; set; }
        public event Action<CheckBoxItemModel> ItemCheckedEventHandler;
        public event Action<string> ItemClickEventHandler;
        /// <summary>
        /// 中分区布局方向
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// OtherScopeView数据源
        /// </summary>
        public ObservableCollection<CheckBoxItemModel> OtherScopeRangeItems { get; set; } = new ObservableCollection<CheckBoxItemModel>();

        #endregion


        public OtherScopeCtl()
        {
            this.InitializeComponent();
            this.OtherScopeList.ItemsSource = this.OtherScopeRangeItems;
        }

        /// <summary>
        /// Each call that finds a node replaces the items and their subscriptions.
        /// </summary>
        public void InitItemsData(string key)
        {
            var model = FuturesWatchAssistManager.Instance.GetTargetNode(key);
            if (model != null)
            {
                // Handlers from the earlier load are detached before clearing, so old items no
                // longer forward events. A node without children still empties the list.
                foreach (var oldChild in OtherScopeRangeItems)
                {
                    oldChild.ItemCheckedEvent -= Child_ItemCheckedEvent;
                }
                OtherScopeRangeItems.Clear();
                HeadCBItem = model;
                if (model.Children != null)
                {
                    foreach (var child in model.Children)
                    {
                        OtherScopeRangeItems.Add(child);
                        child.ItemCheckedEvent += Child_ItemCheckedEvent;
                    }
                }
            }
        }
        private void Child_ItemCheckedEvent(CheckBoxItemModel cbItem)
        {
            // Only forwards the change; no parent or sibling state is recomputed here.
            ItemCheckedEventHandler?.Invoke(cbItem);
        }
        private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ItemClickEventHandler?.Invoke((sender as TextBlock).Tag as string);
        }
        public void CheckAllNode()
        {
            // This control has no handler on the head, so this assignment doesn't reach the listed
            // children through this class. It also needs a prior successful InitItemsData.
            HeadCBItem.IsChecked = true;
        }
    }
}
