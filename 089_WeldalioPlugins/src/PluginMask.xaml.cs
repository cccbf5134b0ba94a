/*
 * Wraps a plugin's element in a mask that blurs the content and shows a tip while the current auth
 * passport is not level 2. The constructor is private, so GenerateCurrentRoleElement is the only
 * way to create one: it takes an element and a resource key from a factory, puts the element in
 * Body, sets the mask brush, applies the current mask state directly, and ties MaskInfo to the
 * keyed resource and IsMaskVisible to the static ShowMask.
 */
using Weldalio.Core.Auth.V1;
using static Weldalio.UI.Theme;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace Weldalio.Plugins
{
    /// <summary>
    /// PluginMask.xaml 的交互逻辑
    /// </summary>
    public partial class PluginMask : UserControl
    {
        /// <summary>
        /// Private, so instances come only from GenerateCurrentRoleElement.
        /// </summary>
        private PluginMask()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty MaskInfoProperty =
            DependencyProperty.Register(nameof(MaskInfo),
                typeof(string),
                typeof(PluginMask),
                new PropertyMetadata(string.Empty));
        public string MaskInfo
        {
            get { return (string)GetValue(MaskInfoProperty); }
            set { SetValue(MaskInfoProperty, value); }
        }

        /// <summary>
        /// Defaults to false; the binding set in GenerateCurrentRoleElement drives it afterward.
        /// </summary>
        public static readonly DependencyProperty IsMaskVisibleProperty =
            DependencyProperty.Register(nameof(IsMaskVisible),
                typeof(bool),
                typeof(PluginMask),
                new PropertyMetadata(false, OnIsMaskVisibleChanged));

        public bool IsMaskVisible
        {
            get { return (bool)GetValue(IsMaskVisibleProperty); }
            set { SetValue(IsMaskVisibleProperty, value); }
        }

        /// <summary>
        /// Shows or collapses Tip and Mask together and adds or removes a radius-6 blur on
        /// ContentArea, so the content is blurred exactly while the mask shows.
        /// </summary>
        private static void OnIsMaskVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pluginMask = (PluginMask)d;
            var isShowMask = (bool)e.NewValue;
            pluginMask.Tip.Visibility = pluginMask.Mask.Visibility = isShowMask ? Visibility.Visible : Visibility.Collapsed;
            if (isShowMask)
            {
                pluginMask.ContentArea.Effect = new BlurEffect() { Radius = 6 };
            }
            else
            {
                pluginMask.ContentArea.Effect = null;
            }
        }

        public static readonly DependencyProperty BodyProperty =
            DependencyProperty.Register(nameof(Body),
                typeof(object),
                typeof(PluginMask),
                new PropertyMetadata(null));

        public object Body
        {
            get { return GetValue(BodyProperty); }
            set { SetValue(BodyProperty, value); }
        }



        /// <summary>
        /// Invokes the factory once, synchronously; the info string it returns is used as a
        /// resource key, not as display text.
        /// </summary>
        public static UIElement GenerateCurrentRoleElement(Func<(UIElement element, string info)> elementFactory)
        {
            var valuekey = elementFactory.Invoke();
            var element = valuekey.element;
            var key = valuekey.info;
            var pluginMask = new PluginMask() { Body = element };
            // The mask background is a theme brush made at 0.3 opacity, set as a resource
            // reference so it follows changes to that resource.
            pluginMask.Mask.SetResourceReference(Border.BackgroundProperty, SolidColorBrushes.MakeOpacityBrushKey("Brush.F3", 0.3));
            // Calling the handler directly sets Tip, Mask and blur from ShowMask at once; when
            // ShowMask is false the binding below would not change the property from its false
            // default, so the handler would not otherwise run.
            PluginMask.OnIsMaskVisibleChanged(pluginMask, new DependencyPropertyChangedEventArgs(IsMaskVisibleProperty, false, PluginMask.ShowMask));
            // SetResourceReference makes MaskInfo follow the resource named by the factory's key
            // rather than copying its value once.
            pluginMask.SetResourceReference(PluginMask.MaskInfoProperty, key);
            pluginMask.SetBinding(PluginMask.IsMaskVisibleProperty,
                new Binding() { Source = typeof(PluginMask), Mode = BindingMode.OneWay, Path = new PropertyPath(nameof(ShowMask)) });
            return pluginMask;
        }



        /// <summary>
        /// Recomputed on every read from the current token's passport; true when the passport is
        /// not level 2.
        /// </summary>
        public static bool ShowMask => !Weldalio.Sdk.NewProtocol.CurrentToken.AuthPassport.IsLevel2();
    }
}
