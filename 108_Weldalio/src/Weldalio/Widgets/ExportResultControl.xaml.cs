/*
 * Result page shown after a data export, which reports success or failure and offers to open the
 * output folder. Success and FloderPath should be set before the control loads, since the Loaded
 * handler reads Success to set texts and layout. Both buttons close the window that hosts the
 * control.
 */
using static Weldalio.UI.Theme;
using Weldalio.Util;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 数据导出结果页
    /// </summary>
    public partial class ExportResultControl : UserControl
    {
        public string FloderPath { get; set; }

        public bool Success { get; set; }
        public ExportResultControl()
        {
            InitializeComponent();
        }
        private void CompleteButton_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow();
        }       

        private void OpenFloderButton_Click(object sender, RoutedEventArgs e)
        {
            // If the folder does not exist, the click does nothing and the window stays open.
            if (Directory.Exists(FloderPath))
            {
                Process.Start("explorer.exe", FloderPath);
                CloseWindow();
            }
        }

        private void CloseWindow()
        {
            Window.GetWindow(this).Close();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            TipTextBlock.Text = Languages.GetCurrentLanguageText(Success ? "数据导出成功！" : "数据导出失败，请重试！");
            OpenFloderButton.Content = Languages.GetCurrentLanguageText("打开文件夹");
            CompleteButton.Content = Languages.GetCurrentLanguageText("完成");
            // On success the complete button sits in column 1 beside the folder button; on failure
            // it spans both columns and the folder button is hidden but keeps its layout space.
            Grid.SetColumn(CompleteButton, Success ? 1 : 0);
            Grid.SetColumnSpan(CompleteButton, Success ? 1 : 2);
            OpenFloderButton.Visibility = Success ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
