/*
 * Shows a name as trimmed text and swaps it for a text box during inline editing, with rename/save
 * and delete icons on the right that appear on hover or while editing. IsEdit is the switch:
 * setting it hooks or unhooks a lost-focus handler, queues the visual updates and, when leaving
 * edit, raises SaveEvent. Editing ends through the save icon, Enter, loss of keyboard focus, or
 * the control being hidden. Visual updates are posted at ApplicationIdle and check the state again
 * when they run. CanEdit false freezes IsEdit and keeps the icons hidden.
 */
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Control = System.Windows.Controls.Control;
using TextBox = System.Windows.Controls.TextBox;

namespace Weldalio.Widgets
{
    //编辑控件
    class StrategyEditControl : Border
    {
        //编辑控件
        private Grid ContentGrid { get; }
        private ShowTipTextBlock DigestBlock { get; }
        private TextBox EditControl { get; }
        private DockPanel RightPanel { get; }
        private WeldalioIcon EditImage { get; }
        private WeldalioIcon SaveImage { get; }
        private WeldalioIcon DeleImage { get; }
        private Label EeitBtn { get; }
        private Label DeleteBtn { get; }

        /// <summary>
        /// Set by the owner; each is raised only if it is not null.
        /// </summary>
        public Action SaveEvent;
        public Action DeleteEvent;
        public Action RenameBtnClickEvent;
        public Action DeleteBtnClickEvent;

        /// <summary>
        /// The name as text, or in a text box while editing, with the rename (save while editing)
        /// and delete buttons at its right, shown on hover.
        /// </summary>
        public StrategyEditControl()
        {
            EditImage = new WeldalioIcon("DrawingGroup.Edit");
            SaveImage = new WeldalioIcon("DrawingGroup.Save");
            DeleImage = new WeldalioIcon("DrawingGroup.Delete");
            EeitBtn = new Label { Padding = ThickNessHelper.zero, Width = 16, Content = EditImage, Cursor = Cursors.Hand };
            DeleteBtn = new Label { Padding = ThickNessHelper.zero, Width = 16, Content = DeleImage, Cursor = Cursors.Hand };
            EeitBtn.MouseLeftButtonDown += EeitBtn_MouseLeftButtonDown;
            DeleteBtn.MouseLeftButtonDown += DeleteBtn_MouseLeftButtonDown;
            // Hidden rather than Collapsed, so the Auto column keeps its width and the text does
            // not shift when the icons appear.
            RightPanel = new DockPanel { Visibility = Visibility.Hidden };
            // Docked first, so delete is rightmost and edit sits to its left.
            RightPanel.AddChild(DeleteBtn, Dock.Right);
            RightPanel.AddChild(EeitBtn, Dock.Right);
            DigestBlock = new ShowTipTextBlock { VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
            EditControl = new TextBox { VerticalAlignment = VerticalAlignment.Center, Visibility = Visibility.Collapsed };
            ContentGrid = new Grid();
            ContentGrid.ColumnDefinitions.Add(new ColumnDefinition());
            ContentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // The text and the text box share column 0 and overlap; only one is visible at a time.
            ContentGrid.Children.Add(DigestBlock);
            ContentGrid.Children.Add(EditControl);
            Grid.SetColumn(RightPanel, 1);
            ContentGrid.Children.Add(RightPanel);
            // On by default; the drag copy turns it off.
            CanEdit = true;
            Child = ContentGrid;
            Loaded += StrategyEditControl_Loaded;
        }

        //加载完成
        private void StrategyEditControl_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= StrategyEditControl_Loaded;
            MouseEnter += EditItem_MouseEnter;
            MouseLeave += EditItem_MouseLeave;
            KeyDown += EditItem_KeyDown;
            IsVisibleChanged += StrategyEditControl_IsVisibleChanged;

            // If IsEdit was set before loading, the queued updates saw IsLoaded false and showed
            // read mode, so they are applied again here.
            if (IsLoaded && IsEdit)
            {
                SetEditControlVisible();
                SetRightPanelContent();
            }
        }

        //文本框失去焦点
        private void EditControl_LostKeyboardFocusHandler(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Losing focus ends editing, which saves.
            IsEdit = false;
        }

        private void StrategyEditControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Becoming hidden ends editing, which saves.
            if (!(bool)e.NewValue)
            {
                IsEdit = false;
            }
        }

