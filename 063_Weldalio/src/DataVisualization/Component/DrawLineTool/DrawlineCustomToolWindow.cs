/*
 * Runs a modal dialog in which the user chooses which drawing tools appear on the chart toolbars.
 * The constructor builds a borderless, fixed-size, content-sized window centred on screen, hosts
 * the chooser control and wires up OK and Cancel. ShowDialogWindow blocks until a button sets
 * DialogResult. OK replaces the saved tool-key list with the current selection, turns off bubbles
 * for some tools, reloads every toolbar, saves, and refreshes the all-tools popup.
 */
using Weldalio.Bratenor;
using Weldalio.UI.Controls;
using System.Windows;
using BrushKeys = Weldalio.UI.BrushKeys;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    /// <summary>
    /// 自定义画线工具窗口类
    /// </summary>
    public class DrawlineCustomToolWindow
    {
        //hevo窗口声明
        private WeldalioWindow _weldalioWindow;
        //托管控件声明
        private DrawlineCustomToolControl _drawlineCustomToolControl;

        /// <summary>
        /// 申明构造函数
        /// </summary>
        public DrawlineCustomToolWindow()
        {
            _weldalioWindow = new WeldalioWindow(false, false);
            _weldalioWindow.Title = "";
            _weldalioWindow.AllowsTransparency = true;
            _weldalioWindow.ResizeMode = ResizeMode.NoResize;
            _weldalioWindow.WindowStyle = WindowStyle.None;
            _weldalioWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            _weldalioWindow.HideCaptionBar();
            _weldalioWindow.SizeToContent = SizeToContent.WidthAndHeight;

            _drawlineCustomToolControl = new DrawlineCustomToolControl();
            _weldalioWindow.Content = _drawlineCustomToolControl;
            _weldalioWindow.SetBorderBrushKey(BrushKeys.Transparent);
            _drawlineCustomToolControl.OKBtn.Click += OKBtn_Click;
            _drawlineCustomToolControl.CancelBtn.Click += CancelBtn_Click;

        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog with false, so ShowDialogWindow returns false and no setting
            // changes.
            _weldalioWindow.DialogResult = false;
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            //先清空画线配置，再一次性记录
            DrawlineConfigSetting.CustomDrawlinesKeys.Clear();

            // The list is cleared just above, so afterwards it holds exactly the selected keys, in
            // selection order.
            foreach (var item in _drawlineCustomToolControl.CustomSelectedToolCollection)
            {
                DrawlineConfigSetting.CustomDrawlinesKeys.Add(item.NameKey);
                //选中的画线工具，关闭其提示气泡并记取配置
                switch (item.ChineseName)
                {
                    // Only these five tool names have a bubble setting. Selecting one saves its
                    // bubble as hidden; other selected tools write nothing here.
                    case "自由画线":
                        DrawlineConfigSetting.SaveInitProfile("GraffitiBubbleVisible", "false");
                        break;
                    case "线性回归带":
                        DrawlineConfigSetting.SaveInitProfile("RegressionLineBubbleVisible", "false");
                        break;
                    case "三角形":
                        DrawlineConfigSetting.SaveInitProfile("TriangleLineBubbleVisible", "false");
                        break;
                    case "百分比回撤线":
                        DrawlineConfigSetting.SaveInitProfile("PercentageLineBubbleVisible", "false");
                        break;
                    case "旗形通道线":
                        DrawlineConfigSetting.SaveInitProfile("FlagChannelLineBubbleVisible", "false");
                        break;
                }
            }

            //刷新复制指标图和原始图下方工具条的显示图标
            foreach (var control in DrawlineManager.GetInstance().DrawLineControls)
            {
                // Each toolbar rebuilds its buttons from the new key list, including the copies on
                // duplicated indicator charts.
                control.ReLoadLineBtnGroup(DrawlineConfigSetting.CustomDrawlinesKeys);
            }

            // The list is saved only after the toolbars reload. The shared popup then rechecks its
            // bubbles, and DialogResult true closes the dialog.
            DrawlineConfigSetting.SaveCustomDrawlineTools();
            DrawlineAllToolPopup.GetInstance().SetBtnBubbleVisible();
            _weldalioWindow.DialogResult = true;
        }

        /// <summary>
        /// 显示窗口操作
        /// </summary>
        /// <returns></returns>
        public bool? ShowDialogWindow()
        {
            // Blocks until the dialog closes. It returns true after OK and false after Cancel.
            return _weldalioWindow.ShowDialog(); 
        }
    }
}
