/*
 * Makes the page focusable and gives it focus each time the visibility-changed handler ug reports
 * that it became visible.
 */
namespace Product.Voyager
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Effects;
    using Weldalio.Sdk;
    using Weldalio.Sdk.Controls;
    using Product.Voyager;
    using Weldalio.Sdk.ModuleModel;

    class InformationPage : WidgetLayout
    {
        void ug(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                Focusable = true;
                Focus();
            }
        }
    }
}
