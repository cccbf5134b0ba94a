/*
 * A tile that shows one field's display text, with an add or delete icon docked right that appears
 * while the pointer is over the tile. Pressing the icon raises OnFieldBorderClic with the field
 * and the icon's action. HasChecked chooses the colours and the icon and enables dragging, and
 * DragControl supplies the copy that floats during a drag. field must be set before HasChecked,
 * because HasChecked docks the icon into the DockPanel that the field setter creates; without it,
 * the Content cast is null and the setter throws.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text;
using Weldalio.UI;

namespace Weldalio.Widgets.NewFieldGrid
{
    public class FieldBorder : UserControl, IFieldSettable, IHasCheckedSettable, IDragMoveAble
    {
        /// <summary>
        /// Because the setter skips equal values, assigning this initial value builds no layout and
        /// Content stays unset.
        /// </summary>
        private Field _field = QuoteFields.zero;

        public Field @field
        {
            set
            {
                // Each new field rebuilds Content from scratch, which discards any icon that
                // HasChecked added earlier.
                if (value != _field)
                {
                    _field = value; CreateDefaultLayout();
                }
            }
            get { return _field; }
        }

        #region HasChecked

        private bool haschecked;
        WeldalioIcon Img;
        bool is_can_draged = true;
        public bool HasChecked
        {
            set
            {
                // Each assignment creates and docks another icon and hooks its handlers again, so
                // it is meant to be set once after field. Dragging follows the checked state.
                haschecked = value; dragable = haschecked;
                BorderThickness = new Thickness(1);
                if (HasChecked)
                {
                    this.SetBorderBrushKey(BrushKeys.L3);
                    this.SetBackgroundKey(BrushKeys.T2);
                    Img = new WeldalioIcon("DrawingGroup.WhiteCircleMinus") { Margin = new System.Windows.Thickness(0,0,4,0) };
                    this.Img.Visibility = System.Windows.Visibility.Collapsed;
                    // The Tag carries the action, which Img_PreviewMouseLeftButtonDown reads to
                    // decide which event to raise.
                    this.Img.Tag = ActionType.Delete;
                    (this.Content as DockPanel).AddChild(Img, Dock.Right);
                }
                else
                {
                    this.SetBorderBrushKey(BrushKeys.L1);
                    this.SetBackgroundKey(BrushKeys.F3);
                    Img = new WeldalioIcon("DrawingGroup.WhiteCircleAdd") { Margin = new System.Windows.Thickness(0,0,4,0) };
                    this.Img.Visibility = System.Windows.Visibility.Collapsed;
                    this.Img.Tag = ActionType.Add;
                    (this.Content as DockPanel).AddChild(Img, Dock.Right);
                }

                Img.PreviewMouseLeftButtonDown += Img_PreviewMouseLeftButtonDown;

                Img.MouseEnter += Img_MouseEnter;

                Img.MouseLeave += Img_MouseLeave;
            }
            get { return haschecked; }
        }

        /// <summary>
        /// Turning dragging off while the pointer is over the icon means a press there raises the
        /// click and does not start a drag.
        /// </summary>
        private void Img_MouseEnter(object sender, MouseEventArgs e) {

            dragable = false;

        }

        private void Img_MouseLeave(object sender, MouseEventArgs e) {

            dragable = haschecked;

        }

        public event OnFieldBorderClickHandle OnFieldBorderClic;

        /// <summary>
        /// Runs on the press, in the preview phase. A Tag that is not an ActionType raises nothing.
        /// </summary>
        private void Img_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var tag = (sender as WeldalioIcon).Tag;
            if (tag is ActionType)
            {
                var type = (ActionType)tag;
                switch (type)
                {
                    case ActionType.Add:
                        OnFieldBorderClic?.Invoke(this.field, ActionType.Add);
                        break;
                    case ActionType.Delete:
                        OnFieldBorderClic?.Invoke(this.field, ActionType.Delete);
                        break;
                }
            }
        }

        #endregion

        public bool dragable {
            get => is_can_draged;
            set => is_can_draged = value;
        }

        /// <summary>
        /// Object initializers assign in order, so the copy gets its field before HasChecked, which
        /// is the order HasChecked needs. The copy takes the original's current rendered size.
        /// </summary>
        public FrameworkElement DragControl
        {
            get
            {
                return new FieldBorder
                {
                    field = @field,
                    HasChecked = HasChecked,
                    Height = ActualHeight,
                    Width = ActualWidth
                };
            }
        }

        /// <summary>
        /// Setting true unhooks the icon's hover handlers, applies the unchecked colours and
        /// disables dragging; setting false does nothing. The icon must already exist, so
        /// HasChecked must have been set first.
        /// </summary>
        public bool IsSpecial
        {
            set
            {
                if (value)
                {
                    Img.MouseEnter -= Img_MouseEnter;
                    Img.MouseLeave -= Img_MouseLeave;
                    this.SetBorderBrushKey(BrushKeys.L1);
                    this.SetBackgroundKey(BrushKeys.F3);
                    dragable = false;
                }
            }
        }

        public FieldBorder()
        {
        }

        /// <summary>
        /// Hides the icon again when the pointer leaves the tile.
        /// </summary>
        void FieldBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Img.Visibility = Visibility.Collapsed;
        }

        void FieldBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Img.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// LastChildFill is false, so the icon docked later stays at its natural size. The label
        /// text is the field's display name passed through FieldTextConverter as a String value.
        /// </summary>
        void CreateDefaultLayout()
        {
            var dockpanel = new DockPanel
            {
                LastChildFill = false,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center
            };
            var label = new TextBlock
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center
            };
            var fieldHdrText = field.GetFieldDisplayName();
            label.Text = FieldTextConverter.Convert(FieldDataType.String, fieldHdrText, field);
            dockpanel.Children.Add(label);
            this.MouseEnter += FieldBorder_MouseEnter;
            this.MouseLeave += FieldBorder_MouseLeave;
            this.Content = dockpanel;
        }

        /// <summary>
        /// Unhooks the tile's hover handlers and the icon's press handler; Img must already exist.
        /// </summary>
        private void DisPose()
        {
            this.MouseEnter -= FieldBorder_MouseEnter;
            this.MouseLeave -= FieldBorder_MouseLeave;
            this.Img.PreviewMouseLeftButtonDown -= Img_PreviewMouseLeftButtonDown;
        }


    }
}
