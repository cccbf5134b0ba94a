using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using PrefabComponent.Base;
using PrefabComponent.Business;
using Weldalio.Core;

namespace PrefabComponent.UI
{
    /// <summary>
    /// The view of a SubdivideIndexViewModel: a title row (the title by its resource key, then the
    /// index's security count; clicking it picks the index) over a wrapping row of the sub-blocks,
    /// one button each (clicking picks that block).
    /// </summary>
    public class SubdivideIndexView : BasePrefab
    {
        private readonly TextBlock _title = new TextBlock { Margin = new Thickness(8, 4, 4, 4) };
        private readonly TextBlock _count = new TextBlock { Margin = new Thickness(4) };
        private readonly ItemsControl _blocks = new ItemsControl();

        public SubdivideIndexView()
        {
            var header = new Button { Content = new StackPanel { Orientation = Orientation.Horizontal, Children = { _title, _count } }, HorizontalAlignment = HorizontalAlignment.Left };
            header.Click += (sender, e) => (DataContext as SubdivideIndexViewModel)?.SelectIndex();
            _blocks.ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
            _blocks.ItemTemplate = MakeBlockTemplate();
            _blocks.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((sender, e) =>
            {
                if ((e.OriginalSource as FrameworkElement)?.DataContext is Block block)
                {
                    (DataContext as SubdivideIndexViewModel)?.SelectBlock(block);
                }
            }));
            var panel = new DockPanel();
            DockPanel.SetDock(header, Dock.Top);
            panel.Children.Add(header);
            panel.Children.Add(new ScrollViewer { Content = _blocks, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            Content = panel;
        }

        private static DataTemplate MakeBlockTemplate()
        {
            var button = new FrameworkElementFactory(typeof(Button));
            button.SetBinding(ContentControl.ContentProperty, new Binding(nameof(Block.name)));
            button.SetValue(MarginProperty, new Thickness(4, 2, 4, 2));
            return new DataTemplate(typeof(Block)) { VisualTree = button };
        }

        protected override void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is SubdivideIndexViewModel old)
            {
                old.PropertyChanged -= OnModelPropertyChanged;
            }
            var model = e.NewValue as SubdivideIndexViewModel;
            _blocks.ItemsSource = model?.SubdivideBlocks;
            if (model == null)
            {
                BindingOperations.ClearBinding(_count, TextBlock.TextProperty);
                return;
            }
            model.PropertyChanged += OnModelPropertyChanged;
            ShowTitle(model);
            _count.SetBinding(TextBlock.TextProperty, new Binding(nameof(SubdivideIndexViewModel.ParentStockCount)) { Source = model, StringFormat = "({0})" });
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SubdivideIndexViewModel.IndexTitle))
            {
                ShowTitle((SubdivideIndexViewModel)sender);
            }
        }

        private void ShowTitle(SubdivideIndexViewModel model)
        {
            if (model.IndexTitle != null)
            {
                _title.SetResourceReference(TextBlock.TextProperty, model.IndexTitle);
            }
        }
    }
}
