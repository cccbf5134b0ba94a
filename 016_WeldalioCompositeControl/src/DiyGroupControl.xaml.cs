/*
 * Fills three observable collections with fixed group items and binds each one to its own items
 * control from the XAML. The constructor runs InitializeComponent first and then
 * InitDiyGroupItems, which resets and refills all three collections. The inner and over-screen
 * lists each get ten labelled items. The flexible list gets one item flagged as flexible.
 * AllGroupItems joins the three lists into a single flat list.
 */
using Weldalio.Interface;using Weldalio.UI;using Weldalio.Util;using System;using System.Collections.Generic;using System.Collections.ObjectModel;using System.Linq;using System.Text;using System.Text.RegularExpressions;using System.Threading.Tasks;using System.Windows;using System.Windows.Controls;using System.Windows.Data;using System.Windows.Documents;using System.Windows.Input;using System.Windows.Media;using System.Windows.Media.Imaging;using System.Windows.Media.Animation;using System.Windows.Navigation;using System.Windows.Shapes;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// DiyGroupControl.xaml 的交互逻辑
    /// </summary>
    public partial class DiyGroupControl : Grid
    {
        /// <summary>
        /// 内盘组项列表
        /// </summary>
        public ObservableCollection<DiyGroupItem> InnerGroupItems
        {
            // Replacing the collection only swaps the backing field; the items control keeps
            // showing the old collection until InitDiyGroupItems assigns ItemsSource again.
            get => _innerGroupItems;
            set => _innerGroupItems = value;
        }

        /// <summary>
        /// 超盘组项列表
        /// </summary>
        public ObservableCollection<DiyGroupItem> OverScreenGroupItems
        {
            get => _overScreenGroupItems;
            set => _overScreenGroupItems = value;
        }

        /// <summary>
        /// 灵活组项列表
        /// </summary>
        public ObservableCollection<DiyGroupItem> FlexibleGroupItems
        {
            get => _flexibleGroupItems;
            set => _flexibleGroupItems = value;
        }

        /// <summary>
        /// 所有组列表
        /// </summary>
        public List<DiyGroupItem> AllGroupItems
        {
            get
            {
                // A new list is built on every read, so adding to or removing from the result does
                // not touch the bound collections. After initialisation it holds 21 items: ten
                // inner, then ten over-screen, then the flexible one, in that order.
                var list = new List<DiyGroupItem>();
                list.AddRange(InnerGroupItems.ToList());
                list.AddRange(OverScreenGroupItems.ToList());
                list.AddRange(FlexibleGroupItems.ToList());
                return list;
            }
        }

        /// <summary>
        /// These fields are initialised inline so the properties are never null when the
        /// constructor calls InitDiyGroupItems.
        /// </summary>
        private ObservableCollection<DiyGroupItem> _innerGroupItems = new ObservableCollection<DiyGroupItem>();
        private ObservableCollection<DiyGroupItem> _overScreenGroupItems = new ObservableCollection<DiyGroupItem>();
        private ObservableCollection<DiyGroupItem> _flexibleGroupItems = new ObservableCollection<DiyGroupItem>();

        public DiyGroupControl()
        {
            // This must run before InitDiyGroupItems, because that method assigns ItemsSource on
            // the named elements that InitializeComponent creates.
            InitializeComponent();

            //加载数据
            InitDiyGroupItems();
        }

        /// <summary>
        /// This method is public and may be called again. Each collection is cleared before it is
        /// filled, so a repeat call restores the same items instead of appending duplicates.
        /// </summary>
        public void InitDiyGroupItems()
        {
            //内盘组项
            InnerGroupItems.Clear();
            InnerGroupItems.Add(new DiyGroupItem("0", Theme.DrawingImages["DrawingGroup.Minus"]));
            InnerGroupItems.Add(new DiyGroupItem("1", Theme.DrawingImages["DrawingGroup.Minus"]));
            InnerGroupItems.Add(new DiyGroupItem("2", Theme.DrawingImages["DrawingGroup.Minus"]));
            InnerGroupItems.Add(new DiyGroupItem("3", Theme.DrawingImages["DrawingGroup.Minus"]));
            InnerGroupItems.Add(new DiyGroupItem("4", Theme.DrawingImages["DrawingGroup.Minus"]));
            InnerGroupItems.Add(new DiyGroupItem("5", Theme.DrawingImages["DrawingGroup.Minus"]));
            InnerGroupItems.Add(new DiyGroupItem("6", Theme.DrawingImages["DrawingGroup.Minus"]));
            InnerGroupItems.Add(new DiyGroupItem("7", Theme.DrawingImages["DrawingGroup.Minus"]));
            InnerGroupItems.Add(new DiyGroupItem("8", Theme.DrawingImages["DrawingGroup.Minus"]));
            InnerGroupItems.Add(new DiyGroupItem("9", Theme.DrawingImages["DrawingGroup.Minus"]));
            // Because the source is an ObservableCollection, later Add or Remove calls on
            // InnerGroupItems show up in the control without rebinding.
            InnerGroup.ItemsSource = InnerGroupItems;

            //超盘组项
            OverScreenGroupItems.Clear();
            OverScreenGroupItems.Add(new DiyGroupItem("A", Theme.DrawingImages["DrawingGroup.Minus"]));
            OverScreenGroupItems.Add(new DiyGroupItem("B", Theme.DrawingImages["DrawingGroup.Minus"]));
            OverScreenGroupItems.Add(new DiyGroupItem("C", Theme.DrawingImages["DrawingGroup.Minus"]));
            OverScreenGroupItems.Add(new DiyGroupItem("D", Theme.DrawingImages["DrawingGroup.Minus"]));
            OverScreenGroupItems.Add(new DiyGroupItem("E", Theme.DrawingImages["DrawingGroup.Minus"]));
            OverScreenGroupItems.Add(new DiyGroupItem("F", Theme.DrawingImages["DrawingGroup.Minus"]));
            OverScreenGroupItems.Add(new DiyGroupItem("G", Theme.DrawingImages["DrawingGroup.Minus"]));
            OverScreenGroupItems.Add(new DiyGroupItem("H", Theme.DrawingImages["DrawingGroup.Minus"]));
            // The over-screen labels run from A to H and then J and K, which gives ten items with
            // no I.
            OverScreenGroupItems.Add(new DiyGroupItem("J", Theme.DrawingImages["DrawingGroup.Minus"]));
            OverScreenGroupItems.Add(new DiyGroupItem("K", Theme.DrawingImages["DrawingGroup.Minus"]));
            OverScreenGroup.ItemsSource = OverScreenGroupItems;

            //灵活组项
            FlexibleGroupItems.Clear();
            // The single flexible item takes its label from DiyGroup.FlexibleGroup and sets
            // IsFlexibleGroup, which sets it apart from the twenty fixed items.
            FlexibleGroupItems.Add(new DiyGroupItem(DiyGroup.FlexibleGroup, Theme.DrawingImages["DrawingGroup.Minus"])
            {
                IsFlexibleGroup = true
            });
            FlexibleGroup.ItemsSource = FlexibleGroupItems;
        }
    }
}
