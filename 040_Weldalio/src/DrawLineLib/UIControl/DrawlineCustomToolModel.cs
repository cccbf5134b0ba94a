using Weldalio.DrawLineLib.Interfaces;
using Weldalio.DrawLineLib.Models;
using System;
using System.Windows;

namespace Weldalio.DrawLineLib.UIControl
{
    /// <summary>
    /// class DrawlineCustomToolModel
    /// </summary>
    class DrawlineCustomToolModel
    {
        /// <summary>
        /// Property TextForegroundKey
        /// </summary>TextForegroundKey
        public String TextForegroundKey { get; set; } = DrawLineControler.Current.Theme.ForegroundKey;
        /// <summary>
        /// Property HighTextForegroundKey
        /// </summary>HighTextForegroundKey
        public String HighTextForegroundKey { get; set; } = DrawLineControler.Current.Theme.HighForegroundKey;

        /// <summary>
        /// Property BorderBackgroundKey
        /// </summary>BorderBackgroundKey
        public String BorderBackgroundKey { get; set; } = DrawLineControler.Current.Theme.PanelBackgroundKey;

        /// <summary>
        /// Property BorderBrushKey
        /// </summary>BorderBrushKey
        public String BorderBrushKey { get; set; } = DrawLineControler.Current.Theme.BorderBrushKey;

    }
}
