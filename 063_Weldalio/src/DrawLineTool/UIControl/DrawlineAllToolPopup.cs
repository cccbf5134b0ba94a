/*
 * Keeps one shared popup that lists every drawing tool below a toolbar button, and switches the
 * chart drawing manager to whichever tool is picked. ShowAllDrawlineWindow anchors the popup to
 * the button and opens it, and Popup_Opened sizes the list to fit the window. A mouse-up on an
 * entry runs InitDrawline and then closes the popup, and closing unchecks the button. For the
 * freehand tool, InitDrawline turns cross-period drawing off and records this in _crossLineState
 * so that the next InitDrawline call restores it through RestoreCrossLineButton. It also shows a
 * tip whose dismissal is saved to config.
 */
using Flight.API;
using Flight.Base;
using System;
using System.Drawing.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.CompositeControl;
using Weldalio.Bratenor;
using Weldalio.DataVisualization.Component.DrawLineTool;
using Weldalio.DrawLineTool.UIControl;
using Weldalio.DrawLineTool.Util;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.DrawLineTool.UIControl;
using Jalsavan.Sdk;
using static Jalsavan.Sdk.AppService;
using Weldalio.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.Interface.EnumType;
using System.Collections.Generic;
using Flight.Sdk.Exception;
using Flight.Sdk;

namespace Weldalio.DrawLineTool.UIControl
{
	public class DrawlineAllToolPopup
	{
		private Popup _popup;

		private DrawlineAllToolControl _drawlineAllToolControl;

		/// <summary>
		/// The button the popup is currently anchored to. It is replaced on each
		/// ShowAllDrawlineWindow call and unchecked when the popup closes.
		/// </summary>
		private SimpleSvgButton _moreButton;

		/// <summary>
		/// Stays null when config says the tip was already dismissed, so every use checks for null
		/// first.
		/// </summary>
		private RectangleTipPopup GraffitiTipPopup;

		/// <summary>
		/// Created lazily by GetInstance, so every caller shares one popup and one cross-period
		/// flag.
		/// </summary>
		private static DrawlineAllToolPopup _drawlineAllToolWindow;

		/// <summary>
		/// True only while this class has turned cross-period drawing off for the freehand tool.
		/// RestoreCrossLineButton reads it to know whether to turn that drawing back on.
		/// </summary>
		private bool _crossLineState = false;
        /// <summary>
        /// Both tip flags start true and are both cleared once the tip has been dismissed. After
        /// that the tip is not shown again.
        /// </summary>
        public bool PupopCurrentVisible { get; set; } = true;
        private bool PupopConfigVisible = true;
        /// <summary>
        /// Setting this to false closes the popup, which raises Closed and so unchecks _moreButton.
        /// </summary>
        public bool AllToolPopupVisible
		{
			get
			{
				return _popup.IsOpen;
			}
			set
			{
				_popup.IsOpen = value;
			}
		}

        private DrawlineAllToolPopup()
        {
            _drawlineAllToolControl = new DrawlineAllToolControl();
            _drawlineAllToolControl.BorderMouseUp += _drawlineAllToolControl_BorderMouseUp;
            _popup = new Popup();
            _popup.PopupAnimation = PopupAnimation.Scroll;
            _popup.Placement = PlacementMode.Bottom;
            _popup.Child = _drawlineAllToolControl;
            _popup.Opened += Popup_Opened;
            _drawlineAllToolControl.Focusable = true;
            _popup.PreviewKeyDown += _popup_KeyDown;
            // With StaysOpen false, a click outside closes the popup through the same Closed path
            // as Escape or picking a tool.
            _popup.StaysOpen = false;
            _popup.Closed += Popup_Closed;

            // The setting is compared as the string "false". In that case both tip flags are
            // cleared and the constructor returns early, so GraffitiTipPopup is never created.
            var tipVsibaleStr = ConfigAccessor.GetProperty((DrawLineConfig s) => s.Config.GraffitiStartTipVisible);
            if (tipVsibaleStr == "false")
            {
                PupopConfigVisible = false;
                PupopCurrentVisible = false;
                return;
            }

            GraffitiTipPopup = new RectangleTipPopup("按住鼠标开始画线，松开鼠标结束画线", false);

            GraffitiTipPopup.Placement = PlacementMode.Bottom;
            GraffitiTipPopup.Closed += GraffitiTipPopup_Closed;
        }

        public static DrawlineAllToolPopup GetInstance()
		{
			if (_drawlineAllToolWindow == null)
			{
				_drawlineAllToolWindow = new DrawlineAllToolPopup();
			}
			return _drawlineAllToolWindow;
		}

