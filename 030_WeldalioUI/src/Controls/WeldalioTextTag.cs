/*
 * Content control for a text tag with edit and delete icons found in its template. Presses on the
 * delete icon are raised again as IconDeleteMouseDown with the tag as sender, and hovering either
 * icon switches the tag's cursor to a hand. Boolean flags, all false by default, are exposed as
 * dependency properties; IsOnEditMode also hides the element it is set on while true.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.UI.Controls
{
    public class WeldalioTextTag : ContentControl
    {

        public bool ShowCloseButton
        {
            get { return (bool)GetValue(ShowCloseButtonProperty); }
            set { SetValue(ShowCloseButtonProperty, value); }
        }

        public static readonly DependencyProperty ShowCloseButtonProperty =
            DependencyProperty.Register("ShowCloseButton", typeof(bool), typeof(WeldalioTextTag), new PropertyMetadata(false));

        public bool ShowEditButton
        {
            get { return (bool)GetValue(ShowEditButtonProperty); }
            set { SetValue(ShowEditButtonProperty, value); }
        }

        public static readonly DependencyProperty ShowEditButtonProperty =
            DependencyProperty.Register("ShowEditButton", typeof(bool), typeof(WeldalioTextTag), new PropertyMetadata(false));



        public bool IsEdit
        {
            get { return (bool)GetValue(IsEditProperty); }
            set { SetValue(IsEditProperty, value); }
        }

        public static readonly DependencyProperty IsEditProperty =
            DependencyProperty.Register("IsEdit", typeof(bool), typeof(WeldalioTextTag), new PropertyMetadata(false));



        public bool IsShowEditIcon
        {
            get { return (bool)GetValue(IsShowEditIconProperty); }
            set { SetValue(IsShowEditIconProperty, value); }
        }

        public static readonly DependencyProperty IsShowEditIconProperty =
            DependencyProperty.Register("IsShowEditIcon", typeof(bool), typeof(WeldalioTextTag), new PropertyMetadata(false));



        /// <summary>
        /// The change callback drives Visibility from the flag: true collapses the element and
        /// false shows it again, so the tag drops out of layout while in edit mode.
        /// </summary>
        public static readonly DependencyProperty IsOnEditModeProperty =
            DependencyProperty.Register("IsOnEditMode", typeof(bool), typeof(UIElement),
                new UIPropertyMetadata(false, OnIsOnEditModeChanged));

        public bool IsOnEditMode
        {
            get { return (bool)GetValue(IsOnEditModeProperty); }
            set { SetValue(IsOnEditModeProperty, value); }
        }

        private static void OnIsOnEditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            if ((bool)e.NewValue)
            {
                element.Visibility = Visibility.Collapsed;
            }
            else
            {
                element.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Starts as an empty string, not null.
        /// </summary>
        public string Guid { get; set; } = string.Empty;

        public event MouseButtonEventHandler IconDeleteMouseDown;

        private const string _elementContent = "PART_Content";
        private const string _elementIconEdit = "PART_Edit";
        private const string _elementIconDelete = "PART_Delete";

        private WeldalioIcon _iconEdit;
        private WeldalioIcon _iconDelete;

        public WeldalioTextTag()
        {
        }
        /// <summary>
        /// Both icons share this handler; the Source check means a press on the edit icon raises
        /// nothing here. The args are passed on without being marked handled, so the press
        /// continues along its route.
        /// </summary>
        private void OnIconMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.Source == _iconDelete)
            {
                this.IconDeleteMouseDown?.Invoke(this, e);
            }
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Both parts are optional; a missing one just leaves its handlers unattached.
            _iconEdit = GetTemplateChild(_elementIconEdit) as WeldalioIcon;
            _iconDelete = GetTemplateChild(_elementIconDelete) as WeldalioIcon;

            if (_iconEdit != null)
            {
                // Preview event, so the handler runs in the tunneling phase, before the bubbling
                // handlers on the route see the press.
                _iconEdit.PreviewMouseDown += OnIconMouseButtonDown;
                _iconEdit.MouseEnter += OnMouseEnterEvent;
                _iconEdit.MouseLeave += OnMouseLeaveEvent;
            }
            if (_iconDelete != null)
            {
                _iconDelete.MouseEnter += OnMouseEnterEvent;
                _iconDelete.MouseLeave += OnMouseLeaveEvent;
                _iconDelete.PreviewMouseDown += OnIconMouseButtonDown;
            }
        }
        /// <summary>
        /// The cursor is set on the whole tag, so the hand stays until the mouse leaves an icon,
        /// which restores the arrow rather than any earlier cursor.
        /// </summary>
        private void OnMouseEnterEvent(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }
        private void OnMouseLeaveEvent(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }
    }
}
