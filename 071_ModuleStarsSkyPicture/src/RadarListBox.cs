/*
 * A 500×500 control that lays a RadarElement grid over the whole of a 2×2 grid and a filled
 * wedge-shaped sweep path in the top-right cell. A storyboard turns the wedge about its
 * bottom-left corner, which is the grid's centre, and pulses its opacity. The constructor builds
 * the visuals and the Loaded handler builds or restarts the storyboard. IsVisibleChanged begins
 * the storyboard only when the control is visible and loaded, and stops it when hidden.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Module.StarsSkyPicture
{
    public class RadarListBox : UserControl
    {
        //最外层网格
        Grid grid  = new Grid();
        /// <summary>
        /// 定义雷达各个角度显示内容
        /// </summary>
        RadarElement radar = new RadarElement();
        /// <summary>
        /// //定义扫描线
        /// </summary>
        Path path = new Path();

        /// <summary>
        /// Shared by the Loaded and IsVisibleChanged handlers; it holds no animations until
        /// AddStoaryBoard runs.
        /// </summary>
        Storyboard storyboard = new Storyboard();
        public RadarListBox()
        {
            //屏幕默认大小
            this.Height = 500;
            this.Width = 500;

            //集成组件
            //定义行列
            RowDefinition r1 = new RowDefinition();
            // Two equal star rows and two equal star columns cut the control into quadrants, so
            // the corner the four cells share is the radar's centre.
            RowDefinition r2 = new RowDefinition();
            grid.RowDefinitions.Add(r1);
            grid.RowDefinitions.Add(r2);
            ColumnDefinition c1 = new ColumnDefinition();
            ColumnDefinition c2 = new ColumnDefinition();
            grid.ColumnDefinitions.Add(c1);
            grid.ColumnDefinitions.Add(c2);
            //雷达位置
            AddRadarElement();
            //扫描线
            AddRadarPath();
            this.Content = grid;
            //加载完成
            this.Loaded += (sender, e) =>
            {
                // The animations are built on the first Loaded, not in the constructor; a later
                // Loaded starts the same storyboard again.
                if (storyboard.Children.Count == 0)
                    AddStoaryBoard();
                else
                    storyboard.Begin();
            };
            //检查可见性
            this.IsVisibleChanged += (sender, e) =>
            {
                //如果是可见的
                if (this.IsVisible == true)
                {
                    //如果界面是载入好的话
                    if (this.IsLoaded)
                        storyboard.Begin();
                }
                else
                    storyboard.Stop();
            };
        }
        /// <summary>
        /// 开启动画
        /// </summary>
        private void AddStoaryBoard()
        {
            // The path "RenderTransform.Angle" resolves to the RotateTransform set in
            // AddRadarPath, so that transform has to exist before this storyboard begins; the
            // constructor creates it ahead of any Loaded.
            DoubleAnimation da = new DoubleAnimation();
            //主对象
            Storyboard.SetTarget(da, path);
            //目标参数
            Storyboard.SetTargetProperty(da, new PropertyPath("RenderTransform.Angle"));

            da.From = 0.0;
            // Positive RotateTransform angles turn clockwise on screen, so the wedge sweeps
            // clockwise through one turn every 5 seconds, repeating from 0.
            da.To = 359.99;
            da.Duration = new Duration(TimeSpan.FromSeconds(5));
            da.RepeatBehavior = RepeatBehavior.Forever;
            storyboard.Children.Add(da);

            // Opacity runs 0.1 → 0.5 → 0.1 over 2.5 seconds, which gives two pulses for each
            // 5-second turn.
            DoubleAnimationUsingKeyFrames animationUsingKeyFrames = new DoubleAnimationUsingKeyFrames();
            Storyboard.SetTarget(animationUsingKeyFrames, path);
            Storyboard.SetTargetProperty(animationUsingKeyFrames, new PropertyPath(Path.OpacityProperty));

            animationUsingKeyFrames.RepeatBehavior = RepeatBehavior.Forever;
            animationUsingKeyFrames.Duration = new Duration(TimeSpan.FromSeconds(2.5));

            LinearDoubleKeyFrame Kf0 = new LinearDoubleKeyFrame()
            {
                KeyTime = KeyTime.FromPercent(0),
                Value = 0.1
            };

            LinearDoubleKeyFrame Kf1 = new LinearDoubleKeyFrame()
            {
                KeyTime = KeyTime.FromPercent(0.5),
                Value = 0.5
            };
            LinearDoubleKeyFrame Kf2 = new LinearDoubleKeyFrame()
            {
                KeyTime = KeyTime.FromPercent(1),
                Value = 0.1
            };

            animationUsingKeyFrames.KeyFrames.Add(Kf0);
            animationUsingKeyFrames.KeyFrames.Add(Kf1);
            animationUsingKeyFrames.KeyFrames.Add(Kf2);

            storyboard.Children.Add(animationUsingKeyFrames);

            storyboard.Begin();
        }
        /// <summary>
        /// 增加雷达
        /// </summary>
        private void AddRadarElement()
        {
            //把元素加到网格中
            grid.Children.Add(radar);
            //加对应元素
            Grid.SetColumn(radar, 0);
            // Spanning both rows and both columns gives the radar the full 500×500 area, so its
            // centre is the quadrant corner. With DeltaAngle 45 it draws 8 spokes labelled 0 to
            // 315.
            Grid.SetRow(radar, 0);
            Grid.SetRowSpan(radar, 2);
            Grid.SetColumnSpan(radar, 2);
            //设置间隔
            radar.DeltaAngle = 45;
            radar.Opacity = 0.75;
            // Setting Foreground also builds the radar's pen; without it the radar draws no lines.
            radar.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#42ff00"));
        }
        /// <summary>
        /// 添加扫描线
        /// </summary>
        private void AddRadarPath()
        {
            //添加元素
            grid.Children.Add(path);
            //设置位置
            Grid.SetColumn(path, 1);
            // With the path left-aligned in the top-right cell and Uniform stretch, the geometry's
            // vertical edge from (0,0) to (0,1) fills the cell's height. Its bottom end therefore
            // sits on the grid's centre.
            Grid.SetRow(path, 0);
            // 形状
            path.Name = "SweepLine";
            path.StrokeThickness = 0;
            path.Stretch = Stretch.Uniform;
            path.HorizontalAlignment = HorizontalAlignment.Left;
            // The origin (0,1) is the bottom-left of the path's box, so the rotation pivots on the
            // radar's centre rather than on the wedge's own centre.
            path.RenderTransformOrigin = new Point(0, 1);
            //角度与大小问题
            path.Data = Geometry.Parse("M 0,0 L 0,1 L 0.382683432,0.0761204675 S 0.100,0 0,0 Z");
            //颜色
            path.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#42ff00"));
            // An unrotated RotateTransform gives the storyboard's "RenderTransform.Angle" path a
            // target; the animation drives its Angle from there.
            path.RenderTransform = new RotateTransform();
        }
    }
}
