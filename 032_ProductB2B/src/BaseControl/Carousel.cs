using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Product.B2B.BaseControl
{
    /// <summary>
    /// The login box's picture strip: shows the operation pictures one after another, each for
    /// Interval; a click on a picture that has a jump address opens it in the browser.
    /// </summary>
    public class Carousel : ContentControl
    {
        private readonly Image imageBox = new Image { Stretch = Stretch.Uniform };
        private readonly DispatcherTimer timer = new DispatcherTimer();
        private readonly List<(ImageSource Image, string JumpUrl)> items = new List<(ImageSource, string)>();
        private int current = -1;

        public Carousel()
        {
            Content = imageBox;
            timer.Tick += (sender, e) => ShowNext();
            imageBox.MouseLeftButtonDown += ImageClicked;
            Unloaded += (sender, e) => timer.Stop();
        }

        public TimeSpan Interval
        {
            get => timer.Interval;
            set => timer.Interval = value;
        }

        /// <summary>
        /// Replaces the pictures by those of the given files that exist; with more than one, they
        /// take turns.
        /// </summary>
        public void SetItems(IEnumerable<(string LocalPath, string JumpUrl)> pictures)
        {
            timer.Stop();
            items.Clear();
            foreach (var (path, url) in pictures)
            {
                if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
                {
                    continue;
                }
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(Path.GetFullPath(path));
                image.EndInit();
                items.Add((image, url));
            }
            current = -1;
            ShowNext();
            if (items.Count > 1)
            {
                if (Interval <= TimeSpan.Zero)
                {
                    Interval = TimeSpan.FromSeconds(new RollPictureSetting().RollPictureInterval);
                }
                timer.Start();
            }
        }

        private void ShowNext()
        {
            if (items.Count == 0)
            {
                imageBox.Source = null;
                imageBox.Cursor = null;
                return;
            }
            current = (current + 1) % items.Count;
            imageBox.Source = items[current].Image;
            imageBox.Cursor = string.IsNullOrEmpty(items[current].JumpUrl) ? null : Cursors.Hand;
        }

        private void ImageClicked(object sender, MouseButtonEventArgs e)
        {
            if (current >= 0 && current < items.Count && !string.IsNullOrEmpty(items[current].JumpUrl))
            {
                Utility.Instance.StartWebProcess(items[current].JumpUrl);
                e.Handled = true;
            }
        }
    }
}
