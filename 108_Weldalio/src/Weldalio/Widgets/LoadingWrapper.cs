/*
 * Wraps a content element in a single-cell grid together with an optional loading indicator and a
 * "no result" panel (an image above a text), and switches between three display states only by
 * changing Visibility. Because all children share one cell, whichever element is visible is what
 * the user sees. Loading, NoResult and Show each make one of the three elements visible and
 * collapse the other two. At construction the indicator and panel start collapsed, so the wrapped
 * element shows first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows.Media.Imaging;

namespace Weldalio.Widgets
{
    public class LoadingWrapper : UserControl
    {
        private DockPanel dp;

        PlungerLoading loading;

        FrameworkElement Fe;

        TextBlock noResult;

        public LoadingWrapper(FrameworkElement fe , string noResultContent , bool isLoading = true)
        {
            dp = new DockPanel() { LastChildFill = false ,VerticalAlignment = VerticalAlignment.Center};
            dp.Visibility = Visibility.Collapsed;

            loading = new PlungerLoading(width: 6, longLength: 40, corewidth: 2, interval: 5) {Visibility = Visibility.Collapsed};
            

            noResult = new TextBlock() { Text= noResultContent};

            noResult.HorizontalAlignment = HorizontalAlignment.Center;

            // The image file is resolved against the application's base directory and loaded once
            // here, when the wrapper is built.
            BitmapImage bitmapImage = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + $"res/no_result.png"));

            var img = new Image() { Stretch = Stretch.None};

            img.Source = bitmapImage;

            dp.AddChild(img, Dock.Top);
            dp.AddChild(noResult, Dock.Top);
            // Kept so the state methods can collapse or show the wrapped element; it is the same
            // instance that is placed in the grid.
            Fe = fe;
           
            Grid grid = new System.Windows.Controls.Grid();

            grid.Children.Add(fe);

            // When isLoading is false the indicator is still created, and Loading still sets its
            // Visibility, but it is never in the visual tree, so it cannot appear.
            if (isLoading)
            {
                grid.Children.Add(loading);
            }

            // Added last so the "no result" panel sits above the other children in z-order.
            grid.Children.Add(dp);

            base.Content = grid;
        }

        public void SetNoResultContent(string noResultContent)
        {
            noResult.Text = noResultContent;
        }
        public void Loading()
        {
            loading.Visibility = Visibility.Visible;
            Fe.Visibility = Visibility.Collapsed;
            dp.Visibility = Visibility.Collapsed;
        }

        public void NoResult()
        {
            Fe.Visibility = Visibility.Collapsed;
            loading.Visibility = Visibility.Collapsed;
            dp.Visibility = Visibility.Visible;
        }

        public void Show()
        {
            loading.Visibility = Visibility.Collapsed;
            Fe.Visibility = Visibility.Visible;
            dp.Visibility = Visibility.Collapsed;
        }
    }
}
