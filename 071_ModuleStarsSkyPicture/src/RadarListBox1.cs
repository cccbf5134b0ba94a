/*
 * A Grid that reveals a star field from left to right by animating the width of its middle column
 * from zero to the control's full width. On the first Loaded, 100 star ellipses of random size go
 * into random cells of a 20×30 grid inside the label, each with its own repeating opacity
 * animation in starsstoryboard. A skewed, rotated galaxy ellipse is then placed, and
 * AddStoaryBoard builds the width animation from the current ActualWidth. IsVisibleChanged
 * restarts both storyboards when the control is visible and loaded, and stops them when it is
 * hidden. GridLengthAnimation supplies the GridLength interpolation that the column width needs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Module.StarsSkyPicture
{
    /// <summary>
    /// sector stars
    /// </summary>
    public class RadarListBox1 : Grid
    {
        /// <summary>
        /// Only a right border is drawn, and it moves with the label's column as that column
        /// widens.
        /// </summary>
        Label ContentLabel = new Label() { BorderThickness = new Thickness(0,0,1,0)};
        Ellipse SkyYun = new Ellipse() { StrokeThickness = 0 };
        /// <summary>
        /// 最外层网格
        /// </summary>
        Grid stars_grid = new Grid();
        /// <summary>
        /// 开始
        /// </summary>
        Storyboard storyboard = new Storyboard();
        /// <summary>
        /// 星星
        /// </summary>
        Storyboard starsstoryboard = new Storyboard();

        ColumnDefinition c1 = new ColumnDefinition();
        ColumnDefinition c2 = new ColumnDefinition();
        ColumnDefinition c3 = new ColumnDefinition();

        RadialGradientBrush starsbrush = (RadialGradientBrush)Theme.ResourceBrush("Brush.Stars");
        RadialGradientBrush skyyunbrush = (RadialGradientBrush)Theme.ResourceBrush("Brush.StarsYun");

        /// <summary>
        /// 定义帮助类
        /// </summary>
        Random random = new Random();
        public RadarListBox1()
        {
            try
            {
                // c1 has zero star weight and so takes no width. c2 starts at 0 pixels and c3
                // takes the rest, so as the animation grows c2's pixel width, c3 shrinks.
                c1.Width = new GridLength(0, GridUnitType.Star);
                c2.Width = new GridLength(0, GridUnitType.Pixel);
                c3.Width = new GridLength(50, GridUnitType.Star);
                ColumnDefinitions.Add(c1);
                ColumnDefinitions.Add(c2);
                ColumnDefinitions.Add(c3);
                //背景设置
                this.Children.Add(ContentLabel);
                Grid.SetColumn(ContentLabel, 1);
                ContentLabel.SetBackgroundKey("Brush.Module");
                ContentLabel.SetBorderBrushKey("Brush.Border");
                //最外层添加网格
                ContentLabel.Content = stars_grid;
                //为grid添加行
                for (int r = 0; r < 20; r++)
                {
                    // Every row and column has the same star weight, so the cells are equal: in a
                    // 600×400 control each column is 20 px wide and each row 20 px high.
                    RowDefinition rd = new RowDefinition
                    {
                        Height = new GridLength(5, GridUnitType.Star)
                    };
                    stars_grid.RowDefinitions.Add(rd);
                }
                //为grid添加列
                for (int c= 0; c < 30; c++) {
                    ColumnDefinition cd = new ColumnDefinition() { Width = new GridLength(5, GridUnitType.Star) };
                    stars_grid.ColumnDefinitions.Add(cd);
                }

                //渲染屏幕
                this.Loaded += (sender, e) =>
                {
                    try
                    {
                        //宽度高度设置成与屏幕一致
                        stars_grid.Width = this.ActualWidth;
                        // The Children.Count check just below governs only the for loop, so stars
                        // are added once, while the galaxy setup and the sweep rebuild run on
                        // every Loaded.
                        stars_grid.Height = this.ActualHeight;
                        //加载星星
                        if (starsstoryboard.Children.Count == 0)
                        for (var i = 0; i < 100; i++)
                        {
                            var r = random.Next(0, 2);
                            int stars_height = random.Next(0, 6);　　//星星的大小0-5px
                            // Next's upper bound is exclusive, so rows fall in 0–18 and columns in
                            // 0–28.
                            var r2 = random.Next(0, 19);　　　//为第几行
                            var r3 = random.Next(0, 29);   //第几列

                            Ellipse ellipse = new Ellipse() { StrokeThickness = 0, Height = stars_height, Width = stars_height };
                            // A resource reference rather than a fixed brush keeps each star's
                            // fill following the theme resource if it changes.
                            ellipse.SetResourceReference(Ellipse.FillProperty, "Brush.Stars");
                            stars_grid.Children.Add(ellipse);

                            Grid.SetColumn(ellipse, r3);
                            Grid.SetRow(ellipse, r2);
                            // Passing false selects the full 0-to-1 star fade rather than the
                            // galaxy pattern.
                            AddstarsStoaryBoard(ellipse, false);
                        }
                        //设置银河坐标
                        SkyYun.RenderTransformOrigin = new Point(0.5, 0.5);
                        RotateTransform transform1 = new RotateTransform();
                        SkewTransform transform2 = new SkewTransform() { AngleY = -55.018 };
                        RotateTransform transform3 = new RotateTransform() { Angle = 45.785 };
                        TranslateTransform transform4 = new TranslateTransform() { Y = -67.017 };
                        TransformGroup transformGroup = new TransformGroup();
                        transformGroup.Children.Add(transform1);
                        transformGroup.Children.Add(transform2);
                        transformGroup.Children.Add(transform3);
                        transformGroup.Children.Add(transform4);
                        SkyYun.RenderTransform = transformGroup;
                        SkyYun.SetResourceReference(Ellipse.FillProperty, "Brush.StarsYun");
                        // Without this check a second Loaded would add the same element again, and
                        // WPF throws when an element that already has a parent is added.
                        if (SkyYun.Parent == null)
                            stars_grid.Children.Add(SkyYun);
                        // The galaxy spans columns 11–17 and rows 10–15 of the star grid.
                        Grid.SetColumn(SkyYun, 11);
                        Grid.SetRow(SkyYun, 10);
                        Grid.SetColumnSpan(SkyYun, 7);
                        Grid.SetRowSpan(SkyYun, 6);

                        // The sweep is rebuilt here, not in the constructor, so its end width uses
                        // ActualWidth, which is known only once layout has run.
                        AddStoaryBoard();
                        starsstoryboard.Begin();

                    }
                    catch { }

                };
                //检查可见性
                this.IsVisibleChanged += (sender, e) =>
                {
                    //如果是可见的
                    if (this.IsVisible)
                    {
                        //如果界面是载入好的话
                        if (this.IsLoaded)
                        {
                            // The sweep storyboard is not set to repeat, so each time the control
                            // becomes visible the reveal plays from zero width again.
                            storyboard.Begin();
                            starsstoryboard.Begin();
                        }
                    }
                    else
                    {
                        // Stopping a storyboard removes its animated values, so the middle column
                        // drops back to 0 px and the stars return to their base opacity.
                        storyboard.Stop();
                        starsstoryboard.Stop();
                    }
                };
            }
            catch{ }
        }
        /// <summary>
        /// 星星动画
        /// </summary>
        /// <param name="OBJ"></param>
        private void AddstarsStoaryBoard(UIElement OBJ, bool is_skyyun)
        {
            //动画帧
            var r1 = random.Next(0, 2);  // 闪烁方向  1为暗变亮 0为亮变暗
            // Each star gets its own random direction and a 2-, 3- or 4-second cycle, so the stars
            // twinkle out of step with one another.
            var r2 = random.Next(2, 5);   //闪烁的时间  2 -4 s
            //动画
            DoubleAnimationUsingKeyFrames animationUsingKeyFrames = new DoubleAnimationUsingKeyFrames();
            //主对象
            Storyboard.SetTarget(animationUsingKeyFrames, OBJ);
            //目标参数
            Storyboard.SetTargetProperty(animationUsingKeyFrames, new PropertyPath(Ellipse.OpacityProperty));
            //重复
            animationUsingKeyFrames.RepeatBehavior = RepeatBehavior.Forever;
            //动画时长
            animationUsingKeyFrames.Duration = new Duration(TimeSpan.FromSeconds(r2));
            LinearDoubleKeyFrame Kf0;
            LinearDoubleKeyFrame Kf1;
            LinearDoubleKeyFrame Kf2;
            //增加银河闪烁效果
            if (is_skyyun)
            {
                // The galaxy variant dims only to 0.3 at mid-cycle and returns to full opacity.
                Kf0 = new LinearDoubleKeyFrame()
                {
                    KeyTime = KeyTime.FromPercent(0),
                    Value = 1
                };

                Kf1 = new LinearDoubleKeyFrame()
                {
                    KeyTime = KeyTime.FromPercent(0.5),
                    Value = 0.3
                };
                Kf2 = new LinearDoubleKeyFrame()
                {
                    KeyTime = KeyTime.FromPercent(1),
                    Value = 1
                };
            }
            else {
                // With r1 = 1 a star goes 0 → 1 → 0; with r1 = 0 it goes 1 → 0 → 1. With a
                // 3-second cycle, a star with r1 = 1 is fully bright at 1.5 s.
                Kf0 = new LinearDoubleKeyFrame()
                {
                    KeyTime = KeyTime.FromPercent(0),
                    Value = r1 == 1 ? 0 : 1
                };

                Kf1 = new LinearDoubleKeyFrame()
                {
                    KeyTime = KeyTime.FromPercent(0.5),
                    Value = r1 == 1 ? 1 : 0
                };
                Kf2 = new LinearDoubleKeyFrame()
                {
                    KeyTime = KeyTime.FromPercent(1),
                    Value = r1 == 1 ? 0 : 1
                };
            }
            
            animationUsingKeyFrames.KeyFrames.Add(Kf0);
            animationUsingKeyFrames.KeyFrames.Add(Kf1);
            animationUsingKeyFrames.KeyFrames.Add(Kf2);

            // All star animations share one storyboard, so a single Begin or Stop controls the
            // whole field.
            starsstoryboard.Children.Add(animationUsingKeyFrames);
        }
        /// <summary>
        /// 扫描线动画
        /// </summary>
        private void AddStoaryBoard()
        {
            // The target is the ColumnDefinition c2, whose Width is a GridLength, so this timeline
            // returns GridLength values.
            GridLengthAnimation ani = new GridLengthAnimation();
            Storyboard.SetTarget(ani, c2);
            Storyboard.SetTargetProperty(ani, new PropertyPath("Width"));

            ani.From = new GridLength(0, GridUnitType.Pixel);
            // To is taken from ActualWidth when this runs. With a 600 px control, c2 grows from 0
            // to 600 px over 3.5 s, squeezing c3 to nothing. A later resize is not reflected until
            // the next Loaded rebuilds the animation.
            ani.To = new GridLength(ActualWidth, GridUnitType.Pixel);
            ani.Duration = new Duration(TimeSpan.FromSeconds(3.5));

            // Clearing first leaves exactly one sweep animation, however many times Loaded fires.
            storyboard.Children.Clear();
            storyboard.Children.Add(ani);

            storyboard.Begin();

        }
        
    }
    /// <summary>
    /// 扫描动画
    /// </summary>
    class GridLengthAnimation : AnimationTimeline
    {

        /// <summary>
        /// From and To are dependency properties, so a Freezable clone made through
        /// CreateInstanceCore carries their values across.
        /// </summary>
        public static readonly DependencyProperty FromProperty;
        public static readonly DependencyProperty ToProperty;

        static GridLengthAnimation()
        {
            FromProperty = DependencyProperty.Register("From", typeof(GridLength), typeof(GridLengthAnimation));
            ToProperty = DependencyProperty.Register("To", typeof(GridLength), typeof(GridLengthAnimation));
        }

        /// <summary>
        /// Declaring GridLength restricts this timeline to GridLength properties such as
        /// ColumnDefinition.Width.
        /// </summary>
        public override Type TargetPropertyType
        {
            get
            {
                return typeof(GridLength);
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new GridLengthAnimation();
        }

        /// <summary>
        /// Only the numeric Value of From and To is used; their units and the default origin and
        /// destination are ignored, and every result is in pixels. Both branches are the same
        /// linear interpolation. For From 0, To 600 at progress 0.25 it returns 150. For From 600,
        /// To 0 at progress 0.25 it returns 0.75*600 + 0 = 450.
        /// </summary>
        public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
        {
            double fromVal = ((GridLength)GetValue(FromProperty)).Value;
            double toVal = ((GridLength)GetValue(ToProperty)).Value;
            if (fromVal > toVal)
                return new GridLength((1 - animationClock.CurrentProgress.Value) * (fromVal - toVal) + toVal, GridUnitType.Pixel);
            else
                return new GridLength(animationClock.CurrentProgress.Value * (toVal - fromVal) + fromVal, GridUnitType.Pixel);
        }

        public GridLength From
        {
            get { return (GridLength)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        public GridLength To
        {
            get { return (GridLength)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }
    }
}