        private void EditItem_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                IsEdit = false;
                // Handled, so Enter does not reach the parent list.
                e.Handled = true;
            }
        }

        //设置文本框
        public void SetTextMaxLength(int length)
        {
            EditControl.MaxLength = length;
        }

        /// <summary>
        /// The same minimum width for both keeps the width steady when switching modes.
        /// </summary>
        public void SetTextMinWidth(int width)
        {
            EditControl.MinWidth = width;
            DigestBlock.MinWidth = width;
        }

        public void SetFontSizeKey(string key)
        {
            EditControl.SetFontSizeKey(key);
            DigestBlock.SetFontSizeKey(key);
        }

        public void SetForegroundKey(string key)
        {
            EditControl.SetForegroundKey(key);
            DigestBlock.SetForegroundKey(key);
        }

        public string Text
        {
            // While editing this returns the typed value, which SaveEvent handlers read.
            get => EditControl.Text;
            set
            {
                EditControl.Text = value;
                DigestBlock.Text = value;
            }
        }

        private void EeitBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsLoaded)
            {
                // The rename callback fires only when entering edit; a second click leaves edit
                // and saves.
                if(!IsEdit)
                {
                    RenameBtnClickEvent?.Invoke();
                }
                IsEdit = !IsEdit;
            }
        }

        private void DeleteBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsLoaded)
            {
                // The click callback runs before DeleteEvent.
                DeleteBtnClickEvent?.Invoke();
                DeleteEvent?.Invoke();
            }
        }

        //是否可编辑
        public bool CanEdit { get; set; }
        //是否编辑状态
        public bool IsEdit
        {
            get => isEdit;
            set
            {
                // Ignored when editing is disabled, so no save is raised.
                if (!CanEdit)
                {
                    return;
                }
                // Setting the same value again does nothing, which avoids a second focus handler
                // and a second save.
                if (isEdit == value)
                {
                    return;
                }
                isEdit = value;
                if (isEdit)
                {
                    Keyboard.AddLostKeyboardFocusHandler(EditControl, EditControl_LostKeyboardFocusHandler);
                }
                else
                {
                    Keyboard.RemoveLostKeyboardFocusHandler(EditControl, EditControl_LostKeyboardFocusHandler);
                }
                SetEditControlVisible();
                SetRightPanelContent();
                // The save runs at once, while the visual change is still queued.
                if (IsLoaded && !IsEdit)
                {
                    SaveEvent?.Invoke();
                }
            }
        }

        /// <summary>
        /// Checks the state when it runs, so after quick toggles the latest state wins. Leaving
        /// edit copies the typed text into the display text before the owner refreshes it.
        /// </summary>
        private void SetEditControlVisible()
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
               new Action(() =>
               {
                    if (IsLoaded && CanEdit && IsEdit)
                    {
                        EditControl.Visibility = Visibility.Visible;
                        DigestBlock.Visibility = Visibility.Collapsed;
                        SelectAllText();
                    }
                    else
                    {
                        EditControl.Visibility = Visibility.Collapsed;
                        DigestBlock.Visibility = Visibility.Visible;
                        DigestBlock.Text = EditControl.Text;
                    }
               }));
        }

        /// <summary>
        /// While editing, the edit icon becomes the save icon, and the icons stay shown without
        /// hover.
        /// </summary>
        private void SetRightPanelContent()
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
               new Action(() =>
               {
                   if (!IsLoaded || !CanEdit)
                   {
                       RightPanel.Visibility = Visibility.Hidden;
                   }
                   else if (IsHover || IsEdit)
                   {
                       EeitBtn.Content = IsEdit ? SaveImage : EditImage;
                       RightPanel.Visibility = Visibility.Visible;
                   }
                   else
                   {
                       RightPanel.Visibility = Visibility.Hidden;
                   }
               }));
        }

        /// <summary>
        /// A further post, so focus and selection happen after the text box has been made visible.
        /// It also selects the parent ListBoxItem, if there is one.
        /// </summary>
        private void SelectAllText()
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
               new Action(() =>
               {
                    if (!IsLoaded || !IsEdit)
                   {
                       return;
                   }
                   if(Parent is ListBoxItem listBoxItem)
                   {
                       listBoxItem.IsSelected = true;
                   }
                   EditControl.Focus();
                   EditControl.SelectAll();
               }));
        }

        private void EditItem_MouseLeave(object sender, MouseEventArgs e)
        {
            IsHover = false;
        }

        private void EditItem_MouseEnter(object sender, MouseEventArgs e)
        {
            IsHover = true;
        }

        //是否Hover状态
        private bool isHover;
        /// <summary>
        /// Every set queues a panel update, even when the value has not changed.
        /// </summary>
        public bool IsHover
        {
            get => isHover;
            private set
            {
                isHover = value;
                SetRightPanelContent();
            }
        }
        private bool isEdit;

    }
}
