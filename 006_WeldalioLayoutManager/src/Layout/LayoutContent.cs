using System.Windows.Controls;
using Weldalio.LayoutManager.Interface;
using Weldalio.LayoutManager.Model;

namespace Weldalio.LayoutManager.Layout
{
    /// <summary>
    /// A content of the layout: the widget it shows (Content) with its header, identity and
    /// floating place. A content without ContentId is blank (a placeholder). CanClose and
    /// CanFloat govern the header buttons; Close and Float called from code always act.
    /// </summary>
    public abstract class LayoutContent : LayoutElement, ILayoutContent
    {
        private string _title;
        private object _content;
        private bool _isSelected;
        private double _floatingLeft, _floatingTop, _floatingWidth, _floatingHeight;

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        public string ContentId { get; set; }

        public string PluginGuid { get; set; }

        /// <summary>
        /// The widget shown. A widget that is an IDockingWidget is handed this content as its
        /// docking layout.
        /// </summary>
        public object Content
        {
            get => _content;
            set
            {
                _content = value;
                RaisePropertyChanged(nameof(Content));
                if (value is IDockingWidget widget)
                    widget.DockingLayout = this;
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsDefault { get; set; }

        public bool CanClose { get; set; } = true;

        public bool CanFloat { get; set; } = true;

        public double FloatingLeft
        {
            get => _floatingLeft;
            set { _floatingLeft = value; RaisePropertyChanged(nameof(FloatingLeft)); }
        }

        public double FloatingTop
        {
            get => _floatingTop;
            set { _floatingTop = value; RaisePropertyChanged(nameof(FloatingTop)); }
        }

        public double FloatingWidth
        {
            get => _floatingWidth;
            set { _floatingWidth = value; RaisePropertyChanged(nameof(FloatingWidth)); }
        }

        public double FloatingHeight
        {
            get => _floatingHeight;
            set { _floatingHeight = value; RaisePropertyChanged(nameof(FloatingHeight)); }
        }

        /// <summary>
        /// True while the content stands in a floating window of the floating dock center.
        /// </summary>
        public bool IsFloating { get; internal set; }

        public bool IsBlank => string.IsNullOrEmpty(ContentId);

        public int LayoutFlag => Root?.LayoutFlag ?? 0;

        public DisplayModel DisplayModel => Root?.DisplayMode ?? DisplayModel.Normal;

        /// <summary>
        /// The panel of the header that shows this content now (tab or floating window), where
        /// callers add their own marks; null while the content is not shown.
        /// </summary>
        public Panel GetHeaderPanel()
        {
            return HeaderHost as Panel;
        }

        internal object HeaderHost;

        /// <summary>
        /// The LayoutAnchorableControl that shows the content now.
        /// </summary>
        internal object View;

        public void SetHeaderText(string text)
        {
            Title = text;
        }

        /// <summary>
        /// Gives the pane that holds the content this height in pixels; a floating content's
        /// window takes it instead.
        /// </summary>
        public void AdjustDockHeight(double height)
        {
            if (IsFloating)
                FloatingHeight = height;
            else if (Parent is LayoutAnchorablePane pane)
                pane.SetDockHeight(new DockLength(height, DockLength.Pixel));
        }

        public void Float()
        {
            if (!IsFloating)
                FloatInWindow();
        }

        /// <summary>
        /// Takes the content out of the layout (containers left empty go with it), or closes its
        /// floating window.
        /// </summary>
        public void Close()
        {
            if (IsFloating)
            {
                CloseFloating();
                return;
            }
            var root = Root;
            Parent?.RemoveChild(this);
            root?.CollectGarbage();
        }

        private void FloatInWindow()
        {
            LayoutCenterFactory.Instance.GetSingletonCenter<IFloatingDockCenter>().FloatLayoutContentWidthStarDrag(this, false);
        }

        private void CloseFloating()
        {
            ((FloatingDockCenter)LayoutCenterFactory.Instance.GetSingletonCenter<IFloatingDockCenter>()).Close(this);
        }
    }
}
