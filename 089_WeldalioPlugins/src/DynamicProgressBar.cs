/*
 * Builds a fixed-size rounded bar in code: a gray root Border clips an inner Grid that holds a
 * blue Border anchored to the right edge. The constructor creates these elements first and then
 * assigns the starting percentage. The setter clamps that value and triggers a visual refresh only
 * when the value actually changes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Size = System.Drawing.Size;
using Weldalio.UI;
using Weldalio.UI.Controls;



namespace Weldalio.Plugins
{
    /// <summary>
    /// 动态进度条控件
    /// </summary>
    public partial class DynamicProgressBar
    {
        #region 常量定义

        /// <summary>
        /// 蓝色进度条的最大填充宽度
        /// </summary>
        private const double MaxBlueFillWidth = 60;

        /// <summary>
        /// 进度条高度
        /// </summary>
        private const double BarHeight = 6;

        /// <summary>
        /// 圆角半径
        /// </summary>
        private const double CornerRadiusValue = 2;

        /// <summary>
        /// 最小蓝色段宽度
        /// </summary>
        private const double MinBlueSegmentWidth = 2;

        #endregion

        #region 字段区域

        /// <summary>
        /// UI根容器 - Border类型实现圆角
        /// </summary>
        private Border _rootBorder;

        /// <summary>
        /// 蓝色进度条
        /// </summary>
        private Border _blueBorder;

        /// <summary>
        /// 当前进度百分比
        /// </summary>
        private double _currentPercentage;

        #endregion

        #region 公共属性

        /// <summary>
        /// 获取进度条控件
        /// </summary>
        public Border ProgressBarControl => _rootBorder;

        /// <summary>
        /// 当前进度百分比
        /// </summary>
        public double Percentage
        {
            get => _currentPercentage;
            set
            {
                // Clamps into 0–100, so 150 becomes 100 and -5 becomes 0, and callers may pass
                // out-of-range values.
                var clampedValue = Math.Max(0, Math.Min(100, value));
                // Equal values are skipped to avoid redundant redraws; because the field starts at
                // 0, assigning 0 (including the constructor default) never reaches the update
                // call.
                if (_currentPercentage != clampedValue)
                {
                    _currentPercentage = clampedValue;
                    UpdateProgressBarVisual();
                }
            }
        }

        #endregion

        #region 构造函数

        /// <summary>
        /// 初始化动态进度条控件
        /// </summary>
        public DynamicProgressBar(double initialPercentage = 0)
        {
            // The controls must exist before Percentage is assigned, because a nonzero start value
            // runs the visual update through the setter.
            InitializeControls();
            Percentage = initialPercentage;
        }

        #endregion

        #region 初始化方法

        /// <summary>
        /// 初始化所有控件
        /// </summary>
        private void InitializeControls()
        {

            // 根容器 - 使用Border实现更好的圆角效果
            _rootBorder = new Border
            {
                Width = MaxBlueFillWidth,
                Height = BarHeight,
                CornerRadius = new CornerRadius(CornerRadiusValue),
                ClipToBounds = true,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left
            };
            // The background comes from a theme brush key, not a fixed color; the root's fixed
            // 60-by-6 box with ClipToBounds keeps the inner segment inside the rounded outline.
            BorderExtension.SetBackgroundKey(_rootBorder, BrushKeys.Gray5);

            // 内层Grid
            var grid = new Grid();
            _rootBorder.Child = grid;


            // 蓝色进度条（动态蓝色段）
            _blueBorder = new Border
            {
                Width = 0,
                Height = BarHeight,
                CornerRadius = new CornerRadius(CornerRadiusValue),
                ClipToBounds = true,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right
            };
            BorderExtension.SetBackgroundKey(_blueBorder, BrushKeys.Blue6);

            // The blue segment starts at zero width and is right-aligned in the Grid, so any width
            // it is later given grows leftward from the track's right edge.
            grid.Children.Add(_blueBorder);
        }

        #endregion
    }
}
