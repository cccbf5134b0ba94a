using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Xaml.Behaviors;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Widgets.FutureSecurityList;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The futures list (the widget under <see cref="WidgetKeys.FutureSecurityList"/>, written from its
    /// modules, its rows and its view model, since no file held it): one <see cref="FutureQuotationPageLeftItem"/>
    /// row per security set on it, in a virtualised list whose visible rows
    /// (<see cref="VisibilityReporterBehavior"/>) the view model asks quotes and pushes for. The rows'
    /// middle column shows <see cref="ItemFieldType"/>; a row of the commodity-code kind takes the list's.
    /// </summary>
    public class FutureSecurityListWidget : Widget, ISecuritiesSettable
    {
        private readonly ListBox _list = new ListBox
        {
            BorderThickness = new Thickness(0),
            Background = System.Windows.Media.Brushes.Transparent,
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
        };
        private readonly LayoutWindow _ownerWindow;
        private readonly ViewableModule _module;
        private ICollection<Security> _securities = new List<Security>();

        public FutureSecurityListViewModel ViewModel { get; } = new FutureSecurityListViewModel();

        public FutureSecurityListWidget()
        {
            VirtualizingPanel.SetIsVirtualizing(_list, true);
            VirtualizingPanel.SetVirtualizationMode(_list, VirtualizationMode.Recycling);
            ScrollViewer.SetHorizontalScrollBarVisibility(_list, ScrollBarVisibility.Disabled);
            _list.ItemsSource = ViewModel.SecurityCollection;
            _list.ItemTemplate = MakeRowTemplate();
            Interaction.GetBehaviors(_list).Add(new VisibilityReporterBehavior { ReportIndicesCommand = ViewModel.UpdateVisibleIndicesCommand });
            Child = _list;

            Loaded += (s, e) => ViewModel.RefreshSubScriptioin();
            Unloaded += (s, e) => ViewModel.UnSubScriptioin();
        }

        /// <summary>The list of a layout window (FuturePro's pages are made for their window).</summary>
        public FutureSecurityListWidget(LayoutWindow ownerWindow) : this()
        {
            _ownerWindow = ownerWindow;
        }

        /// <summary>The list made by its module.</summary>
        public FutureSecurityListWidget(ViewableModule module) : this()
        {
            _module = module;
        }

        /// <summary>What the rows' middle column shows.</summary>
        public LeftItemFieldType ItemFieldType { get; set; } = LeftItemFieldType.Normal;

        /// <summary>The securities listed, in order; the view model makes their rows and asks quotes for those in view.</summary>
        public ICollection<Security> securities
        {
            get => _securities;
            set
            {
                _securities = value ?? new List<Security>();
                ViewModel.GetSecurityData(_securities.ToList());
            }
        }

        private DataTemplate MakeRowTemplate()
        {
            var row = new FrameworkElementFactory(typeof(FutureQuotationPageLeftItem));
            row.SetValue(FrameworkElement.HeightProperty, FutureQuotationPageLeftItem.ITEM_HEIGHT);
            row.SetBinding(FutureQuotationPageLeftItem.ItemVMProperty, new Binding());
            row.SetValue(FutureQuotationPageLeftItem.LeftItemFieldTypeProperty, ItemFieldType);
            return new DataTemplate { VisualTree = row };
        }
    }
}
