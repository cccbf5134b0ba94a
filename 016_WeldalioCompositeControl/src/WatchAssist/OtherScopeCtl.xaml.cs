/*
 * Fetches one node from WatchAssistManager by key and range, shows its children as a list, and
 * passes their check changes and text clicks out through two events. InitItemsData refills the one
 * collection bound in the constructor, so the list updates without rebinding. The head node is
 * kept only for CheckAllNode, and this control does not subscribe to it.
 */
using Weldalio.Core.DataModel;
using Weldalio.Interface;
using Weldalio.UI.Commands;
using Weldalio.Util;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.CompositeControl.WatchAssist
{
    /// <summary>
    /// OtherScopeCtl.xaml 的交互逻辑
    /// </summary>
    public partial class OtherScopeCtl : UserControl
    {
        /// <summary>
        /// Raised with the child whose check state changed. Only the children are subscribed, so
        /// changes made on the head node are not forwarded here.
        /// </summary>
        public event Action<CheckBoxItemModel> ItemCheckedEventHandler;
        public event Action<string> ItemClickEventHandler;
        /// <summary>
        /// Each InitItemsData call that finds a node replaces the items and their subscriptions.
        /// </summary>
        public ObservableCollection<CheckBoxItemModel> OtherScopeRangeItems { get; set; } = new ObservableCollection<CheckBoxItemModel>();
        public CheckBoxItemModel HeadCBItem { get; set; }

        public OtherScopeCtl()
        {
            InitializeComponent();
            // The collection object is assigned once and only its contents change later, so the
            // binding set here stays valid.
            OtherScopeList.ItemsSource = OtherScopeRangeItems;
        }

        /// <summary>
        /// Defaults to Horizontal.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(OtherScopeCtl),
            new PropertyMetadata(Orientation.Horizontal));
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// 根据key，对数据进行填充
        /// </summary>
        /// <param name="key"></param>
        public void InitItemsData(string key, WatchRange watchRange)
        {
            CheckBoxItemModel item = WatchAssistManager.Instance.GetTargetNode(key, watchRange);
            // A key with no node leaves the items, their subscriptions and the head node as they
            // were.
            if (item != null)
            {
                // Old children are detached before Clear, so a removed item can no longer raise
                // ItemCheckedEventHandler.
                foreach (var oldItem in OtherScopeRangeItems)
                {
                    oldItem.ItemCheckedEvent -= Child_ItemCheckedEvent;
                }
                OtherScopeRangeItems.Clear();
                // The head object is replaced, not copied. A node without children leaves the list
                // empty.
                HeadCBItem = item;
                if (item.Children != null)
                {
                    foreach (var cbItem in item.Children)
                    {
                        OtherScopeRangeItems.Add(cbItem);
                        cbItem.ItemCheckedEvent += Child_ItemCheckedEvent;
                    }
                }
            }
        }

        private void Child_ItemCheckedEvent(CheckBoxItemModel cbItem)
        {
            this.ItemCheckedEventHandler?.Invoke(cbItem);
        }

        private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.ItemClickEventHandler?.Invoke((sender as TextBlock).Tag as string);
        }

        /// <summary>
        /// 全部选中子节点
        /// </summary>
        public void CheckAllNode()
        {
            // HeadCBItem is null until InitItemsData has found a node, so call that first.
            HeadCBItem.IsChecked = true;
        }
    }
}
