/*
 * Shows one quote bar entry as a bordered box with a translated name and a hidden add or remove
 * icon, and reports clicks on that icon through OnItemClick with the item's model and action.
 * Nothing is drawn until HasChecked is assigned, because its setter builds the whole content and
 * picks style, icon and drag state from the checked flag. Hovering the item shows the icon, and
 * hovering the icon turns dragging off. DragControl gives out a fresh copy of the item for
 * dragging between controls.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// 行情栏子项
    /// </summary>
    public class QuoteBarItem : Border, IDragMoveAble, IHasCheckedSettable
    {
        /// <summary>
        /// 点击子项时触发
        /// </summary>
        public OnItemClickHandle OnItemClick;
        
        private TextBlock nameTextBlock;

        /// <summary>
        /// 行情栏子项数据模型
        /// </summary>
        public QuoteBarDataModel model;

        private bool _hasChecked;
        private WeldalioIcon img;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="model">行情栏子项数据模型</param>
        public QuoteBarItem(QuoteBarDataModel model)
        {
            // Only the model is stored here; Child stays empty and img stays null until HasChecked
            // is set.
            this.model = model;
        }

        /// <summary>
        /// 是否可拖动
        /// </summary>
        public bool dragable { get; set; } = false;

        /// <summary>
        /// 是否被选中
        /// </summary>
        public bool HasChecked
        {
            get => _hasChecked;
            set
            {
                _hasChecked = value;
                // Only a checked item can be dragged; the icon's hover handlers switch this off
                // and back on.
                this.dragable = _hasChecked;
                this.BorderThickness = new Thickness(1);
                var itemDockPanel = new DockPanel() { LastChildFill = true, VerticalAlignment = VerticalAlignment.Center };
                //显示股票名称
                nameTextBlock = new TextBlock()
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    TextTrimming = TextTrimming.CharacterEllipsis,
                    FontSize = 14,
                    Margin = new Thickness(8, 0, 0, 0)
                };
                // FullName is used when present, otherwise Name; the result goes through the
                // current language lookup.
                string name = string.IsNullOrEmpty(model.FullName) ? model.Name : model.FullName;
                nameTextBlock.Text = Theme.Languages.GetCurrentLanguageText(name, true);
                // Removing the handlers before adding them keeps one subscription each, even
                // though the setter can run many times.
                this.MouseEnter -= ItemMouseEnter;
                this.MouseLeave -= ItemMouseLeave;
                this.MouseEnter += ItemMouseEnter;
                this.MouseLeave += ItemMouseLeave;

                this.CornerRadius = new CornerRadius(2, 2, 2, 2);
                this.Child = itemDockPanel;

                // This reads the value stored a few lines above, so the new state decides the
                // style.
                if (HasChecked)//被选中box的样式
                {
                    this.SetBorderBrushKey(BrushKeys.L3);
                    this.SetBackgroundKey(BrushKeys.T2);

                    // The icon's Tag holds the action that a click on it will report, here Remove
                    // for a checked item.
                    img = new WeldalioIcon("DrawingGroup.WhiteCircleMinus")
                    {
                        Margin = new Thickness(0, 0, 4, 0),
                        Visibility = Visibility.Hidden,
                        Tag = ActionType.Remove,
                    };
                    this.BorderBrush = Theme.Brushes[BrushKeys.L4];
                }
                else//为被选中的box的样式
                {
                    this.SetBorderBrushKey(BrushKeys.L1);
                    this.SetBackgroundKey(BrushKeys.F3);
                    img = new WeldalioIcon("DrawingGroup.WhiteCircleAdd")
                    {
                        Margin = new Thickness(0, 0, 4, 0),
                        Visibility = Visibility.Hidden,
                        Tag = ActionType.Add,
                    };
                    this.BorderBrush = Theme.Brushes[BrushKeys.L2];
                }
                // The icon is docked right first; with LastChildFill the name then fills the space
                // left over and is cut with an ellipsis.
                itemDockPanel.AddChild(img, Dock.Right);
                itemDockPanel.AddChild(nameTextBlock, Dock.Left);
                // Handlers go on the new icon only; the old icon leaves with the replaced panel.
                img.PreviewMouseLeftButtonDown += ImgPreviewMouseLefetButtonDown;
                img.MouseEnter += ImgMouseEnter;
                img.MouseLeave += ImgMouseLeave;
            }
        }

        private void ImgPreviewMouseLefetButtonDown(object sender, MouseEventArgs args)
        {
            // The Tag set when the icon was built decides which action is reported; a Tag that is
            // not an ActionType reports nothing.
            object type = (sender as WeldalioIcon).Tag;
            if(type is ActionType)
            {
                switch (type)
                {
                    case ActionType.Add:
                        OnItemClick?.Invoke(model, ActionType.Add);
                        break;
                    case ActionType.Remove:
                        OnItemClick?.Invoke(model, ActionType.Remove);
                        break;
                }
            }
        }

        private void ImgMouseEnter(object sender, MouseEventArgs args)
        {
            //鼠标移到上面，此时为可选中或者可删除操作，不可拖动
            this.dragable = false;
            // While the pointer is over the icon the item cannot be dragged, so a press on it is
            // handled as an add or remove click.
            this.Cursor = Cursors.Arrow;
        }

        private void ImgMouseLeave(object sender, MouseEventArgs args)
        {
            // Dragging comes back only for a checked item; an unchecked item keeps the arrow
            // cursor.
            this.dragable = this.HasChecked;
            if (this.dragable)//鼠标离开操作按钮
            {
                this.Cursor = Cursors.SizeAll;
            }
        }

        /// <summary>
        /// 鼠标进入Item事件
        /// </summary>
        private void ItemMouseEnter(object sender, MouseEventArgs args)
        {
            // The icon is visible only while the pointer is inside the item.
            img.Visibility = Visibility.Visible;
            //鼠标进入Item，空白区域允许拖动
            if (dragable)
            {
                this.Cursor = Cursors.SizeAll;
            }
        }

        /// <summary>
        /// 鼠标离开Item事件
        /// </summary>
        private void ItemMouseLeave(object sender, MouseEventArgs args)
        {
            img.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 用于跨控件拖动
        /// </summary>
        public FrameworkElement DragControl
        {
            // Each read builds a new 90-wide item on the same model; setting HasChecked in the
            // initializer draws it, but no OnItemClick handler is attached.
            get => new QuoteBarItem(model) { HasChecked = this.HasChecked, Width = 90 };
        }

        /// <summary>
        /// 点击子项委托
        /// </summary>
        public delegate void OnItemClickHandle(QuoteBarDataModel model, ActionType type);
    }
}