        /// <summary>
        /// The first close while both flags are set saves "false" to config so later sessions skip
        /// the tip. The handler then detaches itself, so this runs only once.
        /// </summary>
        private void GraffitiTipPopup_Closed(object sender, EventArgs e)
        {
            if (PupopConfigVisible && PupopCurrentVisible)
            {
                this.PupopConfigVisible = false;
                this.PupopCurrentVisible = false;
                ConfigAccessor.SetProperty((DrawLineConfig s) => s.Config.GraffitiStartTipVisible, "false");
                GraffitiTipPopup.Closed -= GraffitiTipPopup_Closed;
            }
        }

        /// <summary>
        /// The height budget is the window height minus the target's top offset minus 40. A list
        /// taller than the budget is shrunk to it; otherwise a budget above 700 gives 694, else the
        /// budget. Example: window 900 with the button at y 100 gives a budget of 760, which is
        /// over 700, so the height is 694. Window 600 with the button at y 100 gives 460.
        /// </summary>
        private void Popup_Opened(object sender, EventArgs e)
		{
			_drawlineAllToolControl.Focus();
			//popup的placetarget是按钮本身,而不是按钮的父容器
			Window window = Window.GetWindow(_popup.PlacementTarget);
			Point point = _popup.PlacementTarget.TranslatePoint(new Point(0.0, 0.0), window);
			double actualHeight = window.ActualHeight;
			if (_drawlineAllToolControl.ActualHeight > actualHeight - point.Y - 40.0)
			{
				_drawlineAllToolControl.Height = actualHeight - point.Y - 40.0;
			}
			else if (actualHeight - point.Y - 40.0 > 700.0)
			{
				_drawlineAllToolControl.Height = 694.0;
			}
			else
			{
				_drawlineAllToolControl.Height = actualHeight - point.Y - 40.0;
			}
		}

