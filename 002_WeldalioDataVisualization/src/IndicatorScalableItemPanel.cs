/*
 * Shows a horizontal row of indicator toggle buttons that fits the available width, moving the
 * buttons that do not fit into a context menu opened by a double-arrow button. IndexBtnList holds
 * the buttons in order. Each size change of the panel or its inner button row re-runs the layout.
 * Overflow menu items are kept in a stack and reused, so each one gets its Click handler only
 * once. Clicking a menu item toggles the button it stands for, and next/previous selection wraps
 * around the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.DataVisualization
{
    public class IndicatorScalableItemPanel : DockPanel
    {
        private Border MainBorder { get; } = new Border()
        {
            BorderThickness = new Thickness(1)
        };
        private DockPanel IndexPanel { get; } = new()
        {
            LastChildFill = false,
        };
        private Label IndexMoreBtn;
        public ContextMenu IndexMenu { get; } = new();
        /// <summary>
        /// Pool of detached MenuItems; ResizePanel pushes the current menu items here before
        /// rebuilding the menu and pops them again for overflow buttons.
        /// </summary>
        private Stack<MenuItem> MenuItems { get; } = new();

        public List<ToggleButton> IndexBtnList { get; } = new List<ToggleButton>();

        public IndicatorScalableItemPanel()
        {
            InitMain();
        }

        private void InitMain()
        {
            LastChildFill = false;
            MainBorder.SetBorderBrushKey(BrushKeys.F3);
            var mainPanel = new DockPanel()
            {
                LastChildFill = false
            };
            MainBorder.Child = mainPanel;

            this.AddChild(MainBorder);

            IndexMoreBtn = MakeBtnMore();
            mainPanel.AddChild(IndexPanel);
            mainPanel.AddChild(IndexMoreBtn);
            // Both size events lead to the same relayout, so changes in the outer width and in the
            // inner button row are both handled.
            this.SizeChanged += IndicatorScalableItemPanel_SizeChanged;
            this.IndexPanel.SizeChanged += IndicatorScalableItemPanel_SizeChanged;
        }

        private void IndicatorScalableItemPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ResizePanel();
        }

        public void ResizePanel()
        {
            // Every call starts from an empty button row and empty menu, keeping the old items in
            // the pool for reuse.
            IndexPanel.Children.Clear();
            foreach (MenuItem item in this.IndexMenu.Items)
            {
                MenuItems.Push(item);
            }
            this.IndexMenu.Items.Clear();
            // With no buttons, or before the panel has a width, the whole bordered area is hidden.
            if (this.IndexBtnList == null || (!this.IndexBtnList.Any()) || this.ActualWidth <= 0)
            {
                this.MainBorder.Visibility = Visibility.Collapsed;
                return;
            }
            this.MainBorder.Visibility = Visibility.Visible;
            // The space for the more button is reserved up front: 16 wide plus 2+2 margin, so a
            // 200-wide panel leaves 180.
            var availableWidth = this.ActualWidth - this.IndexMoreBtn.Width - this.IndexMoreBtn.Margin.Left - this.IndexMoreBtn.Margin.Right;

            foreach (var btn in IndexBtnList)
            {
                double width = btn.ActualWidth;
                if (width <= 0)
                {
                    // Buttons not yet arranged have ActualWidth 0, so their measured desired width
                    // is used instead.
                    width = btn.DesiredSize.Width;
                }
                availableWidth -= width;
                // Buttons are placed in list order, and the remaining width only shrinks, so after
                // the first overflow every later button goes to the menu; e.g. 180 available with
                // four 60-wide buttons shows three and puts the fourth in the menu.
                if (availableWidth >= 0)
                {
                    IndexPanel.AddChild(btn);
                }
                else
                {
                    // The menu header copies the text of the button's TextBlock content, and Tag
                    // links the item back to the button.
                    var header = (btn.Content as TextBlock).Text;
                    MenuItem item;

                    if (this.MenuItems.Any())
                    {
                        item = this.MenuItems.Pop();
                    }
                    else
                    {
                        item = this.CreateIndexMenuItem();
                    }
                    item.Header = header;
                    item.Tag = btn;
                    this.IndexMenu.Items.Add(item);
                }
            }
            // The more button is shown only when at least one button overflowed.
            this.IndexMoreBtn.Visibility = this.IndexMenu.Items.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        private Label MakeBtnMore()
        {
            var but = new Label()
            {
                Width = 16,
                Height = 20,
                Content = new Label()
                {
                    Content = new WeldalioIcon("DrawingGroup.RightDoubleArrow")
                },
                Margin = new Thickness(2, 0, 2, 0),
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                ContextMenu = this.IndexMenu
            };
            but.PreviewMouseLeftButtonDown += MoreBtn_PreviewMouseLeftButtonDown;
            return but;
        }

        public event Action MoreBtnClickEvent;

        private void MoreBtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var btn = sender as FrameworkElement;
            var menu = btn.ContextMenu;
            // Before the menu is shown, each item's check mark is set to match the checked state
            // of its linked button.
            menu.IsOpen = true;
            menu.PlacementTarget = btn;
            //当弹出窗口的时候可以检查指标按钮的状态 如果指标为选中状态 将对应的菜单置为选中状态
            foreach (MenuItem item in menu.Items)
            {
                if (item.Tag is ToggleButton btn1 && btn1.IsChecked == true)
                {
                    item.IsChecked = true;
                }
                else
                {
                    item.IsChecked = false;
                }
            }
            MoreBtnClickEvent?.Invoke();
        }

        private MenuItem CreateIndexMenuItem()
        {
            var item = new MenuItem();
            item.Click += IndexMenuClicked;
            return item;
        }

        private void IndexMenuClicked(object sender, EventArgs e)
        {
            var item = sender as MenuItem;
            if (item.Tag is ToggleButton btn)
            {
                // Flips the linked button; IsChecked is read through .Value, so it must not be
                // null.
                var check = !btn.IsChecked.Value;
                btn.IsChecked = check;
            }
        }

        public void AddIndexBtn(ToggleButton btn)
        {
            this.IndexBtnList.Add(btn);
            // Before loading, the button is only recorded; the layout pass triggered by a later
            // size change places it.
            if (this.IsLoaded)
            {
                this.IndexPanel.AddChild(btn);
            }
        }

        public void ClearBtns()
        {
            IndexBtnList.Clear();
            ResizePanel();
        }

        public void RemoveBtn(ToggleButton btn)
        {
            IndexBtnList.Remove(btn);
            ResizePanel();
        }

        public ToggleButton GetSelectedBtn()
        {
            var btn = this.IndexBtnList.FirstOrDefault(it => it.IsChecked == true);
            return btn;
        }

        public ToggleButton GetSelectedNextBtn(bool isPositive)
        {
            if (!this.IndexBtnList.Any())
            {
                return null;
            }
            var selectedBtn = GetSelectedBtn();
            if (selectedBtn != null)
            {
                var index = this.IndexBtnList.IndexOf(selectedBtn);
                // Moving backward adds Count-1 instead of subtracting 1, so the modulo wraps
                // without going negative; e.g. with 4 buttons, index 0 backward gives 3.
                index = isPositive ? index + 1 : index + this.IndexBtnList.Count - 1;
                return this.IndexBtnList[index % this.IndexBtnList.Count];
            }
            else if (isPositive)
            {
                // With nothing selected, forward starts at the first button and backward starts at
                // the last.
                return this.IndexBtnList.FirstOrDefault();
            }
            else
            {
                return this.IndexBtnList.LastOrDefault();
            }
        }
    }
}
