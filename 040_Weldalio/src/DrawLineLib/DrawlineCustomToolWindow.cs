using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.UI.Controls;
using System;
using System.Linq;
using System.Windows;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// Each instance builds its own window, shown modally by ShowDialogWindow. OK and Cancel set
    /// DialogResult, which closes it.
    /// </summary>
    public class DrawlineCustomToolWindow
    {
        WeldalioWindow _weldalioWindow;
        DrawlineCustomToolControl _drawlineCustomToolControl;

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawlineCustomToolWindow"/> class.
        /// </summary>
        public DrawlineCustomToolWindow()
        {
            _weldalioWindow = new WeldalioWindow()
            {
                Title = "",
                AllowsTransparency = true,
                ResizeMode = ResizeMode.NoResize,
                WindowStyle = WindowStyle.None,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ShowInTaskbar = true
                ,
                SizeToContent = SizeToContent.WidthAndHeight
                ,
            } ;
            _weldalioWindow.HideCaptionBar();
            _drawlineCustomToolControl = new DrawlineCustomToolControl();
            _weldalioWindow.Content = this._drawlineCustomToolControl;
            _weldalioWindow.SetBorderBrushKey(Weldalio.UI.BrushKeys.Transparent);
            this._drawlineCustomToolControl.OKBtn.Click += OKBtn_Click;
            this._drawlineCustomToolControl.CancelBtn.Click += CancelBtn_Click;
        }

        /// <summary>
        /// Handles the Click event of the CancelBtn control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            _weldalioWindow.DialogResult = false;
        }

        /// <summary>
        /// Handles the Click event of the OKBtn control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            // The key list is rebuilt from scratch, so the saved order matches the selected
            // collection.
            DrawlineConfigSetting.CustomDrawlinesKeys.Clear();
            foreach (var item in this._drawlineCustomToolControl.CustomSelectedToolCollection)
            {
                DrawlineConfigSetting.CustomDrawlinesKeys.Add(item.DrawlineTypeKey);

                // Keys in NewLineKeys get "<key>BubbleVisible" saved as "false" once they are put
                // on the toolbar.
                if (DrawlineConfigSetting.NewLineKeys.Contains(item.DrawlineTypeKey))
                {
                    DrawlineConfigSetting.SaveInitProfile(item.DrawlineTypeKey + "BubbleVisible", "false");
                }
            }
            // Every drawing control reloads its buttons from the new list before the list is
            // saved.
            foreach (var item in DrawlineManager.GetInstance().DrawLineControls)
            {
                item.ReLoadLineBtnGroup(DrawlineConfigSetting.CustomDrawlinesKeys);
            }
            DrawlineConfigSetting.SaveCustomDrawlineTools();
            _weldalioWindow.DialogResult = true;
        }

        /// <summary>
        /// Shows the dialog window.
        /// </summary>
        /// <returns>System.Nullable&lt;System.Boolean&gt;.</returns>
        public bool? ShowDialogWindow()
        {
            // Returns null without showing the window when the services or the window service are
            // unavailable.
            return Weldalio.Business.BusinessServices.Services?.WindowsService?.ShowDialogWithLayer(_weldalioWindow);
        }
    }
}
