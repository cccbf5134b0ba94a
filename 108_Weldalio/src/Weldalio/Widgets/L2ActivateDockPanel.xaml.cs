/*
 * Shows a panel whose background follows a theme brush resource and whose image is loaded from the
 * application's res folder on first display. A mouse-up in the border raises
 * L2ActivateEventHandler, and hovering switches the cursor to a hand.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public partial class L2ActivateDockPanel : DockPanel
    {
        /// <summary>
        /// The metadata default is the plain Yellow6 brush, but the constructor replaces it with a
        /// resource reference.
        /// </summary>
        public static readonly DependencyProperty MainDPBackgroundProperty =
            DependencyProperty.Register("MainDPBackground", typeof(Brush), typeof(L2ActivateDockPanel),
                new PropertyMetadata(Theme.Brushes[BrushKeys.Yellow6]));

        public event Action L2ActivateEventHandler;

        public Brush MainDPBackground
        {
            get { return (Brush)GetValue(MainDPBackgroundProperty); }
            set { SetValue(MainDPBackgroundProperty, value); }
        }

        /// <summary>
        /// The path is absolute, built from the application base directory, so the file URI does
        /// not depend on the working directory.
        /// </summary>
        private string _l2ActivationImgPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res\\L2Activation.png");

        public L2ActivateDockPanel()
        {
            InitializeComponent();
            // Setting DataContext to itself lets bindings in the panel's XAML reach its own
            // properties such as MainDPBackground.
            DataContext = this;
            string brushKey = Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Yellow6, 0.12);
            // A resource reference, unlike a fixed value, updates the background whenever the
            // brush under that key changes.
            SetResourceReference(MainDPBackgroundProperty, brushKey);
            IsVisibleChanged += L2ActivateDockPanel_IsVisibleChanged;
        }

        private void L2ActivateDockPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Unsubscribing first means the bitmap is created only once, the first time the
                // panel is shown.
                IsVisibleChanged -= L2ActivateDockPanel_IsVisibleChanged;
                ActivationImg.Source = new BitmapImage(new Uri(_l2ActivationImgPath));
            }
        }

        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // With no subscribers the click does nothing.
            L2ActivateEventHandler?.Invoke();
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Hand;
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }
    }
}
