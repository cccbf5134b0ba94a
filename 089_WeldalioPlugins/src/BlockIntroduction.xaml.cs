/*
 * Backs a user control whose highlight colour follows its data context. Whenever DataContext
 * changes, HighTextColorKey is bound to Model.HighLightBrushKey on the new context, and each
 * change of that key points the BlockName element's SingleHighLightColor at the resource with that
 * name. MultiTagsViewModel holds one tag's text, style, an Extension string and three callback
 * actions. The control's mouse handlers find that view model through the sender's DataContext and
 * pass Extension to the matching action. MultiTagsCollectionViewModel only groups such view models
 * in an observable collection.
 */
using System.Windows.Data;
using Weldalio.Sdk;
using static Weldalio.UI.Theme;
using System.Windows.Input;
using Weldalio.Util;
using System.Linq.Expressions;
using Weldalio.Core;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;

namespace Weldalio.Plugins
{
    public class MultiTagsViewModel
    {
        public Action<string> KeyClickedAction { get; set; }
        public Action<object,string> KeyMouseEnterAction { get; set; }
        public Action<object, string> KeyMouseLeaveAction { get; set; }
        public MultiTagsModel MultiTagsModel { get; } = new MultiTagsModel();
        /// <summary>
        /// Key and Value pass through Languages.GetCurrentLanguageText before they are stored. A
        /// null or empty keyForegroundKey falls back to the "Brush.SecurityName" resource key, and
        /// fontSize defaults to 12.
        /// </summary>
        public void SetTagsInfo(string key, string value, string extension, string keyForegroundKey = "", double fontSize = 12)
        {
            MultiTagsModel.Key = Languages.GetCurrentLanguageText(key); ;
            MultiTagsModel.Value = Languages.GetCurrentLanguageText(value);
            MultiTagsModel.KeyForegroundKey = string.IsNullOrEmpty(keyForegroundKey) ? "Brush.SecurityName" : keyForegroundKey;
            MultiTagsModel.FontSize = fontSize;
            // Extension is stored as given, without the language lookup, so the callbacks receive
            // the caller's own string.
            MultiTagsModel.Extension = extension;
        }
    }


    //块介绍
    public partial class BlockIntroduction : UserControl
    {

        /// <summary>
        /// The "Brush.Transparent" default does not invoke the change callback, so BlockName gets a
        /// highlight resource only once a value is set or bound.
        /// </summary>
        public static readonly DependencyProperty HighTextColorKeyProperty = DependencyProperty.Register(
nameof(HighTextColorKey),
typeof(string),
typeof(BlockIntroduction),
new PropertyMetadata("Brush.Transparent", OnHighTextColorChanged));

        private static void OnHighTextColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null key leaves BlockName's current resource reference in place.
            if (e.NewValue == null)
                return;
            var item = d as BlockIntroduction;
            // A resource reference rather than a fixed brush, so the colour follows later changes
            // to that resource.
            item.BlockName.SetResourceReference(HighLightTextBlock.SingleHighLightColorProperty, (string)e.NewValue);
        }


        //高亮文本前景色
        public string HighTextColorKey
        {
            get { return (string)GetValue(HighTextColorKeyProperty); }
            set { SetValue(HighTextColorKeyProperty, value); }
        }

        protected void BlockIntrodution_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetupBindings(e.NewValue);
        }

        /// <summary>
        /// The data context object itself is the binding source, so the path resolves
        /// Model.HighLightBrushKey on it. Setting the binding again replaces the previous one, so
        /// only the newest context drives the colour.
        /// </summary>
        void SetupBindings(object newDataContext)
        {
            var binding = new Binding("Model.HighLightBrushKey")
            {
                Source = newDataContext,
                Mode = BindingMode.Default,
            };
            BindingOperations.SetBinding(this, HighTextColorKeyProperty, binding);
        }
        public BlockIntroduction()
        {
            this.InitializeComponent();
            // The bindings are built in the handler because the data context is only known once it
            // is assigned.
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(BlockIntrodution_DataContextChanged);
        }

        /// <summary>
        /// Clicks are ignored on elements whose DataContext is not a MultiTagsViewModel, and also
        /// when no KeyClickedAction is set.
        /// </summary>
        private void OnKeyClicked(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                if(element.DataContext is MultiTagsViewModel vm)                
                    vm.KeyClickedAction?.Invoke(vm.MultiTagsModel.Extension);               
            }
        }

        /// <summary>
        /// The hovered element is passed along with Extension. Leave uses the same lookup, so a
        /// caller handling both events gets the same element each time.
        /// </summary>
        private void OnKeyMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                if (element.DataContext is MultiTagsViewModel vm)
                    vm.KeyMouseEnterAction?.Invoke(sender, vm.MultiTagsModel.Extension);
            }
        }

        private void OnKeyMouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                if (element.DataContext is MultiTagsViewModel vm)
                    vm.KeyMouseLeaveAction?.Invoke(sender, vm.MultiTagsModel.Extension);
            }
        }
    }
    public class MultiTagsCollectionViewModel
    {
        public ObservableCollection<MultiTagsViewModel> MultiTagsCollection { get; } = new ObservableCollection<MultiTagsViewModel>();
    }
}
