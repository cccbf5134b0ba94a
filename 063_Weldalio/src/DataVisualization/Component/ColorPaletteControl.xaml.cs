/*
 * Handles a color palette that keeps one brush key, chosen by clicking a color cell. The
 * constructor collects the Border children of plColor and wires their clicks to the BrushKey
 * setter. The setter raises BrushKeyChangedEvent, stores the key, outlines the matching cell and
 * fills two preview elements with the theme brush. Rectangles change fill on hover between two
 * theme brushes.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// ColorPaletteControl.xaml 的交互逻辑
    /// </summary>
    public partial class ColorPaletteControl
    {
        #region delegate
        /// <summary>
        /// 当颜色号发生改变时触发
        /// </summary>
        public Action<string> BrushKeyChangedEvent;
        #endregion


        #region variable
        /// <summary>
        /// 当前颜色号
        /// </summary>
        string brushKey = null;

        /// <summary>
        /// 获取can组件里的Border对象集合
        /// </summary>
        List<Border> colorBorders = new List<Border>();
        #endregion

        #region constructor method
        /// <summary>
        /// 颜色选择器组件构造函数
        /// </summary>
        public ColorPaletteControl()
        {
            InitializeComponent();
            // The cells are found after InitializeComponent, which is when plColor exists, and
            // their Tags are later read as brush keys.
            Helpers.FindChildControl<Border>(plColor, ref colorBorders);

            colorBorders?.ForEach(border =>
            {
                border.MouseDown += ColorBorder_MouseDown;
            });
        }
        #endregion

        #region Property
        /// <summary>
        /// 颜色号
        /// </summary>
        public string BrushKey
        {
            get
            {
                return brushKey;
            }
            set
            {
                // There is no equality check, so every assignment runs the callback and redraws,
                // even for the current key. The callback runs before the field is updated, so
                // reading BrushKey inside it returns the old key.
                BrushKeyChangedEvent?.Invoke(value);
                brushKey = value;
                this.SelectColorBorder(value);
                // Only two preview elements are colored here.
                boderIn.Background = Theme.Brushes[brushKey];
                lineIn.Background = Theme.Brushes[brushKey];
            }
        }
        #endregion

        #region Private method

        /// <summary>
        /// 鼠标单击颜色按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ColorBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The Tag's text becomes the key, so clicking the selected cell again still runs the
            // callback.
            this.BrushKey = (sender as Border).Tag.ToString();
        }

        #region Event

        /// <summary>
        /// 获取焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Rectangle_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Rectangle).Fill = Theme.Brushes[BrushKeys.Gray10];
        }

        /// <summary>
        /// 丢失焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Rectangle_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Rectangle).Fill = Theme.Brushes[BrushKeys.C2];
        }

        #endregion

        /// <summary>
        /// 选择当前颜色
        /// </summary>
        /// <param name="borderKey"></param>
        private void SelectColorBorder(string borderKey)
        {
            colorBorders.ForEach(o =>
            {
                // Exactly the cells whose Tag text equals the key get the Gray10 outline with
                // rounded corners, and all others lose their border. A null key leaves no cell
                // outlined.
                if (o.Tag.ToString().Equals(borderKey))
                {
                    o.BorderBrush = Theme.Brushes[BrushKeys.Gray10];
                    o.CornerRadius = new CornerRadius(3, 3, 3, 3);
                    o.BorderThickness = new System.Windows.Thickness(2, 2, 2, 2);
                }
                else
                {
                    o.BorderBrush = null;
                    o.CornerRadius = new CornerRadius(0, 0, 0, 0);
                    o.BorderThickness = new System.Windows.Thickness(0, 0, 0, 0);
                }
            });
        }
        #endregion
    }
}
