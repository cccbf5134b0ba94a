/*
 * A picture slideshow control with two stacked images: a base image underneath and a roll image on
 * top. A DispatcherTimer fires every RollPictureInterval seconds and advances through the list,
 * wrapping at the end. For the animated roll types, the timer is stopped during a width or height
 * animation of the roll image and restarted only when the animation completes. If rolling is
 * disabled or the list is empty, the constructor returns before the content is set, so the control
 * shows nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Product.B2B
{
    internal class RollPictureControl : UserControl
    {

        private Image RollImageBox;
        private Image BaseImageBox;
        private List<ImageSource> RollPicItems;
        private ImageSource CurrentPicItem;
        /// <summary>
        /// Returns the image after the current one, wrapping around. For example, with 3 items and
        /// the current one at index 2, (2+1)%3 gives index 0. With no current item, or one not in
        /// the list (IndexOf gives -1), it returns item 0.
        /// </summary>
        private ImageSource NextPicItem
        {
            get
            {
                int rollCount = RollPicItems.Count;
                if (rollCount == 0) return null;
                if (CurrentPicItem == null) return RollPicItems[0];
                int nextIndex = (RollPicItems.IndexOf(CurrentPicItem) + 1) % rollCount;
                return RollPicItems[nextIndex];
            }
        }

        private RollPictureSetting RollSetting;
        private DispatcherTimer SwitchPicTimer;

        public RollPictureControl(List<ImageSource> rollPicItems, RollPictureSetting setting)
        {
            RollImageBox = new Image() { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, Stretch = Stretch.Uniform, Visibility = Visibility.Hidden };
            BaseImageBox = new Image() { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, Stretch = Stretch.Uniform, Visibility = Visibility.Visible };
            RollPicItems = new List<ImageSource>();
            SwitchPicTimer = new DispatcherTimer();
            // An early return here leaves RollSetting null, the timer unstarted and Content unset.
            if (!setting.EnableRollPicture) return;
            if (rollPicItems == null || rollPicItems.Count == 0)
                return;
            RollPicItems.AddRange(rollPicItems);
            RollSetting = setting;
            // The first call runs while CurrentPicItem is null, so it makes item 0 current on the
            // hidden roll image.
            SetNextImage();
            InitRolltimer();
            ImageBoxSetting();
            var content = new Grid();
            content.Children.Add(BaseImageBox);
            content.Children.Add(RollImageBox);
            Content = content;
        }
        private void ImageBoxSetting()
        {
            RollImageBox.Height = RollSetting.ImageHeight;
            RollImageBox.Width = RollSetting.ImageWidth;
            BaseImageBox.Height = RollSetting.ImageHeight;
            BaseImageBox.Width = RollSetting.ImageWidth;
        }

        private void InitRolltimer()
        {
            SwitchPicTimer.Tick += new EventHandler(SwitchPicEvent);
            // Timer ticks follow the visual tree: they stop on Unloaded and resume on Loaded.
            Unloaded += (s, e) => SwitchPicTimer.Stop();
            Loaded += (s, e) => SwitchPicTimer.Start();
            // The interval is built from whole seconds only.
            SwitchPicTimer.Interval = new TimeSpan(0, 0, RollSetting.RollPictureInterval);
            SwitchPicTimer.Start();
        }

        private void SetNextImage()
        {
            // For the None and Show types, the base image takes the outgoing picture before
            // advancing. A Show animation then grows the new picture over the old one. With None,
            // the base image lags one step behind, so after the first tick it shows item 0.
            if (RollSetting.RollType == ImgRollType.None || RollSetting.RollType == ImgRollType.HorizontalShow ||
                RollSetting.RollType == ImgRollType.VerticalShow)
                BaseImageBox.Source = CurrentPicItem;
            CurrentPicItem = NextPicItem;
            RollImageBox.Source = CurrentPicItem;
        }

        private void SwitchPicEvent(object sender, EventArgs e)
        {
            if (RollPicItems.Count <= 0)
            {
                SwitchPicTimer.Stop();
                return;
            }
            RollImageHandler();
        }

        private void RollImageHandler()
        {
            if (RollSetting.RollType == ImgRollType.None)
            {
                SetNextImage();
                return;
            }
            // For the Hide types, the base image already holds the next picture, so shrinking the
            // roll image reveals it.
            if (RollSetting.RollType == ImgRollType.HorizontalHide || RollSetting.RollType == ImgRollType.VerticalHide)
                BaseImageBox.Source = NextPicItem;
            switch (RollSetting.RollType)
            {
                case ImgRollType.HorizontalHide:
                    DoHandlerStop(WidthProperty, RollSetting.ImageWidth, 0, RollSetting.RollPictureContinue, RollImageBox,
                        SwitchPic);
                    break;
                case ImgRollType.HorizontalShow:
                    DoHandlerStop(WidthProperty, 0, RollSetting.ImageWidth, RollSetting.RollPictureContinue, RollImageBox, SwitchPic);
                    break;
                case ImgRollType.VerticalHide:
                    DoHandlerStop(HeightProperty, RollSetting.ImageHeight, 0, RollSetting.RollPictureContinue, RollImageBox, SwitchPic);
                    break;
                case ImgRollType.VerticalShow:
                    DoHandlerStop(HeightProperty, 0, RollSetting.ImageHeight, RollSetting.RollPictureContinue, RollImageBox, SwitchPic);
                    break;
            }
            RollImageBox.Visibility = Visibility.Visible;
            // The timer pauses while the animation runs; SwitchPic restarts it when the animation
            // completes.
            SwitchPicTimer.Stop();
        }

        private void SwitchPic(object sender, EventArgs e)
        {
            RollImageBox.Visibility = Visibility.Collapsed;
            SetNextImage();
            // The timer is not restarted if the control was unloaded while the animation ran.
            if (IsLoaded)
                SwitchPicTimer.Start();
        }

        public void DoHandlerStop(DependencyProperty dp, double from, double to, double duration, UIElement element, EventHandler complateHander)
        {
            DoubleAnimation animation = new DoubleAnimation();
            animation.From = from;
            animation.To = to;
            animation.Duration = TimeSpan.FromSeconds(duration);
            // FillBehavior.Stop returns the property to its set value (ImageWidth or ImageHeight)
            // once the animation ends, so the box is full size again for the next roll.
            animation.FillBehavior = FillBehavior.Stop;
            animation.Completed += complateHander;
            element.BeginAnimation(dp, animation, HandoffBehavior.Compose);
        }
    }
}
