/*
 * Shows one reusable floating toolbar for the currently hovered or selected chart drawings, and
 * applies the toolbar's edits to them. ShowToolBar stores the selection and chart, and places the
 * window relative to the screen's working area. The edit handlers then change every stored
 * graphic, mark the selection dirty and redraw. HideToolBar or a switch to another selection
 * writes dirty graphics to XML. Hotkeys reach the window as HotkeyEnum values and are forwarded to
 * DrawlineManager's current chart function. The window's position is kept as an offset, both in
 * the ToolWindowPosition property and in the init profile, between sessions.
 */
using Weldalio.Bratenor;
using Weldalio.CompositeControl;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    /// <summary>
    /// 画线hover状态下的工具窗口
    /// </summary>
    public class DrawlineHoverToolBarWindow
    {

        /// <summary>
        /// Single shared instance, created eagerly with the type; the constructor is private, so
        /// GetInstance is the only way to reach it.
        /// </summary>
        private static DrawlineHoverToolBarWindow _drawlineHoverToolBarWindow = new DrawlineHoverToolBarWindow();


        private WeldalioWindowHotKeyControl _weldalioWindow;

        private DrawlineHoverToolBar _drawlineHoverToolBar;
        /// <summary>
        /// Graphics the toolbar currently edits; null while hidden, while being repositioned in
        /// ShowToolBar, and after a delete.
        /// </summary>
        private List<GraphicsBase> _curGraphics;
        /// <summary>
        /// Chart used for the single redraw after most edits; HideToolBar clears it.
        /// </summary>
        private DrawLineChartFunction _chartFunction;

        /// <summary>
        /// Set by every edit, lock and unlock handler and cleared only after
        /// SaveGraphicsXmlAndProperty has written the graphics, so edits made while the toolbar is
        /// open are batched into one save.
        /// </summary>
        private bool _needSaveToFile;

        /// <summary>
        /// 画线工具窗口的位置坐标，图表左上角的偏移
        /// </summary>
        public Point ToolWindowPosition { get; set; }

        public bool IsVisible
        {
            get
            {
                // Reflects only the WPF visibility of the hosting window, which Show and Hide
                // toggle.
                return _weldalioWindow.Visibility == Visibility.Visible;
            }
        }

        private DrawlineHoverToolBarWindow()
        {
            // A borderless, transparent, non-resizable window that sizes itself to the toolbar
            // content, so only the toolbar itself is seen.
            _weldalioWindow = new WeldalioWindowHotKeyControl(false, false)
            {
                Title = "",
                SizeToContent = SizeToContent.WidthAndHeight,
                AllowsTransparency = true,
                ResizeMode = ResizeMode.NoResize,
                WindowStyle = WindowStyle.None,
               
            };

            _weldalioWindow.SetShowInTaskbar(false);
            _weldalioWindow.HideCaptionBar();
            _drawlineHoverToolBar = new DrawlineHoverToolBar();
            this._weldalioWindow.Content = _drawlineHoverToolBar;
            _weldalioWindow.SetBorderBrushKey(BrushKeys.Transparent);
            // Hotkeys arrive already classified as HotkeyEnum values and are dispatched in
            // WeldalioWindow_PreviewKeyDown.
            _weldalioWindow.PreviewKeyDownAction += WeldalioWindow_PreviewKeyDown;
          
            // Closing is cancelled in the handler, so the singleton's window survives and is only
            // ever hidden.
            _weldalioWindow.Closing += _weldalioWindow_Closing;
    
            // Loads the saved offset before the first ShowToolBar call, which reads
            // ToolWindowPosition to place the window.
            LoadConfigs();
            _drawlineHoverToolBar.DragBorder.MouseDown += DragBorder_MouseDown;
            _drawlineHoverToolBar.ColorAndOpacityCtl.BrushKeyChangedEvent += ColorAndOpacityCtl_BrushKeyChangedEvent;
            _drawlineHoverToolBar.ColorAndOpacityCtl.OpacityChangedEvent += ColorAndOpacityCtl_OpacityChangedEvent;
            _drawlineHoverToolBar.MosaicColorAndOpacityCtl.BrushKeyChangedEvent += MosaicColorAndOpacityCtl_BrushKeyChangedEvent;
            _drawlineHoverToolBar.MosaicColorAndOpacityCtl.OpacityChangedEvent += MosaicColorAndOpacityCtl_OpacityChangedEvent;
            _drawlineHoverToolBar.LineThicknessCtl.LineThicknessChangedEvent += LineThicknessCtl_LineThicknessChangedEvent;
            _drawlineHoverToolBar.LineTypeCtl.LineTypeChangedEvent += LineTypeCtl_LineTypeChangedEvent;
            _drawlineHoverToolBar.FontColorSelectCtl.FontBrushKeyChangedEvent += FontColorSelectCtl_BrushKeyChangedEvent;
            _drawlineHoverToolBar.FontSizeCtl.FontSizeChangedEvent += FontSizeCtl_FontSizeChangedEvent;
            _drawlineHoverToolBar.SettingBorder.MouseUp += SettingBorder_MouseUp;
            _drawlineHoverToolBar.LockBorder.MouseUp += LockIcon_MouseUp;
            _drawlineHoverToolBar.UnlockBorder.MouseUp += UnlockBorder_MouseUp;
            _drawlineHoverToolBar.DeleteBorder.MouseUp += DeleteIcon_MouseUp;
        }

        /// <summary>
        ///  获得实例
        /// </summary>
        /// <returns></returns>
        public static DrawlineHoverToolBarWindow GetInstance()
        {
            return _drawlineHoverToolBarWindow;
        }

        #region 快捷键事件处理
        private void UndoDrawline(object sender, KeyEventArgs e)
        {
            HideToolBar();
            DrawlineManager.GetInstance().CurrentFunc.UndoDrawlineOperation();
            e.Handled = true;
        }

        /// <summary>
        /// Each hotkey handler marks the key as handled, so the key press is not processed further
        /// after the drawline action runs.
        /// </summary>
        private void CopyDrawline(object sender, KeyEventArgs e)
        {
            DrawlineManager.GetInstance().CurrentFunc.CopyDrawline();
            e.Handled = true;
        }
        /// <summary>
        /// Hides the toolbar before hiding the line, so pending edits of the current selection are
        /// saved first.
        /// </summary>
        private void HideDrawline(object sender, KeyEventArgs e)
        {
            HideToolBar();
            DrawlineManager.GetInstance().CurrentFunc.HideDrawline();
            e.Handled = true;
        }
        private void DeleteDrawline(object sender, KeyEventArgs e)
        {
            DeleteLine();
            e.Handled = true;

        }
        private void LockDrawline(object sender, KeyEventArgs e)
        {
            DrawlineManager.GetInstance().CurrentFunc.LockDrawline();
            e.Handled = true;
        }
        private void ShowDrawlineProperty(object sender, KeyEventArgs e)
        {
            DrawlineManager.GetInstance().CurrentFunc.ShowDrawlineProperty();
            e.Handled = true;
        }
        private void SetDrawlineContinue(object sender, KeyEventArgs e)
        {
            // Flips the continue-drawing state on each press.
            DrawlineManager.GetInstance().SetDrawlineContinue(!DrawlineManager.GetInstance().IsContinueState);
            e.Handled = true;
        }
        private void EscExcute(object sender, KeyEventArgs e)
        {
            // Clears selection on every graphic of the current chart, not just the ones the
            // toolbar holds, then redraws so the selection marks disappear.
            for (int i = 0; i < DrawlineManager.GetInstance().CurrentFunc.GraphicsList.Count; i++)
            {
                DrawlineManager.GetInstance().CurrentFunc.GraphicsList[i].IsSelected = false;
            }

            DrawlineManager.GetInstance().CurrentFunc.RefreshDrawing();
            HideToolBar();
            e.Handled = true;
        }


        private void UserControlKeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl keys are ignored so that pressing Ctrl to start a shortcut such as copy does
            // not drop the selection and close the toolbar.
            if (e.Key != Key.LeftCtrl && e.Key != Key.RightCtrl)
            {
                for (int i = 0; i < DrawlineManager.GetInstance().CurrentFunc.GraphicsList.Count; i++)
                {
                    DrawlineManager.GetInstance().CurrentFunc.GraphicsList[i].IsSelected = false;
                }
                HideToolBar();
            }

        }
        #endregion 快捷键事件处理
        private void _weldalioWindow_LocationChanged(object sender, EventArgs e)
        {
            // Converts the window's screen position into an offset from the working area it lies
            // on. For example, a window at Left 2020, Top 100 on a working area starting at 1920,0
            // gives the offset 100,100. That offset is stored in memory and in the profile.
            var rec = ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(new System.Drawing.Point((int)_weldalioWindow.Left, (int)_weldalioWindow.Top));
            ToolWindowPosition = new Point(_weldalioWindow.Left - rec.Left, _weldalioWindow.Top - rec.Top);
            DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.DrawLineHoverToolWindowPosition.ToString(), ToolWindowPosition.ToString());
        }

        private void DragBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove only works while the left button is held down, so the drag starts only from
            // a real left-button press.
            if (e.ChangedButton == MouseButton.Left && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                _weldalioWindow.DragMove();
            }
        }

        private void _weldalioWindow_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling keeps the single window instance alive for later ShowToolBar calls.
            e.Cancel = true;
        }

        private void ColorAndOpacityCtl_BrushKeyChangedEvent(ColorAndOpacityButton arg1, string brushKey)
        {
            // Pattern shared by the edit handlers: set the property on every stored graphic. Where
            // a graphic's ID has "apply to new line" turned on, its properties become the defaults
            // for new drawings. Then redraw once and, if at least one graphic was changed, mark
            // the data dirty and send the action through BratenorControl. With an empty list
            // nothing is marked dirty or sent, though the chart is still redrawn.
            if (_curGraphics != null)
            {
                bool succ = false;
                foreach (GraphicsBase graphics in _curGraphics)
                {
                    graphics.LineBrushKey = brushKey;
                    succ = true;

                    // 应用到新画线
                    var needApply = NewLinePropertyManger.GetPropertyApplyNewLineValue(graphics.ID);
                    if (needApply)
                    {
                        NewLinePropertyManger.SetNewLineProperty(graphics, needApply);
                    }
                }
                _chartFunction.RefreshDrawing();

                if(succ)
                {
                    _needSaveToFile = true;
                    BratenorControl.SendActionInPage(28673, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown,
                        "画线",
                           "线条颜色",
                         "修改");
                }
            }
        }

        private void ColorAndOpacityCtl_OpacityChangedEvent(ColorAndOpacityButton arg1, double opacity)
        {
            if (_curGraphics != null)
            {
                bool succ = false;
                foreach (GraphicsBase graphics in _curGraphics)
                {
                    graphics.LineOpacity = opacity;
                    succ = true;

                    // 应用到新画线
                    var needApply = NewLinePropertyManger.GetPropertyApplyNewLineValue(graphics.ID);
                    if (needApply)
                    {
                        NewLinePropertyManger.SetNewLineProperty(graphics, needApply);
                    }
                }
                _chartFunction.RefreshDrawing();

                if(succ)
                {
                    _needSaveToFile = true;
                    BratenorControl.SendActionInPage(28673, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown,
                        "画线",
                           "线条透明度",
                         "修改");
                }
            }
        }

        private void MosaicColorAndOpacityCtl_BrushKeyChangedEvent(MosaicColorAndOpacityButton arg1, string brushKey)
        {
            if (_curGraphics != null)
            {
                bool succ = false;
                foreach (GraphicsBase graphics in _curGraphics)
                {
                    graphics.BackgroundBrushKey = brushKey;
                    // The three arrow marker types also take the background colour as their line
                    // colour, so their outline follows the fill.
                    if (graphics is GraphicsArrowMarkDown
                        || graphics is GraphicsArrowMarker
                        || graphics is GraphicsArrowMarkUp)
                    {
                        graphics.LineBrushKey = brushKey;
                    }

                    succ = true;

                    // 应用到新画线
                    var needApply = NewLinePropertyManger.GetPropertyApplyNewLineValue(graphics.ID);
                    if (needApply)
                    {
                        NewLinePropertyManger.SetNewLineProperty(graphics, needApply);
                    }
                }
                _chartFunction.RefreshDrawing();

                if(succ)
                {
                    _needSaveToFile = true;
                    BratenorControl.SendActionInPage(28673, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown,
                        "画线",
                           "背景颜色",
                         "修改");
                }
            }
        }

        private void MosaicColorAndOpacityCtl_OpacityChangedEvent(MosaicColorAndOpacityButton arg1, double opacity)
        {
            if (_curGraphics != null)
            {
                bool succ = false;
                foreach (GraphicsBase graphics in _curGraphics)
                {
                    graphics.BackgroundOpacity = opacity;
                    succ = true;

                    // 应用到新画线
                    var needApply = NewLinePropertyManger.GetPropertyApplyNewLineValue(graphics.ID);
                    if (needApply)
                    {
                        NewLinePropertyManger.SetNewLineProperty(graphics, needApply);
                    }
                }
                _chartFunction.RefreshDrawing();

                if (succ)
                {
                    _needSaveToFile = true;
                    BratenorControl.SendActionInPage(28673, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown,
                        "画线",
                           "背景透明度",
                         "修改");
                }
            }
        }

        private void LineThicknessCtl_LineThicknessChangedEvent(LineThicknessSelectButton arg1, int thickness)
        {
            if (_curGraphics != null)
            {
                bool succ = false;
                foreach (GraphicsBase graphics in _curGraphics)
                {
                    graphics.LineThickness = thickness;
                    succ = true;

                    // 应用到新画线
                    var needApply = NewLinePropertyManger.GetPropertyApplyNewLineValue(graphics.ID);
                    if (needApply)
                    {
                        NewLinePropertyManger.SetNewLineProperty(graphics, needApply);
                    }
                }
                _chartFunction.RefreshDrawing();
                if(succ)
                {
                    _needSaveToFile = true;
                    BratenorControl.SendActionInPage(28673, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown,
                        "画线",
                           "线条粗细",
                         "修改");
                }
            }
        }

        private void LineTypeCtl_LineTypeChangedEvent(LineTypeSelectButton arg1, int lineType)
        {
            if (_curGraphics != null)
            {
                bool succ = false;
                foreach (GraphicsBase graphics in _curGraphics)
                {
                    graphics.DashLineType = lineType;
                    succ = true;

                    // 应用到新画线
                    var needApply = NewLinePropertyManger.GetPropertyApplyNewLineValue(graphics.ID);
                    if (needApply)
                    {
                        NewLinePropertyManger.SetNewLineProperty(graphics, needApply);
                    }
                }
                _chartFunction.RefreshDrawing();

                if (succ)
                {
                    _needSaveToFile = true;
                    BratenorControl.SendActionInPage(28673, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown,
                        "画线",
                           "虚线类型",
                         "修改");
                }
            }
        }

        private void FontColorSelectCtl_BrushKeyChangedEvent(FontColorSelectButton arg1, string brushKey)
        {
            if (_curGraphics != null)
            {
                bool succ = false;
                foreach (GraphicsBase graphics in _curGraphics)
                {
                    graphics.TextFontBrushKey = brushKey;
                    succ = true;

                    // 应用到新画线
                    var needApply = NewLinePropertyManger.GetPropertyApplyNewLineValue(graphics.ID);
                    if (needApply)
                    {
                        NewLinePropertyManger.SetNewLineProperty(graphics, needApply);
                    }
                }
                _chartFunction.RefreshDrawing();

                if (succ)
                {
                    _needSaveToFile = true;
                    BratenorControl.SendActionInPage(28673, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown,
                        "画线",
                           "文本颜色",
                         "修改");
                }
            }
        }

        private void FontSizeCtl_FontSizeChangedEvent(FontSizeSelectButton arg1, double fontSize)
        {
            if (_curGraphics != null)
            {
                bool succ = false;
                foreach (GraphicsBase graphics in _curGraphics)
                {
                    // Unlike the other edit handlers, this one redraws through each graphic's own
                    // ChartFunction inside the loop rather than once through _chartFunction.
                    graphics.TextFontSize = fontSize;
                    graphics.ChartFunction.RefreshDrawing();
                    succ = true;

                    // 应用到新画线
                    var needApply = NewLinePropertyManger.GetPropertyApplyNewLineValue(graphics.ID);
                    if (needApply)
                    {
                        NewLinePropertyManger.SetNewLineProperty(graphics, needApply);
                    }
                }

                if (succ)
                {
                    _needSaveToFile = true;
                    BratenorControl.SendActionInPage(28673, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown,
                        "画线",
                           "字体大小",
                         "修改");
                }
            }
        }

        private void SettingBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the property settings for the first stored graphic only, or passes null when
            // nothing is stored.
            DrawlineManager.GetInstance().CurrentFunc.SetDrawlineProperty(_curGraphics?.FirstOrDefault());
        }

        private void LockIcon_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_curGraphics != null)
            {
                foreach (GraphicsBase graphics in _curGraphics)
                {
                    // Locking affects every stored graphic. The toolbar then swaps the lock icon
                    // for the unlock icon and hides the anchor point value window.
                    graphics.Locked = true;
                }
                _chartFunction.RefreshDrawing();
                _needSaveToFile = true;
                _drawlineHoverToolBar.LockBorder.Visibility = Visibility.Collapsed;
                _drawlineHoverToolBar.UnlockBorder.Visibility = Visibility.Visible;
                AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                BratenorControl.SendActionInPage(28707, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown,
                      "画线",
                        "锁定");
            }
        }

        private void UnlockBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_curGraphics != null)
            {

                foreach (GraphicsBase graphics in _curGraphics)
                {
                    // Mirrors LockIcon_MouseUp but leaves the anchor point value window alone.
                    graphics.Locked = false;
                }
                _chartFunction.RefreshDrawing();
                _needSaveToFile = true;
                _drawlineHoverToolBar.LockBorder.Visibility = Visibility.Visible;
                _drawlineHoverToolBar.UnlockBorder.Visibility = Visibility.Collapsed;
                BratenorControl.SendActionInPage(28707, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown,
                    "画线",
                       "解锁");
            }
        }

        private void DeleteIcon_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // DeleteLine hides the window directly without saving, so the deleted graphics are not
            // written back through SaveGraphicsXmlAndProperty.
            DeleteLine();

            BratenorControl.SendActionInPage(28707, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown,
                      "画线",
                        "删除");
        }

        private void WeldalioWindow_PreviewKeyDown(Interface.HotkeyEnum hotkeyEnum, object sender, KeyEventArgs e)
        {
            if (hotkeyEnum == HotkeyEnum.CopyDrawline)
            {
                CopyDrawline(sender, e);
            }
            else if (hotkeyEnum == HotkeyEnum.HideDrawline)
            {
                HideDrawline(sender, e);
            }
            else if (hotkeyEnum == HotkeyEnum.DeleteDrawline)
            {
                DeleteDrawline(sender, e);
            }
            else if (hotkeyEnum == HotkeyEnum.DeleteDrawline2)
            {
                DeleteDrawline(sender, e);
            }
            else if (hotkeyEnum == HotkeyEnum.LockDrawline)
            {
                LockDrawline(sender, e);
            }
            else if (hotkeyEnum == HotkeyEnum.ShowDrawlineProperty)
            {
                ShowDrawlineProperty(sender, e);
            }
            else if (hotkeyEnum == HotkeyEnum.SetDrawlineContinue)
            {
                SetDrawlineContinue(sender, e);
            }
            else if (hotkeyEnum == HotkeyEnum.EscExcute)
            {
                EscExcute(sender, e);
            }
            else if (hotkeyEnum == HotkeyEnum.UserControlKeyDown)
            {
                UserControlKeyDown(sender, e);
            }
            else
            {
                for (int i = 0; i < DrawlineManager.GetInstance().CurrentFunc.GraphicsList.Count; i++)
                {
                    DrawlineManager.GetInstance().CurrentFunc.GraphicsList[i].IsSelected = false;
                }
                HideToolBar();
            }
        }

        private void LoadConfigs()
        {
            var pos = DrawlineConfigSetting.GetInitProfile(DrawlineConfigNames.DrawLineHoverToolWindowPosition.ToString());
            if (!string.IsNullOrEmpty(pos))
            {
                // Expects "X,Y" with a comma between the two numbers. If the value is missing or
                // either part fails to parse, ToolWindowPosition stays at 0,0, and ShowToolBar
                // then falls back to centring the window.
                var temp = pos.Split(',');
                if (temp.Length > 1 && Double.TryParse(temp[0], out var x) && Double.TryParse(temp[1], out var y))
                {
                    ToolWindowPosition = new Point(x, y);
                }
            }
        }

        /// <summary>
        /// 删除线
        /// </summary>
        private void DeleteLine()
        {
            // The current chart function decides which graphics are deleted; afterwards the stored
            // selection is dropped so no later save or edit touches it.
            DrawlineManager.GetInstance().CurrentFunc.DeleteGraphics();
            _curGraphics = null;
            _weldalioWindow.Hide();
            AnchorPointValueWindow.GetInstance().HidePointValueWindow();
        }

        private void SaveGraphicsXmlAndProperty()
        {
            // Saves only when an edit happened and graphics are still held. Every held graphic is
            // marked Modified, the chart of the first one is saved to XML, and the new-line
            // defaults are written. Clearing the flag afterwards prevents the same edits from
            // being saved twice.
            if (_needSaveToFile && _curGraphics != null && _curGraphics.Count > 0)
            {
                foreach (GraphicsBase graphics in _curGraphics)
                {
                    graphics.Modified = true;
                }
                DrawlineCloudStorageManager.GetInstance().SaveDataToXml(_curGraphics[0].ChartFunction, true, true, true);
                NewLinePropertyManger.SaveNewLinePropertyFile();
                _needSaveToFile = false;
            }
        }

        /// <summary>
        /// 显示工具栏
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="chartFunction"></param>
        public void ShowToolBar(List<GraphicsBase> graphics, DrawLineChartFunction chartFunction, Window owner)
        {
            // An empty list only hides the window; the stored graphics, chart and dirty flag are
            // left as they are. The list itself must not be null.
            if (graphics.Count == 0)
            {
                _weldalioWindow.Hide();
            }
            else
            {

                // This is a reference comparison: passing a different list instance, even with the
                // same graphics, first saves pending edits of the previous selection.
                if (_curGraphics != graphics)
                {
                    SaveGraphicsXmlAndProperty();
                }
                // The selection is cleared and LocationChanged is unhooked while the window is
                // shown and moved, so the positioning below is not saved back as a user-chosen
                // offset.
                _curGraphics = null;
                _weldalioWindow.LocationChanged -= _weldalioWindow_LocationChanged;
                _drawlineHoverToolBar.SetIconsVisibility(graphics);
                if (_weldalioWindow.Visibility != Visibility.Visible)
                {
                    _weldalioWindow.Show();
                }

                var mousePos = ScreenHelper.GetDpiAdaptiveMousePoint();
                var rec = ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(mousePos);
                // The saved offset is used only when it lies strictly inside the working area
                // under the mouse; otherwise the window's top-left corner is put at that area's
                // centre. For a working area at 0,0 sized 1920x1040, an offset of 100,50 places
                // the window at 100,50. An offset of 0,0 or 2000,50 places it at 960,520.
                if (ToolWindowPosition.X > 0 && ToolWindowPosition.X < rec.Width
                    && ToolWindowPosition.Y > 0 && ToolWindowPosition.Y < rec.Height)
                {
                    _weldalioWindow.Left = rec.Left + ToolWindowPosition.X;
                    _weldalioWindow.Top = rec.Top + ToolWindowPosition.Y;
                }
                else
                {
                    _weldalioWindow.Left = rec.Left + rec.Width / 2;
                    _weldalioWindow.Top = rec.Top + rec.Height / 2;
                }


                // Ownership is only set when a new owner is given, so passing null keeps the
                // previous owner.
                if (owner != null && owner != _weldalioWindow.Owner)
                {
                    _weldalioWindow.Owner = owner;
                }
                _weldalioWindow.Activate();

                // The new selection and chart are stored only after positioning, and the
                // LocationChanged hook is restored so that later drags by the user update the
                // saved offset.
                _curGraphics = graphics;
                _chartFunction = chartFunction;
                _weldalioWindow.LocationChanged += _weldalioWindow_LocationChanged;
            }
           
        }

        public void HideToolBar()
        {
            // The chart reference is dropped even when the window is already hidden.
            // SaveGraphicsXmlAndProperty uses the first graphic's own chart, so it does not need
            // this field.
            _chartFunction = null;
            if (_weldalioWindow != null && _weldalioWindow.Visibility == Visibility.Visible)
            {
                // Saving happens before _curGraphics is cleared below, since the save reads the
                // held graphics. Clearing the owner detaches the toolbar from the chart window it
                // was shown for.
                SaveGraphicsXmlAndProperty();
                _weldalioWindow.Owner = null;
                _weldalioWindow.Hide();
                // Each property control's popup is closed so it does not stay on screen after its
                // toolbar is hidden.
                _drawlineHoverToolBar.ColorAndOpacityCtl.HidePopup();
                _drawlineHoverToolBar.MosaicColorAndOpacityCtl.HidePopup();
                _drawlineHoverToolBar.LineThicknessCtl.HidePopup();
                _drawlineHoverToolBar.LineTypeCtl.HidePopup();
                _drawlineHoverToolBar.FontColorSelectCtl.HidePopup();
                _drawlineHoverToolBar.FontSizeCtl.HidePopup();
                
            }
            // The selection is dropped in every case, so later edit events do nothing until
            // ShowToolBar stores a new one.
            _curGraphics = null;
        }
    }
}
