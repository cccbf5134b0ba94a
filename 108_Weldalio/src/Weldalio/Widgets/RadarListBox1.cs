/*
 * Builds a three-column grid whose middle column holds a label filled with a 20x30 star grid. On
 * load, it scatters 100 twinkling stars and a skewed cloud ellipse into that grid. It then
 * animates the middle column from 0 pixels to the control's width over 3.5 seconds. Two
 * storyboards are shared by all members: one holds the column-width animation, the other one
 * opacity animation per star. Visibility changes restart or stop both. One Random instance
 * supplies star size, cell, phase and period.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Weldalio.UI.Controls;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class RadarListBox1: Grid
    {
        /// <summary>
        /// 装载所有东西的Label
        /// </summary>
        private Label ContentLabel;

        /// <summary>
        /// 背景的云
        /// </summary>
        private Ellipse SkyYun;

        /// <summary>
        /// 20行30列的背景星星Grid
        /// </summary>
        private Grid stars_grid;

        /// <summary>
        /// 动画，用于动画分栏宽度
        /// </summary>
        private Storyboard storyboard;

        /// <summary>
        /// 动画，用于动画背景的星星
        /// </summary>
        private Storyboard starsstoryboard;

        /// <summary>
        /// 分栏1
        /// </summary>
        private ColumnDefinition c1;

        /// <summary>
        /// 分栏2
        /// </summary>
        private ColumnDefinition c2;

        /// <summary>
        /// 分栏3
        /// </summary>
        private ColumnDefinition c3;

        private Random random;

        public RadarListBox1()
        {
            ContentLabel = new Label
            {
                BorderThickness = new Thickness(0, 0, 1, 0)
            };
            SkyYun = new Ellipse
            {
                StrokeThickness = 0,
            };
            stars_grid = new Grid();
            storyboard = new Storyboard();
            starsstoryboard = new Storyboard();
            c1 = new ColumnDefinition();
            c2 = new ColumnDefinition();
            c3 = new ColumnDefinition();
            random = new Random();
            try
            {
                // c1 has zero star weight and gets no space; c3 takes whatever c2's pixel width
                // leaves, so as c2 grows the third column shrinks.
                c1.Width = new GridLength(0, GridUnitType.Star);
                c2.Width = new GridLength(0, GridUnitType.Pixel);
                c3.Width = new GridLength(50, GridUnitType.Star);

                ColumnDefinitions.Add(c1);
                ColumnDefinitions.Add(c2);
                ColumnDefinitions.Add(c3);
                BrushConverter ColorConverter = new BrushConverter();


                Children.Add(ContentLabel);
                // Column 1 is c2, which starts at zero pixels, so the label and its stars stay
                // hidden until the width animation widens it.
                SetColumn(ContentLabel, 1);
                ContentLabel.SetBackgroundKey(BrushKeys.F1);
                ContentLabel.SetBorderBrushKey(BrushKeys.L2);
                ContentLabel.Content = stars_grid;
                // Equal star weights split the star grid into even cells; stars and the cloud are
                // placed by cell index.
                for (int i = 0; i < 20; i++)
                {
                    stars_grid.RowDefinitions.Add(new RowDefinition
                    {
                        Height = new GridLength(5, GridUnitType.Star),
                    });
                }
                for (int i = 0; i < 30; i++)
                {
                    stars_grid.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(5, GridUnitType.Star),
                    });
                }
                Loaded += async (sender, e) =>
                {
                    try
                    {
                        // The star grid is fixed to the control's size at load, so its layout
                        // stays full-sized while the column revealing it is still narrow.
                        stars_grid.Width = ActualWidth;
                        stars_grid.Height = ActualHeight;
                        // The condition governs the whole for loop; each star adds one animation,
                        // so a non-empty storyboard means the stars already exist and a second
                        // load adds none.
                        if (starsstoryboard.Children.Count == 0)
                        for (int i = 0; i < 100; i++)
                        {
                            int rs = random.Next(0, 2);
                            // Next excludes its upper bound: rt is 0 to 5 pixels, row 0 to 18 and
                            // col 0 to 28.
                            int rt = random.Next(0, 6);
                            int row = random.Next(0, 19);
                            int col = random.Next(0, 29);
                            Ellipse ss = new Ellipse
                            {
                                StrokeThickness = 0,
                                Height = rt,
                                Width = rt
                            };
                            // A resource reference rather than a fixed brush lets the fill follow
                            // whatever "Brush.Stars" resolves to.
                            ss.SetResourceReference(Shape.FillProperty, "Brush.Stars");
                            stars_grid.Children.Add(ss);
                            SetColumn(ss, col);
                            SetRow(ss, row);
                            // false selects the twinkle keyframes with a random phase and period
                            // for this star.
                            AddstarsStoaryBoard(ss, false);
                        }
                        // Transforms in a group apply in insertion order about the ellipse centre:
                        // a zero rotation, a vertical skew, a rotation, then an upward shift.
                        SkyYun.RenderTransformOrigin = new Point(.5, .5);
                        RotateTransform rst = new RotateTransform();
                        SkewTransform stf = new SkewTransform
                        {
                            AngleY = -55.018,
                        };
                        RotateTransform rft = new RotateTransform
                        {
                            Angle = 45.785
                        };
                        TranslateTransform ttf = new TranslateTransform
                        {
                            Y = -67.017,
                        };
                        TransformGroup tgf = new TransformGroup();
                        tgf.Children.Add(rst);
                        tgf.Children.Add(stf);
                        tgf.Children.Add(rft);
                        tgf.Children.Add(ttf);
                        SkyYun.RenderTransform = tgf;

                        SkyYun.SetResourceReference(Shape.FillProperty, "Brush.StarsYun");
                        // The cloud is created once in the constructor, so the parent check keeps
                        // a later load from adding the same element a second time, which WPF
                        // rejects.
                        if (SkyYun.Parent == null)
                            stars_grid.Children.Add(SkyYun);
                        // The cloud covers columns 11 to 17 and rows 10 to 15 of the star grid.
                        SetColumn(SkyYun, 11);
                        SetRow(SkyYun, 10);
                        SetColumnSpan(SkyYun, 7);
                        SetRowSpan(SkyYun, 6);

                        AddStoaryBoard();
                    }
                    catch
                    {

                    }
                };

                IsVisibleChanged += async (sender, e) =>
                {
                    // Storyboards start only once the control is loaded; before that, the Loaded
                    // handler starts the width animation itself.
                    if (IsVisible)
                    {
                        if (IsLoaded)
                        {
                            storyboard.Begin();
                            starsstoryboard.Begin();
                        }
                    }
                    else
                    {
                        storyboard.Stop();
                        starsstoryboard.Stop();
                    }
                };
            }
            catch
            {

            }
        }

        /// <summary>
        /// 动画 p背景的星星
        /// </summary>
        private void AddstarsStoaryBoard(UIElement OBJ, bool is_skyyun)
        {
            // send is 0 or 1 and picks the phase: 1 goes dark, bright, dark; 0 goes bright, dark,
            // bright. Each cycle lasts 2 to 4 whole seconds and repeats forever.
            double send = (random.Next(0, 2));
            int time_allotment = random.Next(2, 5);

            DoubleAnimationUsingKeyFrames dd = new DoubleAnimationUsingKeyFrames();

            Storyboard.SetTarget(dd, OBJ);
            Storyboard.SetTargetProperty(dd, new PropertyPath(UIElement.OpacityProperty));
            dd.RepeatBehavior = RepeatBehavior.Forever;
            dd.Duration = new Duration(TimeSpan.FromSeconds(time_allotment));
            // This branch pulses opacity 1, 0.3, 1 instead of fully blinking.
            if (is_skyyun)
            {
                LinearDoubleKeyFrame df = new LinearDoubleKeyFrame()
                {
                    KeyTime = KeyTime.FromPercent(0),
                    Value = 1
                };
                LinearDoubleKeyFrame df1 = new LinearDoubleKeyFrame()
                {
                    KeyTime = KeyTime.FromPercent(0.5),
                    Value = .3
                };
                LinearDoubleKeyFrame df2 = new LinearDoubleKeyFrame()
                {
                    KeyTime = KeyTime.FromPercent(1),
                    Value = 1
                };
                dd.KeyFrames.Add(df);
                dd.KeyFrames.Add(df1);
                dd.KeyFrames.Add(df2);
            }
            else
            {
                LinearDoubleKeyFrame df = new LinearDoubleKeyFrame()
                {
                    KeyTime = KeyTime.FromPercent(0),
                    Value = (send == 1) ? 0 : 1
                };
                LinearDoubleKeyFrame df1 = new LinearDoubleKeyFrame()
                {
                    KeyTime = KeyTime.FromPercent(0.5),
                    Value = (send == 1) ? 1 : 0
                };
                LinearDoubleKeyFrame df2 = new LinearDoubleKeyFrame()
                {
                    KeyTime = KeyTime.FromPercent(1),
                    Value = (send == 1) ? 0 : 1
                };
                dd.KeyFrames.Add(df);
                dd.KeyFrames.Add(df1);
                dd.KeyFrames.Add(df2);
            }
            // The growing child count also serves as the created-stars flag checked in the Loaded
            // handler.
            starsstoryboard.Children.Add(dd);
        }

        /// <summary>
        /// 动画 分栏宽度
        /// </summary>
        private void AddStoaryBoard()
        {
            GridLengthAnimation gld1 = new GridLengthAnimation();
            Storyboard.SetTarget(gld1, c2);
            // The target is c2, the column holding the content label.
            Storyboard.SetTargetProperty(gld1, new PropertyPath("Width"));
            gld1.From = new GridLength(0, GridUnitType.Pixel);
            // The target width is captured at each load. Later resizes do not change it.
            gld1.To = new GridLength(ActualWidth, GridUnitType.Pixel);
            gld1.Duration = new Duration(TimeSpan.FromSeconds(3.5));


            // Clearing first keeps repeated loads from stacking several width animations on the
            // same column.
            storyboard.Children.Clear();
            storyboard.Children.Add(gld1);
            storyboard.Begin();
        }
    }
}
