using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.UI.Controls;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Input;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.DrawLineLib.UIControl;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// DrawlineAllToolPopup
    /// </summary>
    public class DrawlineAllToolPopup
    {
        /// <summary>
        /// Single instance held in the static field. _moreButton is the toggle that last opened the
        /// popup.
        /// </summary>
        Popup _popup;
        DrawlineAllToolControl _drawlineAllToolControl;
        ICheckable _moreButton;

        /// <summary>
        /// Gets or sets a value indicating whether [all tool popup visible].
        /// </summary>
        /// <value><c>true</c> if [all tool popup visible]; otherwise, <c>false</c>.</value>
        public bool AllToolPopupVisible
        {
            get => _popup.IsOpen;
            set=> _popup.IsOpen=value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [PupopCurrentVisible].
        /// </summary>
        /// <value><c>true</c> if [PupopCurrentVisible]; otherwise, <c>false</c>.</value>
        public bool PupopCurrentVisible { get; set; } = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawlineAllToolPopup"/> class.
        /// </summary>
        private DrawlineAllToolPopup()
        {
            _drawlineAllToolControl = new DrawlineAllToolControl();
            _drawlineAllToolControl.BorderMouseUp += _drawlineAllToolControl_BorderMouseUp;
            _popup = new Popup();
            // StaysOpen false closes the popup on a click outside it.
            _popup.PopupAnimation = PopupAnimation.Scroll;
            _popup.Placement = PlacementMode.Right;
            _popup.Child = this._drawlineAllToolControl;
            _popup.Opened += _popup_Opened;
            // The control must be focusable so the Focus call in _popup_Opened succeeds and Escape
            // reaches PreviewKeyDown.
            _drawlineAllToolControl.Focusable = true;
            _popup.PreviewKeyDown += _popup_KeyDown;
            _popup.StaysOpen = false;
            _popup.Closed += Popup_Closed;
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <returns>DrawlineAllToolPopup.</returns>
        public static DrawlineAllToolPopup GetInstance()
        {
            return _drawlineAllToolWindow;
        }

        /// <summary>
        /// Popups the opened.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void _popup_Opened(object sender, EventArgs e)
        {
            _drawlineAllToolControl.Focus();
        }

        /// <summary>
        /// Popups the key down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
        private void _popup_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.AllToolPopupVisible = false;
            }
        }

        /// <summary>
        /// Draws the line control border mouse up.
        /// </summary>
        /// <param name="name">The name.</param>
        private void _drawlineAllToolControl_BorderMouseUp(string name)
        {
            try
            {
                // Takes the screen position of the opening button at (1,1). Any exception is
                // swallowed, and finally closes the popup either way.
                Point location = ((UIElement)_moreButton).PointToScreen(new Point(1, 1));
                InitDrawline(name, location);
            }
            catch 
            { 
            }
            finally
            {
                AllToolPopupVisible = false;
            }
        }

        /// <summary>
        /// Handles the Closed event of the Popup control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void Popup_Closed(object sender, EventArgs e)
        {
            // Any close, whether by Escape, an outside click or a tool pick, unchecks the opening
            // button. This needs ShowAllDrawlineWindow to have run first.
            this._moreButton.IsChecked = false;
        }

        /// <summary>
        /// Removes the unfinish line.
        /// </summary>
        public void RemoveUnfinishLine()
        {
            if (DrawlineManager.GetInstance().CurrentFunc != null)
            {
                // Acts only while a line is mid-drawing. The state is reset to None before the
                // first selected graphic is removed.
                if (DrawlineManager.GetInstance().CurrentFunc.CurrentState == DrawLineState.Drawing ||
                    DrawlineManager.GetInstance().CurrentFunc.CurrentState == DrawLineState.DrawingThirdPoint)
                {
                    DrawlineManager.GetInstance().CurrentFunc.CurrentState = DrawLineState.None;
                    var dele = DrawlineManager.GetInstance().CurrentFunc.GraphicsList.Find(x => x.IsSelected == true);
                    if (dele != null)
                    {
                        DrawlineManager.GetInstance().CurrentFunc.GraphicsList.Remove(dele);
                        DrawlineManager.GetInstance().CurrentFunc.RefreshDrawing();
                    }
                }
            }
        }

        /// <summary>
        /// Shows all drawline window.
        /// </summary>
        /// <param name="button">The button.</param>
        public void ShowAllDrawlineWindow(ICheckable button)
        {
            // Opening from a different button unchecks the previous one before the popup is
            // re-targeted.
            if (this._moreButton != null && this._moreButton != button)
            {
                _moreButton.IsChecked = false;
            }
            _moreButton = button;
            _popup.PlacementTarget = button as UIElement;
            if (!AllToolPopupVisible)
            {
                AllToolPopupVisible = true;
            }
        }


        /// <summary>
        /// Inits the drawline.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="point">The point.</param>
        public void InitDrawline(string key, Point point)
        {
            DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
            // An unknown key falls back to the pointer tool.
            if (!DrawlineConfigSetting.ToolTypeDictionary.TryGetValue(key, out var typeTool))
            {
                typeTool = ToolType.Pointer;
            }
            DrawlineStateManager.GetInstance().DrawlineCursor = true;
            DrawlineManager.GetInstance().ToolType = typeTool;
            foreach (var chart in DrawlineManager.GetInstance().DrawLineChartFunctions)
            {
                // Deputy charts that do not support this tool type go to None; every other chart
                // goes to AutoShow.
                var stateOfAutoShow = chart.IsDeputyChart && DrawlineConfigSetting.DeputNoSupportTypes.Contains(typeTool) ? DrawLineState.None : DrawLineState.AutoShow;
                chart.CurrentState = stateOfAutoShow; 
            }
            // Deselects every graphic on every chart. RemoveUnfinishLine removes the first
            // selected graphic, so old selections must not linger.
            foreach (var chart in DrawlineManager.GetInstance().DrawLineChartFunctions)
            {
                chart.GraphicsList.ForEach(item =>
                {
                    item.IsSelected = false;
                });
            }
            // If drawings are hidden, they are shown and the visible state is synced to the other
            // controls.
            if (!DrawlineManager.GetInstance().IsVisibleState)
            {
                DrawlineManager.GetInstance().ShowAllDrawlines();
                DrawlineManager.GetInstance().DrawlineContorlStateSync(DrawlineControlStateType.DrawlineVisibleChanged, true, "", false);
            }
        }
        /// <summary>
        /// Hides the graffiti popup.
        /// </summary>
        public void HideGraffitiPopup() 
        {
        }

        static DrawlineAllToolPopup _drawlineAllToolWindow = new DrawlineAllToolPopup();
    }
}
