/*
 * Hosts a set of pages and tracks which one is selected. The root grid holds an optional
 * background element, a PresentationBoard framing a Border around MainGrid (where each page's
 * content sits collapsed), and a keyboard widget pinned to the bottom right. Setting SelectedIndex
 * clamps the index, records the old one in PreIndex and raises SelectionChanging with the old and
 * new content. Nothing here makes a page visible, so showing a page is up to that event's
 * handlers. GoNext, GoAhead, GoPrePage and ShowItem all go through SelectedIndex.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk.Interface;


namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// Told of a page switch with the content of the page left (null at the first show) and the
    /// content of the page shown.
    /// </summary>
    public delegate void SwitchHandler(object from_content, object to_content);

    public class PresentationControl : UserControl
    {
        /// <summary>
        /// This holds the index left by the last switch. It is -1 after the first switch because
        /// _selectedIndex starts at -1, and it is reset to 0 after GoPrePage uses it.
        /// </summary>
        public int PreIndex;
        Border Border = new Border();
        Grid BackGroundGrid = new Grid();
        Grid MainGrid = new Grid();
        List<PresentationItem> Items = new List<PresentationItem>();
        Widget keyboard_elf_widget = ModuleHost.CreateWidget(WidgetKeys.KeyboardElf);
        PresentationItem _selectedItem;
        /// <summary>
        /// Compared by the setter; the getter instead derives the index from SelectedItem.
        /// </summary>
        public int _selectedIndex = -1;
        Storyboard storyboard = new Storyboard();
        Storyboard storyboard2 = new Storyboard();
        FrameworkElement _backgroud;
        public UIElement PresentationArea
        {
            get
            {
                return MainGrid;
            }
        }
        public Border PresentationBorder
        {
            get
            {
                return Border;
            }
        }
        public Grid PresentationBackGround
        {
            get
            {
                return BackGroundGrid;
            }
        }
        public PresentationControl()
        {
            Content = BackGroundGrid;
            var ss = new PresentationBoard() { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, Padding = new Thickness(30) };


            ss.Background = new SolidColorBrush(Color.FromArgb(128, 239, 243, 247));
            ss.SetResourceReference(PresentationBoard.BorderBrushProperty, BrushKeys.L2);
            ss.DotDis = 11;
            ss.DotNum = 6;
            ss.BorderThickness = 5;

            ss.Child = Border;

            Border.Child = MainGrid;
            BackGroundGrid.Children.Add(ss);

            // Added after the board, so the widget layers above it.
            KayBoardWidget();
            Loaded += PresentationControl_Loaded;

        }
        private void KayBoardWidget()
        {


            BackGroundGrid.Children.Add(keyboard_elf_widget);
            keyboard_elf_widget.Margin = new Thickness(0, 0, 24, 0);
            keyboard_elf_widget.VerticalAlignment = VerticalAlignment.Bottom;
            keyboard_elf_widget.HorizontalAlignment = HorizontalAlignment.Right;
            keyboard_elf_widget.Visibility = Visibility.Collapsed;
            (keyboard_elf_widget as IKeyBoardElfConfig).keyBoardType = KeyBoardType.Percent;
            (keyboard_elf_widget as IKeyBoardElfConfig).RegisterHandleKeyboardHandle(OnHandleKeyBorad);

        }

        /// <summary>
        /// Only results from the chart source with a valid security are used. Every
        /// ISecuritySettable in the logical tree of the page keyed "Chart" gets the new security,
        /// and that page is then shown; if no page has that key, nothing happens.
        /// </summary>
        private void OnHandleKeyBorad(KeyboardElfResultCastArgs args)
        {
            if (args.from_type == where_from_type.chart && !Weldalio.Core.Security.IsNullOrBad(args.new_security))
            {
                var item = GetItemByKey("Chart");
                if (item != null)
                {
                    var content = item.Content;
                    if (content != null)
                    {
                        foreach (var s in content.FindLogicChildren<ISecuritySettable>())
                        {
                            s.Security = args.new_security;
                        }
                    }
                    ShowItem(item);
                }
            }

        }
        public void BindToKeyBordWidget(Window window)
        {
            (keyboard_elf_widget as IKeyboardElfBinding).BindToElement(window);
        }
        public void RemoveFromKeyBordWidget(Window window)
        {
            (keyboard_elf_widget as IKeyboardElfBinding).RemoveFromElement(window);
        }
        public PresentationItem GetItemByKey(string Key)
        {
            return Items.FirstOrDefault(item => item.Key == Key);
        }
        private void PresentationControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing means the default selection of page 0 happens on the first load only.
            Loaded -= PresentationControl_Loaded;
            if (SelectedItem == null)
                SelectedIndex = 0;
        }
        public void GoNext()
        {
            SelectedIndex++;
        }

        /// <summary>
        /// Example: switching from 0 to 3 leaves PreIndex at 0, and from 3 to 5 leaves it at 3.
        /// GoPrePage then returns to 3, and PreIndex, which the setter just made 5, is overwritten
        /// with 0.
        /// </summary>
        public void GoPrePage()
        {
            if (PreIndex < 0) return;
            SelectedIndex = PreIndex;
            PreIndex = 0;
        }

        public void GoAhead()
        {
            SelectedIndex--;
        }

        public event SwitchHandler SelectionUnChangedShow;
        public event SwitchHandler SelectionChanging;
        /// <summary>
        /// Items grows even for duplicates, but the content joins MainGrid only once and starts
        /// collapsed.
        /// </summary>
        public void AddLayer(PresentationItem item)
        {
            Items.Add(item);
            item.Content.Visibility = Visibility.Collapsed;
            if (MainGrid.Children.IndexOf(item.Content) < 0)
            {

                MainGrid.Children.Add(item.Content);
            }
        }
        public void RemoveLayer(PresentationItem item)
        {
            Items.Remove(item);
            ApplyRotation();
        }
        /// <summary>
        /// Rebuilds MainGrid's children in Items order, which drops a removed page's content; the
        /// selection fields are left as they were.
        /// </summary>
        void ApplyRotation()
        {
            MainGrid.Children.Clear();
            for (var i = 0; i < Items.Count; i++)
            {
                var item = Items[i];
                MainGrid.Children.Add(item.Content);
            }
        }
        public int SelectedIndex
        {
            get
            {
                // IndexOf uses PresentationItem.Equals, which compares Content, and gives -1 while
                // nothing is selected.
                return Items.IndexOf(SelectedItem);
            }
            // Out-of-range values clamp to the first or last page, so GoNext and GoAhead stop at
            // the ends. A value that clamps to the current index changes nothing, PreIndex included.
            set
            {
                if (Items.Count == 0) return;
                var _oldIndex = _selectedIndex;
                if (value == _oldIndex) return;
                if (value >= Items.Count)
                    _selectedIndex = Items.Count - 1;
                else if (value < 0)
                {
                    _selectedIndex = 0;
                }
                else
                {
                    _selectedIndex = value;
                }
                if (_selectedIndex == _oldIndex) return;
                PreIndex = _oldIndex;
                var currentItem = Items[_selectedIndex];

                // Switch receives the outgoing item before SelectedItem changes, so handlers get
                // null as the old content on the first selection.
                this.Switch(SelectedItem, currentItem);
                SelectedItem = currentItem;
            }
        }

        public PresentationItem SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {

                // Values not in Items, null included, are ignored.
                if (Items.IndexOf(value) < 0) return;

                _selectedItem = value;

            }
        }

        public AnimationType SwitchAnimation { get; set; }

        public void ShowItem(PresentationItem item)
        {
            var pr = Items.IndexOf(item);
            PresentationItem previousItem = SelectedItem;
            if (pr >= 0)
            {
                var old = SelectedIndex;
                SelectedIndex = pr;
                // The index stays the same only when the item was already selected;
                // SelectionUnChangedShow is then raised with the same content twice.
                if (SelectedIndex == old)
                {
                    SelectionUnChangedShow?.Invoke(previousItem.Content, SelectedItem.Content);
                }
            }
        }

        private void Switch(PresentationItem oldItem, PresentationItem newItem)
        {

            // No event is raised when the old and new items share content.
            if (oldItem != null && oldItem.Content == newItem.Content) return;
            SelectionChanging?.Invoke(oldItem?.Content, newItem.Content);

        }
        private void Switch(int index, bool forward)
        {
            if ((index == 0) && forward) return;
            if (!forward)
                index--;
        }

        public FrameworkElement BackgroundElement
        {
            get
            {
                return _backgroud;
            }
            set
            {
                if (_backgroud == value) return;
                if (_backgroud != null)
                {
                    BackGroundGrid.Children.Remove(_backgroud);
                }
                _backgroud = value;
                // Inserted at position 0, so it lies beneath the board and the keyboard widget.
                BackGroundGrid.Children.Insert(0, value);
            }
        }

    }

}
