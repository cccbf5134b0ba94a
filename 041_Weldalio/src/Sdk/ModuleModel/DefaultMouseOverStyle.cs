/*
 * Implements cell mouse-over behaviour by holding the popup, widget, timer, note bubble and trend
 * flag as settable state. Show and Hide both hand off to CellMouseOverShowExtensions with this
 * object as the first argument, so that extension code reads and changes the state held here.
 */
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Windows.Interop;
using System.Windows;
using System.Threading;
using System.Net.Http;
using Microsoft.Win32;
using System.Text.Json;
using Weldalio.Table;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;

namespace Weldalio.Sdk.ModuleModel
{
    public class DefaultMouseOverStyle : ICellMouseOverShow
    {
        #region ICellMouseOverShow 成员

        public Sdk.Controls.WeldalioPopUp chartTipPopup { get; set; }

        public Widget chartWidget { get; set; }

        /// <summary>
        /// Not created here; it stays null until a caller assigns one.
        /// </summary>
        public System.Timers.Timer MouseOverTimer { get; set; }

        #endregion

        #region ICellMouseOverShow 成员


        public UI.Controls.BubbleWrapper NoteBubble { get; set; }
        /// <summary>
        /// Starts true, so the current trend is on unless a caller turns it off.
        /// </summary>
        public bool ShowCurrentTrend { get; set; } = true;

        public void Show(FrameworkElement TargetUIElement, System.Windows.Input.MouseEventArgs e)
        {
            CellMouseOverShowExtensions.Show(this, TargetUIElement, e);
        }

        public void Hide(UIElement TargetUIElement, System.Windows.Input.MouseEventArgs e)
        {
            CellMouseOverShowExtensions.Hide(this, TargetUIElement, e);
        }
        #endregion
    }

}
