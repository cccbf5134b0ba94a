using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Weldalio.LayoutManager.Layout;
using Weldalio.UI.Controls;

namespace Weldalio.LayoutManager.Controls
{
    /// <summary>
    /// The window of a floating content: a header (title, the content's header marks, close
    /// button) over the widget. Dragging the header moves the window and docks it where it is
    /// dropped; the window's place and size are kept in the content's Floating* values. Closing
    /// the window closes the content.
    /// </summary>
    public class LayoutFloatingWindow : Window
    {
        internal const double HeaderHeight = 24;

        private readonly LayoutAnchorableControl _view;
        private readonly Border _header;
        private readonly TextBlock _title;
        private readonly StackPanel _marks;

        public LayoutFloatingWindow(LayoutContent model)
        {
            Model = model;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.CanResizeWithGrip;
            ShowInTaskbar = false;
            BorderThickness = new Thickness(1);
            var owner = Application.Current?.MainWindow;
            if (owner != null && owner.IsLoaded)
                Owner = owner;
            if (model is LayoutAnchorable anchorable)
            {
                MinWidth = anchorable.AutoHideMinWidth;
                MinHeight = anchorable.AutoHideMinHeight;
            }
            if (model.FloatingWidth > 0 && model.FloatingHeight > 0)
            {
                Width = model.FloatingWidth;
                Height = model.FloatingHeight;
            }
            else
            {
                SizeToContent = SizeToContent.WidthAndHeight;
            }
            if (model.FloatingLeft != 0 || model.FloatingTop != 0)
            {
                WindowStartupLocation = WindowStartupLocation.Manual;
                Left = model.FloatingLeft;
                Top = model.FloatingTop;
            }
            else
            {
                WindowStartupLocation = Owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
            }

            _title = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(6, 0, 6, 0) };
            _title.SetBinding(TextBlock.TextProperty, new Binding(nameof(LayoutContent.Title)) { Source = model });
            SetBinding(TitleProperty, new Binding(nameof(LayoutContent.Title)) { Source = model });
            _marks = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            var bar = new DockPanel { Height = HeaderHeight, LastChildFill = false };
            if (model.CanClose)
            {
                var close = new TransparentButton { Content = "✕", Padding = new Thickness(6, 0, 6, 0), Focusable = false };
                close.Click += (sender, e) => Close();
                DockPanel.SetDock(close, Dock.Right);
                bar.Children.Add(close);
            }
            bar.Children.Add(_title);
            bar.Children.Add(_marks);
            _header = new Border { Child = bar };
            _header.MouseLeftButtonDown += (sender, e) =>
                ((FloatingDockCenter)LayoutCenterFactory.Instance.GetSingletonCenter<IFloatingDockCenter>()).Drag(this);
            model.HeaderHost = _marks;

            _view = new LayoutAnchorableControl(model);
            var body = new DockPanel();
            DockPanel.SetDock(_header, Dock.Top);
            body.Children.Add(_header);
            body.Children.Add(_view);
            Content = body;

            model.PropertyChanged += Model_PropertyChanged;
            LocationChanged += (sender, e) =>
            {
                model.FloatingLeft = Left;
                model.FloatingTop = Top;
            };
            SizeChanged += (sender, e) =>
            {
                model.FloatingWidth = ActualWidth;
                model.FloatingHeight = ActualHeight;
            };
            ApplyStyle();
        }

        public LayoutContent Model { get; }

        internal void ApplyStyle()
        {
            var style = (StyleCenter)LayoutCenterFactory.Instance.GetSingletonCenter<IStyleCenter>();
            style.StyleArea(this);
            style.StyleHeader(_header, _title, true);
            if (style.BrushKeys?.Line1 != null)
                SetResourceReference(BorderBrushProperty, style.BrushKeys.Line1);
        }

        internal void Release()
        {
            Model.PropertyChanged -= Model_PropertyChanged;
            if (Model.HeaderHost == _marks)
                Model.HeaderHost = null;
            _view.Release();
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(LayoutContent.FloatingHeight) && Math.Abs(Model.FloatingHeight - ActualHeight) > 0.5 && Model.FloatingHeight > 0)
            {
                SizeToContent = SizeToContent.Manual;
                Height = Model.FloatingHeight;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Release();
        }
    }
}
