/*
 * A content control for a tag that shows an IDragDataModel's localized name and an action icon
 * taken from its template. Setting HasChecked refreshes the text, makes the tag draggable only
 * when checked, and switches the icon action between Add and Delete. The PART_Icon part is visible
 * only while the mouse is over the tag. Pressing it reports the model and the icon's Tag action
 * through OnItemClick, and hovering it turns dragging off. DragControl builds a fresh copy of the
 * tag to show while dragging.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.UI.Attach;

namespace Weldalio.UI.Controls
{
    public class WeldalioDragTag : ContentControl, IDragMoveAble, IHasCheckedSettable, IDataModelGettable
    {
        public delegate void OnItemClickHandle(object model, ActionType type);

        /// <summary>
        /// A public delegate field that receives the model and the action read from the icon's Tag.
        /// If it is null, clicks are ignored.
        /// </summary>
        public OnItemClickHandle OnItemClick;

        public IDragDataModel model { get; set; }

        /// <summary>
        /// Typed object, but the code here only stores ActionType values in it. It stays Add until
        /// HasChecked is set true.
        /// </summary>
        public object ImgActType { get; set; } = ActionType.Add;

        public WeldalioDragTag(IDragDataModel model)
        {
            if (model == null)
            {
                throw new System.ArgumentNullException(nameof(model));
            }
            this.model = model;
            MouseEnter += ItemMouseEnter;
            MouseLeave += ItemMouseLeave;
        }

        /// <summary>
        /// Leaves model null, so setting HasChecked changes no content and icon presses do nothing.
        /// </summary>
        public WeldalioDragTag()
        {
            model = null;
            MouseEnter += ItemMouseEnter;
            MouseLeave += ItemMouseLeave;
        }

        public bool dragable { get; set; }

        private bool _hasChecked;

        public bool HasChecked
        {
            get => _hasChecked;
            set
            {
                _hasChecked = value;
                dragable = _hasChecked;

                if (model != null)
                {
                    // FullName is used when it is non-empty, otherwise Name. Either way the text
                    // passes through the current-language lookup.
                    var txt = string.IsNullOrEmpty(model.FullName) ? model.Name : model.FullName;
                    Content = Theme.Languages.GetCurrentLanguageText(txt, true);
                }

                if (_hasChecked)
                {
                    ImgActType = ActionType.Delete;
                }
                else
                {
                    ImgActType = ActionType.Add;
                }
            }
        }

        private void ImgPreviewMouseLefetButtonDown(object sender, MouseEventArgs args)
        {
            // Requires the sender to be a WeldalioIcon and a model to exist. An icon Tag that is
            // not an ActionType is ignored.
            if (!(sender is WeldalioIcon icon) || model == null)
            {
                return;
            }

            var val = icon.Tag;
            if (val is ActionType)
            {
                switch ((ActionType)val)
                {
                    case ActionType.Add:
                        OnItemClick?.Invoke(model, ActionType.Add);
                        break;
                    case ActionType.Delete:
                        OnItemClick?.Invoke(model, ActionType.Delete);
                        break;
                }
            }
        }

        private void ImgMouseEnter(object sender, MouseEventArgs args)
        {
            dragable = false;
            Cursor = Cursors.Arrow;
        }

        private void ImgMouseLeave(object sender, MouseEventArgs args)
        {
            // Leaving the icon restores dragging only for checked tags.
            dragable = HasChecked;
            if (dragable)
                Cursor = Cursors.SizeAll;
        }

        private void ItemMouseEnter(object sender, MouseEventArgs args)
        {
            if (_img != null)
                _img.Visibility = Visibility.Visible;
            if (dragable)
            {
                Cursor = Cursors.SizeAll;
            }
        }

        private void ItemMouseLeave(object sender, MouseEventArgs args)
        {
            if (this._img != null)
                this._img.Visibility = Visibility.Collapsed;
        }

        private const string _elementImgName = "PART_Icon";
        private WeldalioIcon _img;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _img = GetTemplateChild(_elementImgName) as WeldalioIcon;

            if (this._img != null)
            {
                this._img.PreviewMouseDown += ImgPreviewMouseLefetButtonDown;
                this._img.MouseEnter += ImgMouseEnter;
                this._img.MouseLeave += ImgMouseLeave;
            }
        }

        public virtual FrameworkElement DragControl
        {
            get
            {
                
                // The copy is built from the same model, so it throws ArgumentNullException when
                // model is null. It carries over the widget size and geometry attached values.
                var control = new WeldalioDragTag(model)
                {
                    HasChecked = HasChecked,
                    Width = Width
                };
                control.SetValue(WeldalioInfoElement.WidgetSizeProperty, GetValue(WeldalioInfoElement.WidgetSizeProperty));
                control.SetValue(WeldalioIconElement.GeometryProperty, GetValue(WeldalioIconElement.GeometryProperty));
                return control;
            }
        }
    }
}