		private void _popup_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				AllToolPopupVisible = false;
			}
		}

		/// <summary>
		/// Called with the clicked entry's name. Any exception is logged, and the finally block
		/// closes the popup whether or not InitDrawline succeeded.
		/// </summary>
		private void _drawlineAllToolControl_BorderMouseUp(string name)
		{
			try
			{
				InitDrawline(name);
			}
			catch (Exception ex)
			{
				APMLogger.AddQuoteExceptionAndLocal(ex, "_drawlineAllToolControl_BorderMouseUp.DrawlineAllToolPopup");
			}
			finally
			{
				AllToolPopupVisible = false;
			}
		}

		private void Popup_Closed(object sender, EventArgs e)
		{
			_moreButton.IsChecked = false;
		}

		/// <summary>
		/// Acts only while the current chart is creating or pasting a line. It stops drawing,
		/// removes the first selected graphic from that chart's list, and redraws.
		/// </summary>
		public void RemoveUnfinishLine()
		{
			if (DrawlineManager.GetInstance().CurrentFunc != null && (DrawlineManager.GetInstance().CurrentFunc.CurrentState == DrawLineState.LineCreating || DrawlineManager.GetInstance().CurrentFunc.CurrentState == DrawLineState.LinePasting))
			{
				DrawlineManager.GetInstance().CurrentFunc.CurrentState = DrawLineState.NoDrawlining;
				Graphics.GraphicsBase graphicsBase = DrawlineManager.GetInstance().CurrentFunc.GraphicsList.Find((Graphics.GraphicsBase x) => x.IsSelected);
				if (graphicsBase != null)
				{
					DrawlineManager.GetInstance().CurrentFunc.GraphicsList.Remove(graphicsBase);
					DrawlineManager.GetInstance().CurrentFunc.RefreshDrawing();
				}
			}
		}

		/// <summary>
		/// Switching to a different button unchecks the old one before re-anchoring. The popup is
		/// opened only if it is not already open.
		/// </summary>
		public void ShowAllDrawlineWindow(SimpleSvgButton button)
		{
			if (_moreButton != null && _moreButton != button)
			{
				_moreButton.IsChecked = false;
			}
			_moreButton = button;
			_popup.PlacementTarget = button;
			if (!AllToolPopupVisible)
			{
				AllToolPopupVisible = true;
			}
		}

        /// <summary>  
        /// 初始化画线  
        /// </summary>  
        public void InitDrawline(string name, Control? button = null)
        {
            //当切换画线功能时，禁用跨周期按钮选中状态
            RestoreCrossLineButton();

            //隐藏工具栏
            DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();

            // Only names found in AllZiZhuDic send the tracking action, using the mapped name as
            // its label.
            if (DrawlineConfigSetting.AllZiZhuDic.TryGetValue(name, out var chineseName))
            {
                //埋点
                BratenorControl.SendActionInPage(1, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", chineseName, "新建");
            }

            //设置画线类型
            ToolType toolType;
            //各画线类型
            if (DrawlineConfigSetting.AllZiZhuToolType.TryGetValue(name, out toolType))
            {
                // Freehand drawing and cross-period drawing are not used together, so picking this
                // tool switches cross-period off when it is on.
                if (toolType == ToolType.Graffiti)
                {
                    //禁用跨周期功能
                    if (DrawlineManager.GetInstance().EnableCrossPeriodDrawline)
                    {
                        // Set before disabling, so that RestoreCrossLineButton re-enables
                        // cross-period drawing and re-checks its button on the next tool switch.
                        _crossLineState = true;
                        DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(this, DrawlineControlStateType.IsChecked)
                        {
                            IsChecked = false,
                            SelectedButtonName = DrawlineConfigNames.CrossPeriodTool
                        });
                        //禁用跨周期功能
                        DrawlineManager.GetInstance().EnableCrossPeriodDrawline = false;
                        //信息tip  
                        MessageTipWindowShow.GlobalTipShow("自由画线不支持跨周期!", "GeometryGroup.Warning");
                    }
                    // The tip opens only while config still allows it. It anchors to the caller's
                    // button, or to the popup's button when no button is passed.
                    if (PupopConfigVisible && GraffitiTipPopup != null)
                    {
                        PupopCurrentVisible = true;
                        if (button != null)
                        {
                            GraffitiTipPopup.PlacementTarget = button;
                        }
                        else
                        {
                            GraffitiTipPopup.PlacementTarget = this._moreButton;
                        }
                        GraffitiTipPopup.IsOpen = true;
                    }
                }
            }
            else
            {
                //其他画线
                toolType = ToolType.Default;
            }

            //把画线类型设置到DrawlineManager中
            DrawlineManager.GetInstance().ToolType = toolType;

            //当前画线类型为HLineSegments,DLineSegments,TData,Analysis时不需要进入联合绘制模式(或者说不需要显示副屏)
            foreach (var function in DrawlineManager.GetInstance().DrawLineChartFunctions)
            {
                // Main charts always go to Select, whatever the tool.
                if (function.IsDeputyChart)
                {
                    switch (toolType)
                    {
                        case ToolType.HLineSegments:
                        case ToolType.DLineSegments:
                        case ToolType.TData:
                        case ToolType.Analysis:
                            function.CurrentState = DrawLineState.NoDrawlining;
                            break;
                        default:
                            function.CurrentState = DrawLineState.Select;
                            break;
                    }
                }
                else
                    function.CurrentState = DrawLineState.Select;
            }
            // Clears selection on every visible canvas so that no earlier drawing stays selected
            // when the new tool starts.
            foreach (var function in DrawlineManager.GetInstance().DrawLineChartFunctions)
            {
                if (function.CurrentCanvas.IsVisible)
                {
                    function.GraphicsList.ForEach(item => {
                        item.IsSelected = false;                    
                    });
                    function.RefreshDrawing();
                }
            }
            // If drawings are hidden, picking a tool shows them all, syncs the visibility controls
            // and saves the visible setting.
            if (!DrawlineManager.GetInstance().IsVisibleState)
            {
                DrawlineManager.GetInstance().ShowAllDrawlines();
                DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(null, DrawlineControlStateType.IsVisible)
                {
                    IsVisible = true
                });

                ConfigAccessor.SetProperty((DrawLineConfig s) => s.Config.Visible, DrawlineConfigNames.Visible);
            }
        }

        /// <summary>
        /// Called at the start of every InitDrawline call, so leaving the freehand tool turns
        /// cross-period drawing back on. Does nothing when the flag is false.
        /// </summary>
        public void RestoreCrossLineButton()
        {
            if (_crossLineState)
            {
                //启用跨周期功能
                DrawlineManager.GetInstance().EnableCrossPeriodDrawline = true;
                DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(this, DrawlineControlStateType.IsChecked)
                {
                    IsChecked = true,
                    SelectedButtonName = DrawlineConfigNames.CrossPeriodTool
                });
                _crossLineState = false;
            }
        }

        /// <summary>
        /// Clears the flag without re-enabling anything, so the next RestoreCrossLineButton call
        /// leaves cross-period drawing as it is.
        /// </summary>
        public void CancelState()
		{
			this._crossLineState = false;
		}

        /// <summary>
        /// If the tip was open, closing it raises Closed, and GraffitiTipPopup_Closed then saves
        /// the dismissal when both flags are still set.
        /// </summary>
        public void HideGraffitiPopup()
        {
            if (GraffitiTipPopup != null)
            {
                GraffitiTipPopup.IsOpen = false;
            }
        }
	}
}
