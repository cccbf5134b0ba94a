/*
 * Keeps one floating, borderless tool window that edits the style of the selected chart drawings,
 * saves their changes and routes hotkeys. ShowToolBar takes the selected graphics and their chart
 * function and places the window from a stored offset inside the work area. Each toolbar handler
 * writes one property onto every held graphic, redraws it, sets the dirty flag and reports a usage
 * action. SaveGraphicsXmlAndProperty clears that flag and writes the changes out when the
 * selection changes or the bar hides. Key presses on the window pass through OnBarPreviewKeyDown
 * to the current drawing function that DrawlineManager holds.
 */
using ToolSet = Weldalio.Measurablity.ToolSet;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.DrawLineLib.Graphics;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.Measurablity;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using HotKeyExecute = System.Windows.Input.KeyEventHandler;
using WeldalioWindowHotKeyControl = Weldalio.DataVisualization.Component.WeldalioWindowHotKeyControl;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// Single shared instance: the constructor is private, and GetInstance creates the object on
    /// its first call and returns the same object on every later call.
    /// </summary>
    public class DrawlineHoverToolBarWindow
    {
        private WeldalioWindowHotKeyControl _weldalioWindow;
        private DrawlineHoverToolBar _drawlineHoverToolBar;
        /// <summary>
        /// Stays null until GetInstance first runs, so HideToolBarEx does nothing before then.
        /// </summary>
        private static DrawlineHoverToolBarWindow _drawlineHoverToolBarWindow;
        /// <summary>
        /// Graphics being edited. It is null when no bar is shown, after a delete, and for the span
        /// of ShowToolBar, so every handler that checks for null ignores input in those states.
        /// </summary>
        private List<GraphicsBase> _curGraphics { get; set; }
        /// <summary>
        /// Set by ShowToolBar and cleared by HideToolBar. Lock and unlock use it to redraw.
        /// </summary>
        private IDrawLineChartFunction _chartFunction;
        /// <summary>
        /// Dirty flag. Every style, lock or unlock change sets it, and SaveGraphicsXmlAndProperty
        /// resets it, so a burst of edits leads to one save.
        /// </summary>
        private bool _needSaveToFile;

        
        /// <summary>
        /// Source of the newest delayed report. Each SendActionDelay call cancels it and replaces
        /// it.
        /// </summary>
        private CancellationTokenSource? _lastCts;

        /// <summary>
        /// Offset of the window's top-left corner from the top-left corner of its work area, not an
        /// absolute screen point. LoadConfigs fills it and each window move updates it.
        /// </summary>
        private Point _toolWindowPosition;
        public Point ToolWindowPosition
        {
            get { return this._toolWindowPosition; }
            set { this._toolWindowPosition = value; }

        }

        /// <summary>
        /// Builds a transparent window with no caption that sizes itself to the toolbar and does
        /// not appear in the taskbar. The window is created hidden; ShowToolBar shows it.
        /// </summary>
        private DrawlineHoverToolBarWindow()
        {
            _weldalioWindow = new WeldalioWindowHotKeyControl(false,false)
            {
                Title = "",
                SizeToContent = SizeToContent.WidthAndHeight,
                AllowsTransparency = true,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStyle = WindowStyle.None,
            };
            _weldalioWindow.HideCaptionBar();
            _drawlineHoverToolBar = new DrawlineHoverToolBar();
            _weldalioWindow.Content = _drawlineHoverToolBar;
            _weldalioWindow.SetBorderBrushKey(BrushKeys.Transparent);

            // Runs before any ShowToolBar call, so the first show already uses the saved offset.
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

            _drawlineHoverToolBar.SettingBorder.MouseDown += SettingBorder_MouseDown;
            _drawlineHoverToolBar.LockBorder.MouseDown += LockIcon_MouseDown;
            _drawlineHoverToolBar.UnlockBorder.MouseDown += UnlockBorder_MouseUp;
            _drawlineHoverToolBar.DeleteBorder.MouseDown += DeleteIcon_MouseDown;
            // The window's own subscription and the public property point to the same router.
            // Other code can forward key events through BarKeyEventHandler and get the same hotkey
            // handling.
            _weldalioWindow.PreviewKeyDown += OnBarPreviewKeyDown;
            this.BarKeyEventHandler = OnBarPreviewKeyDown;
        }

        /// <summary>
        /// Reassigning this property does not change the window's PreviewKeyDown subscription,
        /// which was made with the method directly.
        /// </summary>
        public HotKeyExecute BarKeyEventHandler { get; set; }

        /// <summary>
        /// Static helper for callers that need to close the bar without creating the window.
        /// </summary>
        public static void HideToolBarEx()
        {
            _drawlineHoverToolBarWindow?.HideToolBar();
        }

        public static DrawlineHoverToolBarWindow GetInstance()
        {
            if (_drawlineHoverToolBarWindow == null)
            {
                _drawlineHoverToolBarWindow = new DrawlineHoverToolBarWindow();
            }
            return _drawlineHoverToolBarWindow;
        }
      
        /// <summary>
        /// Hides the bar first, which saves any pending style edits, and then asks the current
        /// drawing function to undo. Setting Handled stops the key from travelling further.
        /// </summary>
        private void UndoDrawline(object sender, KeyEventArgs e)
        {
            HideToolBar();
            DrawlineManager.GetInstance().CurrentFunc?.UndoDrawlineOperation();
            e.Handled = true;
        }

        private void CopyDrawline(object sender, KeyEventArgs e)
        {
            DrawlineManager.GetInstance().CurrentFunc?.CopyDrawline();
            e.Handled = true;
        }

        /// <summary>
        /// Hides the bar, saving pending edits, before hiding the drawing.
        /// </summary>
        private void HideDrawline(object sender, KeyEventArgs e)
        {
            HideToolBar();
            DrawlineManager.GetInstance().CurrentFunc?.HideDrawline();
            e.Handled = true;
        }

        /// <summary>
        /// Same deletion as the toolbar's delete icon. The usage action is reported as keyboard
        /// input here, while the click path reports an empty device.
        /// </summary>
        private void DeleteDrawline(object sender, KeyEventArgs e)
        {
            this.DeleteLine();
            e.Handled = true;
            ToolSet.Current.BratenorControl?.AddAction(25203, BratenorInputDevice.KeyBoard, BratenorUserInput.Click, BratenorBuryingType.Empty, "个股", "图表", "画线", "delete");
        }

        private void LockDrawline(object sender, KeyEventArgs e)
        {
            DrawlineManager.GetInstance().CurrentFunc?.LockDrawline();
            e.Handled = true;
        }

        private void ShowDrawlineProperty(object sender, KeyEventArgs e)
        {
            DrawlineManager.GetInstance()?.CurrentFunc?.ShowDrawlineProperty();
            e.Handled = true;
        }

        /// <summary>
        /// Toggles the continuous-drawing state by reading the current state and passing its
        /// negation.
        /// </summary>
        private void SetDrawlineContinue(object sender, KeyEventArgs e)
        {
            DrawlineManager.GetInstance().SetDrawlineContinue(!DrawlineManager.GetInstance().IsContinueState);
            e.Handled = true;
        }

        /// <summary>
        /// Escape is consumed here. It neither hides the bar nor changes the selection.
        /// </summary>
        private void EscExcute(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Handles keys that no hotkey matched. A bare Ctrl press is skipped so that pressing Ctrl
        /// before a letter does not close the bar before the combination arrives. Any other key
        /// hides the bar and saves pending edits.
        /// </summary>
        private void UserControlKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Clears IsSelected on every graphic of the current drawing function.
                DrawlineManager.GetInstance().CurrentFunc.GraphicsList.ForEach(g => g.IsSelected = false);
            }
            if (e.Key != Key.LeftCtrl && e.Key != Key.RightCtrl)
            {
                HideToolBar();
            }
        }

        /// <summary>
        /// Turns the window's absolute position into an offset from the work area of the monitor
        /// that contains its top-left corner, stores it, and writes it to the config. Example: Left
        /// 2120 and Top 300 on a monitor whose work area starts at (1920,0) give (200,300), saved
        /// as "200,300".
        /// </summary>
        private void _weldalioWindow_LocationChanged(object sender, EventArgs e)
        {
            var account = DrawLineControler.Current.AccountStorage.Account;
            var iniFile = System.IO.Path.Combine(DrawLineControler.Current.AccountStorage.UserConfigDirectory, "config.ini");

            // The int casts drop fractions only for the monitor lookup; the stored offset keeps
            // the fractional values.
            var workAreaDpiAdaptive = ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(new System.Drawing.Point((int)_weldalioWindow.Left, (int)_weldalioWindow.Top));
            var left =  _weldalioWindow.Left- workAreaDpiAdaptive.Left;
            var top =  _weldalioWindow.Top - workAreaDpiAdaptive.Top;
            ToolWindowPosition = new Point(left, top);
            DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.DrawLineHoverToolWindowPosition.ToString(), ToolWindowPosition.ToString(CultureInfo.InvariantCulture));
        }

        private void DragBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button to be down, so the call is made only while it is
            // still pressed. Moving the window then raises LocationChanged, which saves the new
            // offset.
            if (e.ChangedButton == MouseButton.Left && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                _weldalioWindow.DragMove();
            }
        }

        /// <summary>
        /// Debounces a usage report. Each call cancels the previous source and waits the given
        /// number of milliseconds; only a call whose own source was not cancelled reports. Example:
        /// opacity set to 0.3, 0.5 and 0.7 within 500 ms leads to one report, for 0.7.
        /// </summary>
        private async Task SendActionDelay(int time, string property, string key)
        {
            this._lastCts?.Cancel();
            var cts = new CancellationTokenSource();
            this._lastCts = cts;
            await Task.Delay(time);
            // Checks the local source rather than the field, so a newer call's source cannot hide
            // this call's cancellation.
            if (!cts.Token.IsCancellationRequested)
            {
                ToolSet.Current.BratenorControl.AddAction(25203, BratenorInputDevice.Empty, BratenorUserInput.Empty,
                    BratenorBuryingType.Empty, "个股", "图表", "画笔设置栏", property, key);
            }
        }

        /// <summary>
        /// Writes the line brush key to each held graphic and redraws it through that graphic's own
        /// ChartFunction. When NewLinePropertyManger returns true for the graphic's ID, the graphic
        /// is also passed to SetNewLineProperty.
        /// </summary>
        private void ColorAndOpacityCtl_BrushKeyChangedEvent(ColorAndOpacityButton arg1, string brushKey)
        {
            if (_curGraphics != null)
            {
                bool modified = false;
                foreach (var g in _curGraphics)
                {
                    g.LineBrushKey = brushKey;
                    g.ChartFunction.RefreshDrawing();
                    modified = true;

                    var selectBasedNewLineProperty = NewLinePropertyManger.GetPropertyApplyNewLineValue(g.ID);
                    if (selectBasedNewLineProperty)
                    {
                        NewLinePropertyManger.SetNewLineProperty(g, selectBasedNewLineProperty);
                    }
                }
                // The flag becomes true as soon as the loop visits one graphic. An empty list
                // leaves the dirty flag unchanged, but the action is still reported.
                if (modified)
                {
                    _needSaveToFile = true;
                }

                // A colour pick fires once, so it is reported at once, unlike opacity.
                ToolSet.Current.BratenorControl?.AddAction(25203, BratenorInputDevice.Empty, BratenorUserInput.Empty,
                    BratenorBuryingType.Empty, "个股", "图表", "画笔设置栏", "颜色", brushKey);
            }
        }

        /// <summary>
        /// Same per-graphic steps as the colour handler, applied to line opacity.
        /// </summary>
        private void ColorAndOpacityCtl_OpacityChangedEvent(ColorAndOpacityButton arg1, double opacity)
        {
            if (_curGraphics != null)
            {
                bool modified = false;
                foreach (var g in _curGraphics)
                {
                    g.LineOpacity = opacity;
                    g.ChartFunction.RefreshDrawing();
                    modified = true;

                    var selectBasedNewLineProperty = NewLinePropertyManger.GetPropertyApplyNewLineValue(g.ID);
                    if (selectBasedNewLineProperty)
                    {
                        NewLinePropertyManger.SetNewLineProperty(g, selectBasedNewLineProperty);
                    }
                }
                if (modified)
                {
                    _needSaveToFile = true;
                }
                // Opacity can fire many times in a row, so the report goes through the debounce.
                // The task is not awaited and finishes after this handler returns.
                this.SendActionDelay(500, "颜色", opacity.ToString());
            }
        }

        /// <summary>
        /// Sets the background brush key on each graphic.
        /// </summary>
        private void MosaicColorAndOpacityCtl_BrushKeyChangedEvent(MosaicColorAndOpacityButton arg1, string brushKey)
        {
            if (_curGraphics != null)
            {
                bool modified = false;
                foreach (var g in _curGraphics)
                {
                    g.BackgroundBrushKey = brushKey;
                    // The arrow marker types also take the new key as their line brush, so their
                    // line colour follows the background colour.
                    if (g is GraphicsArrowMarkDown || g is GraphicsArrowMarker || g is GraphicsArrowMarkUp)
                    {
                        g.LineBrushKey = brushKey;
                    }
                    g.ChartFunction.RefreshDrawing();
                    modified = true;

                    var selectBasedNewLineProperty = NewLinePropertyManger.GetPropertyApplyNewLineValue(g.ID);
                    if (selectBasedNewLineProperty)
                    {
                        NewLinePropertyManger.SetNewLineProperty(g, selectBasedNewLineProperty);
                    }
                }

                if (modified)
                {
                    _needSaveToFile = true;
                }

                ToolSet.Current.BratenorControl?.AddAction(25203, BratenorInputDevice.Empty, BratenorUserInput.Empty,
                    BratenorBuryingType.Empty, "个股", "图表", "画笔设置栏", "背景颜色", brushKey);
            }
        }

        /// <summary>
        /// Background opacity uses the same per-graphic steps and a debounced report.
        /// </summary>
        private void MosaicColorAndOpacityCtl_OpacityChangedEvent(MosaicColorAndOpacityButton arg1, double opacity)
        {
            if (_curGraphics != null)
            {
                bool modified = false;
                foreach (var g in _curGraphics)
                {
                    g.BackgroundOpacity = opacity;
                    g.ChartFunction.RefreshDrawing();
                    modified = true;
                    var selectBasedNewLineProperty = NewLinePropertyManger.GetPropertyApplyNewLineValue(g.ID);
                    if (selectBasedNewLineProperty)
                    {
                        NewLinePropertyManger.SetNewLineProperty(g, selectBasedNewLineProperty);
                    }
                }

                if (modified)
                {
                    _needSaveToFile = true;
                }

                this.SendActionDelay(500, "背景颜色", opacity.ToString());
            }
        }

        /// <summary>
        /// Applies the line thickness to each graphic, then reports the value at once.
        /// </summary>
        private void LineThicknessCtl_LineThicknessChangedEvent(LineThicknessSelectButton arg1, int thickness)
        {
            if (_curGraphics != null)
            {
                bool modified = false;
                foreach (var g in _curGraphics)
                {
                    g.LineThickness = thickness;
                    g.ChartFunction.RefreshDrawing();
                    modified = true;

                    var selectBasedNewLineProperty = NewLinePropertyManger.GetPropertyApplyNewLineValue(g.ID);
                    if (selectBasedNewLineProperty)
                    {
                        NewLinePropertyManger.SetNewLineProperty(g, selectBasedNewLineProperty);
                    }
                }

                if (modified)
                {
                    _needSaveToFile = true;
                }

                ToolSet.Current.BratenorControl?.AddAction(25203, BratenorInputDevice.Empty, BratenorUserInput.Empty,
                    BratenorBuryingType.Empty, "个股", "图表", "画笔设置栏", "线宽", thickness.ToString());
            }
        }

        /// <summary>
        /// Applies the dash type to each graphic. Values 0, 1 and 2 each get a labelled report; any
        /// other value is still applied but not reported.
        /// </summary>
        private void LineTypeCtl_LineTypeChangedEvent(LineTypeSelectButton arg1, int lineType)
        {
            if (_curGraphics != null)
            {
                bool modified = false;
                foreach (var g in _curGraphics)
                {
                    g.DashLineType = lineType;
                    g.ChartFunction.RefreshDrawing();
                    modified = true;

                    var selectBasedNewLineProperty = NewLinePropertyManger.GetPropertyApplyNewLineValue(g.ID);
                    if (selectBasedNewLineProperty)
                    {
                        NewLinePropertyManger.SetNewLineProperty(g, selectBasedNewLineProperty);
                    }
                }

                if (modified)
                {
                    _needSaveToFile = true;
                }

                if (lineType == 0)
                {
                    ToolSet.Current.BratenorControl?.AddAction(25203, BratenorInputDevice.Empty, BratenorUserInput.Empty,
                        BratenorBuryingType.Empty, "个股", "图表", "画笔设置栏", "线型", "实线");
                }
                else if (lineType == 1)
                {
                    ToolSet.Current.BratenorControl?.AddAction(25203, BratenorInputDevice.Empty, BratenorUserInput.Empty,
                        BratenorBuryingType.Empty, "个股", "图表", "画笔设置栏", "线型", "虚线段");
                }
                else if (lineType == 2)
                {
                    ToolSet.Current.BratenorControl?.AddAction(25203, BratenorInputDevice.Empty, BratenorUserInput.Empty,
                        BratenorBuryingType.Empty, "个股", "图表", "画笔设置栏", "线型", "虚线点");
                }
            }
        }

        /// <summary>
        /// Applies the text brush key to each graphic and reports it.
        /// </summary>
        private void FontColorSelectCtl_BrushKeyChangedEvent(FontColorSelectButton arg1, string brushKey)
        {
            if (_curGraphics != null)
            {
                bool modified = false;
                foreach (var g in _curGraphics)
                {
                    g.TextFontBrushKey = brushKey;
                    g.ChartFunction.RefreshDrawing();
                    modified = true;

                    var selectBasedNewLineProperty = NewLinePropertyManger.GetPropertyApplyNewLineValue(g.ID);
                    if (selectBasedNewLineProperty)
                    {
                        NewLinePropertyManger.SetNewLineProperty(g, selectBasedNewLineProperty);
                    }
                }

                if (modified)
                {
                    _needSaveToFile = true;
                }

                ToolSet.Current.BratenorControl?.AddAction(25203, BratenorInputDevice.Empty, BratenorUserInput.Empty,
                    BratenorBuryingType.Empty, "个股", "图表", "画笔设置栏", "文字颜色", brushKey);
            }
        }

        /// <summary>
        /// Applies the text font size to each graphic and reports it.
        /// </summary>
        private void FontSizeCtl_FontSizeChangedEvent(FontSizeSelectButton arg1, double fontSize)
        {
            if (_curGraphics != null)
            {
                bool modified = false;
                foreach (var g in _curGraphics)
                {
                    g.TextFontSize = fontSize;
                    g.ChartFunction.RefreshDrawing();
                    modified = true;
                    var selectBasedNewLineProperty = NewLinePropertyManger.GetPropertyApplyNewLineValue(g.ID);
                    if (selectBasedNewLineProperty)
                    {
                        NewLinePropertyManger.SetNewLineProperty(g, selectBasedNewLineProperty);
                    }
                }

                if (modified)
                {
                    _needSaveToFile = true;
                }

                ToolSet.Current.BratenorControl?.AddAction(25203, BratenorInputDevice.Empty, BratenorUserInput.Empty,
                    BratenorBuryingType.Empty, "个股", "图表", "画笔设置栏", "字体大小", fontSize.ToString());
            }
        }

        /// <summary>
        /// Closes the anchor-point value window, then opens property editing for the first held
        /// graphic. FirstOrDefault passes null when the list is empty.
        /// </summary>
        private void SettingBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            AnchorPointValueWindow.GetInstance().HidePointValueWindow();
            DrawlineManager.GetInstance().CurrentFunc.SetDrawlineProperty(_curGraphics.FirstOrDefault());
            ToolSet.Current.BratenorControl?.AddAction(25203, BratenorInputDevice.Empty, BratenorUserInput.Empty, BratenorBuryingType.Empty, "个股", "图表", "画笔设置栏", "设置");
        }

        /// <summary>
        /// Locks every held graphic, redraws through the stored chart function and swaps the lock
        /// icon for the unlock icon. It also closes the anchor-point value window.
        /// </summary>
        private void LockIcon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_curGraphics != null)
            {
                foreach (var g in _curGraphics)
                {
                    g.Locked = true;
                }

                _chartFunction.RefreshDrawing();
                _needSaveToFile = true;
                _drawlineHoverToolBar.LockBorder.Visibility = Visibility.Collapsed;
                _drawlineHoverToolBar.UnlockBorder.Visibility = Visibility.Visible;
                AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                ToolSet.Current.BratenorControl?.AddAction(25203, BratenorInputDevice.Empty, BratenorUserInput.Empty, BratenorBuryingType.Empty, "个股", "图表", "画笔设置栏", "锁定");
            }

        }

        /// <summary>
        /// Reverses the lock handler: it clears Locked, redraws, swaps the icons back and marks the
        /// set dirty. The anchor-point value window is left alone.
        /// </summary>
        private void UnlockBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_curGraphics != null)
            {
                foreach (var g in _curGraphics)
                {
                    g.Locked = false;
                }

                _chartFunction.RefreshDrawing();
                _needSaveToFile = true;
                _drawlineHoverToolBar.LockBorder.Visibility = Visibility.Visible;
                _drawlineHoverToolBar.UnlockBorder.Visibility = Visibility.Collapsed;
                ToolSet.Current.BratenorControl?.AddAction(25203, BratenorInputDevice.Empty, BratenorUserInput.Empty, BratenorBuryingType.Empty, "个股", "图表", "画笔设置栏", "解锁");
            }

        }

        /// <summary>
        /// Deletes through the same path as the Delete key, then reports the click.
        /// </summary>
        private void DeleteIcon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DeleteLine();
            ToolSet.Current.BratenorControl?.AddAction(25203, BratenorInputDevice.Empty, BratenorUserInput.Empty, BratenorBuryingType.Empty, "个股", "图表", "画笔设置栏", "删除");
        }

        /// <summary>
        /// Tests the hotkeys in order, and the first match handles the key and returns. Both Delete
        /// and Ctrl+T delete. Keys that match nothing, including Ctrl by itself, fall through to
        /// UserControlKeyDown.
        /// </summary>
        private void OnBarPreviewKeyDown(object o, KeyEventArgs e)
        {
            //处理热键
            if (e.IsKeyPack(Key.Z, ModifierKeys.Control))
            {
                UndoDrawline(o, e);
                return;
            }
            if (e.IsKeyPack(Key.C, ModifierKeys.Control))
            {
                CopyDrawline(o, e);
                return;
            }
            if (e.IsKeyPack(Key.Y, ModifierKeys.Control))
            {
                HideDrawline(o, e);
                return;
            }
            if (e.Key == Key.Delete)
            {
                DeleteDrawline(o, e);
                return;
            }
            if (e.IsKeyPack(Key.T, ModifierKeys.Control))
            {
                DeleteDrawline(o, e);
                return;
            }
            if (e.IsKeyPack(Key.G, ModifierKeys.Control))
            {
                LockDrawline(o, e);
                return;
            }
            if (e.IsKeyPack(Key.S, ModifierKeys.Control))
            {
                ShowDrawlineProperty(o, e);
                return;
            }
            if (e.IsKeyPack(Key.O, ModifierKeys.Control))
            {
                SetDrawlineContinue(o, e);
                return;
            }
            if (e.Key == Key.Escape)
            {
                EscExcute(o, e);
                return;
            }
            UserControlKeyDown(o, e);
        }

        public void InitHotKeyHandleDic()
        {
        }

        /// <summary>
        /// Parses the saved "x,y" string with the invariant culture. It needs at least two parts,
        /// and both must parse. Example: "200,300" gives (200,300), while "abc" or "5" leaves the
        /// default (0,0), which ShowToolBar treats as out of range.
        /// </summary>
        private void LoadConfigs()
        {
            var toolWindowPosition = DrawlineConfigSetting.GetInitProfile(DrawlineConfigNames.DrawLineHoverToolWindowPosition.ToString());
            if (!string.IsNullOrEmpty(toolWindowPosition))
            {
                var positions = toolWindowPosition.Split(',');
                if (positions.Length > 1 && double.TryParse(positions[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var left) && double.TryParse(positions[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var top))
                {
                    ToolWindowPosition = new Point(left , top ); 
                }
            }
        }

        /// <summary>
        /// Deletes through the current drawing function and then hides the window directly instead
        /// of through HideToolBar. Because _curGraphics is set to null first, a later
        /// SaveGraphicsXmlAndProperty finds nothing to write for the deleted graphics. The cursor
        /// is reset to the arrow.
        /// </summary>
        private void DeleteLine()
        {
            DrawlineManager.GetInstance().CurrentFunc.DeleteGraphics(true);
            _curGraphics = null;
            _weldalioWindow.Hide();
            AnchorPointValueWindow.GetInstance().HidePointValueWindow();
            DrawlineManager.GetInstance().CurrentFunc.SetCursor(Cursors.Arrow);
        }

        /// <summary>
        /// Consumes the dirty flag before checking the list, so the flag is reset even when there
        /// is nothing to save. Each graphic is marked Modified, and the first graphic's
        /// ChartFunction is saved to XML for the whole set, followed by the new-line property file.
        /// </summary>
        private void SaveGraphicsXmlAndProperty()
        {
            if (_needSaveToFile)
            {
                _needSaveToFile = false;
                if (_curGraphics != null && _curGraphics.Count > 0)
                {
                    foreach (var g in _curGraphics)
                    {
                        g.Modified = true;
                    }
                    if (_curGraphics[0].ChartFunction != null)
                    {
                        DrawlineCloudStorageManager.GetInstance().SaveDataToXml(_curGraphics[0].ChartFunction, true, true, true);
                        NewLinePropertyManger.SaveNewLinePropertyFile();
                    }
                }
            }
        }

        /// <summary>
        /// An empty list only hides the window; it does not save and does not clear the held
        /// graphics.
        /// </summary>
        public void ShowToolBar(List<GraphicsBase> graphics, IDrawLineChartFunction chartFunction, Window owner)
        {
            if (graphics.Count == 0)
            {
                _weldalioWindow.Hide();
                return;
            }

            // Compares list references, not contents. A different list first saves the pending
            // edits of the old one, while passing the same list again lets its edits keep adding
            // up.
            if (_curGraphics != graphics)
            {
                SaveGraphicsXmlAndProperty();
            }

            // Clears the held graphics and unhooks LocationChanged while the window is shown and
            // placed. This stops the code's own positioning from being saved as a user drag; both
            // are restored at the end.
            _curGraphics = null;
            _weldalioWindow.LocationChanged -= _weldalioWindow_LocationChanged;
            _drawlineHoverToolBar.SetIconsVisibility(graphics);
            if (_weldalioWindow.Visibility != Visibility.Visible)
            {
                _weldalioWindow.Show();
            }
            // Uses the work area of the monitor under the mouse. The stored offset is used only if
            // it lies strictly inside that area; otherwise the window's top-left corner goes to
            // the centre. Example: for a 1920x1040 area at (0,0), (200,300) gives (200,300), while
            // (0,0) or (2500,10) gives (960,520).
            var workAreaDpiAdaptive = ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(ScreenHelper.GetDpiAdaptiveMousePoint());
            if (ToolWindowPosition.X > 0 && ToolWindowPosition.X < workAreaDpiAdaptive.Width && ToolWindowPosition.Y > 0 && ToolWindowPosition.Y < workAreaDpiAdaptive.Height)
            {
                _weldalioWindow.Left = workAreaDpiAdaptive.Left + ToolWindowPosition.X;
                _weldalioWindow.Top = workAreaDpiAdaptive.Top + ToolWindowPosition.Y;
            }
            else
            {

                _weldalioWindow.Left = workAreaDpiAdaptive.Left + workAreaDpiAdaptive.Width / 2;
                _weldalioWindow.Top = workAreaDpiAdaptive.Top + workAreaDpiAdaptive.Height / 2;
            }
            // Activates the window so that its PreviewKeyDown receives the hotkeys.
            _weldalioWindow.Activate();
            _curGraphics = graphics;
            _chartFunction = chartFunction;
            _weldalioWindow.LocationChanged += _weldalioWindow_LocationChanged;
        }

        /// <summary>
        /// Clears the chart function even when the bar is already hidden. Only a visible bar saves
        /// pending edits, hides, and closes every control popup.
        /// </summary>
        public void HideToolBar()
        {
            _chartFunction = null;
            if (_weldalioWindow.Visibility == Visibility.Visible)
            {
                SaveGraphicsXmlAndProperty();
                _weldalioWindow.Hide();
                _drawlineHoverToolBar.ColorAndOpacityCtl.HidePopup();
                _drawlineHoverToolBar.MosaicColorAndOpacityCtl.HidePopup();
                _drawlineHoverToolBar.LineThicknessCtl.HidePopup();
                _drawlineHoverToolBar.LineTypeCtl.HidePopup();
                _drawlineHoverToolBar.FontColorSelectCtl.HidePopup();
                _drawlineHoverToolBar.FontSizeCtl.HidePopup();
            }

            //结束绘制
            _curGraphics = null;
            // Unless the drawing state is fixed, each draw control's IsEndDrawAction is set to
            // whether the current function is still in the Drawing state. A missing manager or
            // function gives false.
            if (!DrawlineStateManager.GetInstance().IsFixed)
            {
                foreach (var drawLineControl in DrawlineManager.GetInstance().DrawLineControls)
                {
                    drawLineControl.IsEndDrawAction = DrawlineManager.GetInstance()?.CurrentFunc?.CurrentState == DrawLineState.Drawing;
                }
            }
        }
    }
}
