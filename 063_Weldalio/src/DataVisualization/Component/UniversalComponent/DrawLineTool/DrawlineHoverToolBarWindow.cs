/*
 * Runs a floating toolbar window that edits the drawing lines currently selected on a chart:
 * color, opacity, background, thickness, dash type, font color and size, lock state, settings and
 * delete. GetInstance creates the one instance lazily; it owns a borderless, transparent window
 * that hosts a DrawlineHoverToolBar. Each control event writes the new value to every graphic in
 * the current selection, refreshes the chart, sets a dirty flag and reports an action. ShowToolBar
 * stores the selection and places the window from a saved offset. HideToolBar, or switching to a
 * different selection, writes pending edits to storage through SaveGraphicsXmlAndProperty. Key
 * presses on the window are dispatched to undo, copy, hide, delete, lock, property and
 * continue-drawing actions on the manager's current chart function.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.DrawLineTool;
using Weldalio.Sdk;
using Weldalio.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Key = System.Windows.Input.Key;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public class DrawlineHoverToolBarWindow
    {
        #region -- fields --
        /// <summary>
        /// Hosting window, created once in the constructor and then only shown and hidden, never
        /// rebuilt.
        /// </summary>
        private WeldalioWindowHotKeyControl _weldalioWindow;
        /// <summary>
        /// Content of the window; its sub-controls raise the value-change and click events that the
        /// constructor wires to this class.
        /// </summary>
        private DrawlineHoverToolBar _drawlineHoverToolBar;
        /// <summary>
        /// Backing field for the lazily created single instance; HideToolBarEx reads it directly so
        /// that hiding never creates the window.
        /// </summary>
        private static DrawlineHoverToolBarWindow _drawlineHoverToolBarWindow;
        /// <summary>
        /// Graphics the toolbar currently edits. It is null while the toolbar is hidden.
        /// ShowToolBar compares it by reference to decide whether to flush the previous selection.
        /// </summary>
        private List<GraphicsBase> _curGraphics { get; set; }
        /// <summary>
        /// Chart function passed to ShowToolBar; lock and unlock refresh through it, and
        /// HideToolBar clears it.
        /// </summary>
        private DrawLineChartFunction _chartFunction;
        /// <summary>
        /// Dirty flag set by every edit handler and by lock and unlock; SaveGraphicsXmlAndProperty
        /// consumes it and resets it.
        /// </summary>
        private bool _needSaveToFile;
        /// <summary>
        /// Token source of the most recent SendActionDelay call; each new call cancels the previous
        /// one so that only the last report is sent.
        /// </summary>
        private CancellationTokenSource _lastCts;

        /// <summary>
        /// Offset of the window's top-left corner from the top-left of the screen working area.
        /// LoadConfigs loads it from config, and every move of the window updates it.
        /// </summary>
        private Point _toolWindowPosition;
        public Point ToolWindowPosition
        {
            get
            {
                return _toolWindowPosition;
            }
            set
            {
                _toolWindowPosition = value;
            }
        }
        private KeyEventHandler _BarKeyEventHandler;

        /// <summary>
        /// Hotkey-to-handler map; it starts as an empty dictionary.
        /// </summary>
        public Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> HotKeyGlobalHandleDic { get; set; } = new();

        #endregion

        #region -- constructors --

        /// <summary>
        /// Private so that instances come only from GetInstance. LoadConfigs runs before the first
        /// ShowToolBar, so the saved position is already available when the window is first placed.
        /// </summary>
        private DrawlineHoverToolBarWindow()
        {
            // No title, no resize, no taskbar entry, no window chrome and a transparent
            // background, so that only the toolbar content is visible and the window sizes itself
            // to it.
            _weldalioWindow = new WeldalioWindowHotKeyControl(false, false)
            {
                Title = "",
                SizeToContent = SizeToContent.WidthAndHeight,
                AllowsTransparency = true,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStyle = WindowStyle.None                
            };
            _weldalioWindow.HideCaptionBar();
            _drawlineHoverToolBar = new DrawlineHoverToolBar();
            _weldalioWindow.Content = _drawlineHoverToolBar;            
            _weldalioWindow.SetBorderBrushKey(BrushKeys.Transparent);

            LoadConfigs();

            // The drag strip is the only way to move the chromeless window; the moves it causes
            // raise LocationChanged, which persists the new offset.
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
            // Unlock is handled on MouseDown, like the other icon borders.
            _drawlineHoverToolBar.UnlockBorder.MouseDown += UnlockBorder_MouseUp;
            _drawlineHoverToolBar.DeleteBorder.MouseDown += DeleteIcon_MouseDown;

            // PreviewKeyDown reaches this window before its child controls do. The same dispatcher
            // is also exposed through BarKeyEventHandler, so a caller can route key events into
            // it.
            _weldalioWindow.PreviewKeyDown += OnBarPreviewKeyDown;
            BarKeyEventHandler = OnBarPreviewKeyDown;
        }

        public KeyEventHandler BarKeyEventHandler { get => _BarKeyEventHandler; set => _BarKeyEventHandler = value; }

        #endregion

        #region -- public methods --
        /// <summary>
        /// Does nothing if the instance was never created, so it never builds a window just to hide
        /// it.
        /// </summary>
        public static void HideToolBarEx()
        {
            if (_drawlineHoverToolBarWindow != null)
            {
                _drawlineHoverToolBarWindow.HideToolBar();
            }
        }
        /// <summary>
        /// The first call constructs the WPF window, so it must come from a thread that can own WPF
        /// windows.
        /// </summary>
        public static DrawlineHoverToolBarWindow GetInstance()
        {
            if (_drawlineHoverToolBarWindow == null)
            {
                _drawlineHoverToolBarWindow = new DrawlineHoverToolBarWindow();
            }

            return _drawlineHoverToolBarWindow;
        }

        #region 臨時快捷鍵
        /// <summary>
        /// HideToolBar runs first, so pending edits to the current selection are saved before the
        /// undo is applied.
        /// </summary>
        private void UndoDrawline(object sender, KeyEventArgs e)
        {
            HideToolBar();
            DrawlineManager.GetInstance().CurrentFunc?.UndoDrawlineOperation();
            e.Handled = true;
        }
        /// <summary>
        /// Unlike undo and hide, copy leaves the toolbar open on the current selection.
        /// </summary>
        private void CopyDrawline(object sender, KeyEventArgs e)
        {
            DrawlineManager.GetInstance().CurrentFunc?.CopyDrawline();
            e.Handled = true;
        }
        private void HideDrawline(object sender, KeyEventArgs e)
        {
            HideToolBar();
            DrawlineManager.GetInstance().CurrentFunc?.HideDrawline();
            e.Handled = true;
        }
        /// <summary>
        /// DeleteLine clears the selection and hides the window. The report then records that the
        /// delete came from a shortcut, separate from the toolbar's delete icon.
        /// </summary>
        private void DeleteDrawline(object sender, KeyEventArgs e)
        {
            DeleteLine();
            e.Handled = true;
            WeldalioBratenor.Current.SendActionNew(25203, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new[] { "个股", "图表", "画线", "delete" });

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
        /// Toggles continuous drawing by reading the manager's current state and passing its
        /// negation.
        /// </summary>
        private void SetDrawlineContinue(object sender, KeyEventArgs e)
        {
            DrawlineManager.GetInstance().SetDrawlineContinue(!DrawlineManager.GetInstance().IsContinueState);
            e.Handled = true;
        }

        /// <summary>
        /// Escape is matched before the fallback in OnBarPreviewKeyDown, so from that dispatcher it
        /// only marks the event handled and leaves both the toolbar and the selection as they are.
        /// </summary>
        private void EscExcute(object sender, KeyEventArgs e)
        {
            e.Handled = true;

        }
        /// <summary>
        /// A Ctrl key pressed alone keeps the toolbar open, so a Ctrl combination can follow it.
        /// Any other key hides the toolbar; Escape additionally deselects every graphic of the
        /// current chart function.
        /// </summary>
        private void UserControlKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                DrawlineManager.GetInstance().CurrentFunc.GraphicsList.ForEach(g => g.IsSelected = false);

            }
            if(e.Key != Key.LeftCtrl && e.Key!=Key.RightCtrl)
            {
                HideToolBar();
            }
        }
        #endregion
        /// <summary>
        /// Stores the position relative to the working area that contains the window's top-left
        /// corner. Example: Left 1500, Top 300 on a monitor whose working area starts at (1280, 0)
        /// gives an offset of (220, 300).
        /// </summary>
        private void _weldalioWindow_LocationChanged(object sender, EventArgs e)
        {
            var account = NewProtocol.CurrentToken.Info.Account;
            var path = AppDomain.CurrentDomain.BaseDirectory + "users\\" + account + "\\DrawLine_New\\config.ini";
            var rect = Weldalio.Util.ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(new System.Drawing.Point((int)_weldalioWindow.Left, (int)_weldalioWindow.Top));
            ToolWindowPosition = new Point(_weldalioWindow.Left - rect.Left, _weldalioWindow.Top - rect.Top);

            // The position is stored as Point.ToString() in the invariant culture, which LoadConfigs
            // splits on ',' and parses in the same culture.
            DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.DrawLineHoverToolWindowPosition.ToString(), ToolWindowPosition.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// DragMove throws unless the left button is actually down, so both the changed button and
        /// the live button state are checked.
        /// </summary>
        private void DragBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                _weldalioWindow.DragMove();
            }
        }

        /// <summary>
        /// Debounces reports. Each call cancels the previous token, then waits. Example with time
        /// 500 and calls at 0, 100 and 200 ms: the first two calls find their tokens cancelled
        /// after the wait, and only the third reports, at about 700 ms. The delay itself is not
        /// cancelled; cancelled calls still wait but then skip the report.
        /// </summary>
        private async Task SendActionDelay(int time, string property, string key)
        {
            //  确保只有最后一个token对应的任务执行
            _lastCts?.Cancel();
            var cts = new CancellationTokenSource();
            _lastCts = cts;

            await Task.Delay(time);
            if (!cts.Token.IsCancellationRequested)
            {
                WeldalioBratenor.Current.SendActionNew(25203, WeldalioBratenor.NoneKey,
                    WeldalioBratenor.LeftButtonDown,
                    new[] { "个股", "图表", "画笔设置栏", property, key });
            }
        }

        /// <summary>
        /// Template shared by the edit handlers below. For each selected graphic, it sets the
        /// property and refreshes that graphic's own chart function. If the graphic is flagged to
        /// apply its values to new lines, it also copies the property into the new-line defaults.
        /// It then marks the selection dirty and reports the change.
        /// </summary>
        private void ColorAndOpacityCtl_BrushKeyChangedEvent(Weldalio.UI.Controls.ColorAndOpacityButton arg1, string brushKey)
        {
            if (_curGraphics != null)
            {
                // needSave becomes true only when the list has at least one graphic. An empty list
                // leaves the dirty flag alone, but the report is still sent.
                bool needSave = false;
                foreach (var graph in _curGraphics)
                {
                    graph.LineBrushKey = brushKey;
                    graph.ChartFunction.RefreshDrawing();
                    needSave = true;

                    var isNew = NewLinePropertyManger.GetPropertyApplyNewLineValue(graph.ID);
                    if (isNew)
                    {
                        NewLinePropertyManger.SetNewLineProperty(graph, isNew);
                    }
                }
                if (needSave)
                {
                    _needSaveToFile = true;
                }
                WeldalioBratenor.Current.SendActionNew(25203, WeldalioBratenor.NoneKey,
                WeldalioBratenor.LeftButtonDown,
                new[] { "个股", "图表", "画笔设置栏", "颜色", brushKey });
            }
        }
        /// <summary>
        /// Opacity changes are reported through SendActionDelay with 500 ms, so a burst of changes
        /// yields one report carrying the last value. The value is formatted with the current
        /// culture.
        /// </summary>
        private void ColorAndOpacityCtl_OpacityChangedEvent(Weldalio.UI.Controls.ColorAndOpacityButton arg1, double opacity)
        {
            if (_curGraphics != null)
            {
                bool needSave = false;
                foreach (var graph in _curGraphics)
                {
                    graph.LineOpacity = opacity;
                    graph.ChartFunction.RefreshDrawing();
                    needSave = true;

                    var isNew = NewLinePropertyManger.GetPropertyApplyNewLineValue(graph.ID);
                    if (isNew)
                    {
                        NewLinePropertyManger.SetNewLineProperty(graph, isNew);
                    }
                }
                if (needSave)
                {
                    _needSaveToFile = true;
                }

                SendActionDelay(500, "颜色", opacity.ToString());
            }
        }

        /// <summary>
        /// For the three arrow-marker types, the line color also follows the new background color,
        /// so their outline matches the fill. Other graphics change only their background.
        /// </summary>
        private void MosaicColorAndOpacityCtl_BrushKeyChangedEvent(Weldalio.UI.Controls.MosaicColorAndOpacityButton arg1, string brushKey)
        {
            if (_curGraphics != null)
            {
                bool needSave = false;
                foreach (var graph in _curGraphics)
                {
                    graph.BackgroundBrushKey = brushKey;
                    if (graph is GraphicsArrowMarkDown || graph is GraphicsArrowMarker || graph is GraphicsArrowMarkUp)
                    {
                        graph.LineBrushKey = brushKey;
                    }

                    graph.ChartFunction.RefreshDrawing();
                    needSave = true;

                    var isNew = NewLinePropertyManger.GetPropertyApplyNewLineValue(graph.ID);
                    if (isNew)
                    {
                        NewLinePropertyManger.SetNewLineProperty(graph, isNew);
                    }
                }
                if (needSave)
                {
                    _needSaveToFile = true;
                }
                WeldalioBratenor.Current.SendActionNew(25203, WeldalioBratenor.NoneKey,
                WeldalioBratenor.LeftButtonDown,
                new[] { "个股", "图表", "画笔设置栏", "背景颜色", brushKey });
            }
        }

        /// <summary>
        /// Background opacity is reported under the same label as the background color, debounced
        /// the same way as line opacity.
        /// </summary>
        private void MosaicColorAndOpacityCtl_OpacityChangedEvent(Weldalio.UI.Controls.MosaicColorAndOpacityButton arg1, double opacity)
        {
            if (_curGraphics != null)
            {
                bool needSave = false;
                foreach (var graph in _curGraphics)
                {
                    graph.BackgroundOpacity = opacity;
                    graph.ChartFunction.RefreshDrawing();
                    needSave = true;

                    var isNew = NewLinePropertyManger.GetPropertyApplyNewLineValue(graph.ID);
                    if (isNew)
                    {
                        NewLinePropertyManger.SetNewLineProperty(graph, isNew);
                    }
                }
                if (needSave)
                {
                    _needSaveToFile = true;
                }

                SendActionDelay(500, "背景颜色", opacity.ToString());
            }
        }

        /// <summary>
        /// Thickness arrives as an integer and is reported as its decimal text.
        /// </summary>
        private void LineThicknessCtl_LineThicknessChangedEvent(Weldalio.UI.Controls.LineThicknessSelectButton arg1, int thickness)
        {
            if (_curGraphics != null)
            {
                bool needSave = false;
                foreach (var graph in _curGraphics)
                {
                    graph.LineThickness = thickness;
                    graph.ChartFunction.RefreshDrawing();
                    needSave = true;

                    var isNew = NewLinePropertyManger.GetPropertyApplyNewLineValue(graph.ID);
                    if (isNew)
                    {
                        NewLinePropertyManger.SetNewLineProperty(graph, isNew);
                    }
                }
                if (needSave)
                {
                    _needSaveToFile = true;
                }
                WeldalioBratenor.Current.SendActionNew(25203, WeldalioBratenor.NoneKey,
                WeldalioBratenor.LeftButtonDown,
                new[] { "个股", "图表", "画笔设置栏", "线宽", thickness.ToString() });
            }
        }

        /// <summary>
        /// Any dash type is applied to the graphics, but only types 0, 1 and 2 have a report label;
        /// other values change the graphics without sending a report.
        /// </summary>
        private void LineTypeCtl_LineTypeChangedEvent(Weldalio.UI.Controls.LineTypeSelectButton arg1, int lineType)
        {
            if (_curGraphics != null)
            {
                bool needSave = false;
                foreach (var graph in _curGraphics)
                {
                    graph.DashLineType = lineType;
                    graph.ChartFunction.RefreshDrawing();
                    needSave = true;

                    var isNew = NewLinePropertyManger.GetPropertyApplyNewLineValue(graph.ID);
                    if (isNew)
                    {
                        NewLinePropertyManger.SetNewLineProperty(graph, isNew);
                    }
                }
                if (needSave)
                {
                    _needSaveToFile = true;
                }

                if (lineType == 0)
                {
                    WeldalioBratenor.Current.SendActionNew(25203, WeldalioBratenor.NoneKey,
                WeldalioBratenor.LeftButtonDown,
                new[] { "个股", "图表", "画笔设置栏", "线型", "实线" });
                }
                else if (lineType == 1)
                {
                    WeldalioBratenor.Current.SendActionNew(25203, WeldalioBratenor.NoneKey,
                WeldalioBratenor.LeftButtonDown,
                new[] { "个股", "图表", "画笔设置栏", "线型", "虚线段" });
                }
                else if (lineType == 2)
                {
                    WeldalioBratenor.Current.SendActionNew(25203, WeldalioBratenor.NoneKey,
                WeldalioBratenor.LeftButtonDown,
                new[] { "个股", "图表", "画笔设置栏", "线型", "虚线点" });
                }
            }
        }

        /// <summary>
        /// Same pattern as the color handler, but it writes the text font brush key.
        /// </summary>
        private void FontColorSelectCtl_BrushKeyChangedEvent(Weldalio.UI.Controls.FontColorSelectButton arg1, string brushKey)
        {
            if (_curGraphics != null)
            {
                bool needSave = false;
                foreach (var graph in _curGraphics)
                {
                    graph.TextFontBrushKey = brushKey;
                    graph.ChartFunction.RefreshDrawing();
                    needSave = true;

                    var isNew = NewLinePropertyManger.GetPropertyApplyNewLineValue(graph.ID);
                    if (isNew)
                    {
                        NewLinePropertyManger.SetNewLineProperty(graph, isNew);
                    }
                }
                if (needSave)
                {
                    _needSaveToFile = true;
                }
                WeldalioBratenor.Current.SendActionNew(25203, WeldalioBratenor.NoneKey,
                WeldalioBratenor.LeftButtonDown,
                new[] { "个股", "图表", "画笔设置栏", "文字颜色", brushKey });
            }
        }
        /// <summary>
        /// Font size is a double, reported with current-culture formatting.
        /// </summary>
        private void FontSizeCtl_FontSizeChangedEvent(Weldalio.UI.Controls.FontSizeSelectButton arg1, double fontSize)
        {
            if (_curGraphics != null)
            {
                bool needSave = false;
                foreach (var graph in _curGraphics)
                {
                    graph.TextFontSize = fontSize;
                    graph.ChartFunction.RefreshDrawing();
                    needSave = true;

                    var isNew = NewLinePropertyManger.GetPropertyApplyNewLineValue(graph.ID);
                    if (isNew)
                    {
                        NewLinePropertyManger.SetNewLineProperty(graph, isNew);
                    }
                }
                if (needSave)
                {
                    _needSaveToFile = true;
                }
                WeldalioBratenor.Current.SendActionNew(25203, WeldalioBratenor.NoneKey,
                WeldalioBratenor.LeftButtonDown,
                new[] { "个股", "图表", "画笔设置栏", "字体大小", fontSize.ToString() });

            }
        }

        /// <summary>
        /// Hides the anchor-point value window first, then opens the property settings for the
        /// first selected graphic only.
        /// </summary>
        private void SettingBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            AnchorPointValueWindow.GetInstance().HidePointValueWindow();
            DrawlineManager.GetInstance().CurrentFunc.SetDrawlineProperty(_curGraphics.FirstOrDefault());

            WeldalioBratenor.Current.SendActionNew(25203, WeldalioBratenor.NoneKey,
        WeldalioBratenor.LeftButtonDown,
        new[] { "个股", "图表", "画笔设置栏", "设置" });
        }

        /// <summary>
        /// Locks every selected graphic and refreshes once through the stored chart function rather
        /// than per graphic. It then swaps the icons so that only unlock is offered. The
        /// anchor-point window is hidden as well.
        /// </summary>
        private void LockIcon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_curGraphics != null)
            {
                foreach (var graph in _curGraphics)
                {
                    graph.Locked = true;
                }
                _chartFunction.RefreshDrawing();
                _needSaveToFile = true;

                _drawlineHoverToolBar.LockBorder.Visibility = Visibility.Collapsed;
                _drawlineHoverToolBar.UnlockBorder.Visibility = Visibility.Visible;

                AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                WeldalioBratenor.Current.SendActionNew(25203, WeldalioBratenor.NoneKey,
            WeldalioBratenor.LeftButtonDown,
            new[] { "个股", "图表", "画笔设置栏", "锁定" });
            }
        }
        /// <summary>
        /// Mirror of lock: clears Locked, refreshes, marks the selection dirty and swaps the icons
        /// back. The anchor-point window is left as it is.
        /// </summary>
        private void UnlockBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_curGraphics != null)
            {
                foreach (var graph in _curGraphics)
                {
                    graph.Locked = false;
                }
                _chartFunction.RefreshDrawing();
                _needSaveToFile = true;

                _drawlineHoverToolBar.LockBorder.Visibility = Visibility.Visible;
                _drawlineHoverToolBar.UnlockBorder.Visibility = Visibility.Collapsed;
                WeldalioBratenor.Current.SendActionNew(25203, WeldalioBratenor.NoneKey,
            WeldalioBratenor.LeftButtonDown,
            new[] { "个股", "图表", "画笔设置栏", "解锁" });
            }
        }
        /// <summary>
        /// Icon counterpart of the Delete shortcut; it reports under the toolbar label instead of
        /// the shortcut label.
        /// </summary>
        private void DeleteIcon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DeleteLine();
            WeldalioBratenor.Current.SendActionNew(25203, WeldalioBratenor.NoneKey,
                WeldalioBratenor.LeftButtonDown,
                new[] { "个股", "图表", "画笔设置栏", "删除" });
        }
        /// <summary>
        /// Checks run in order and the first match wins. Delete and Ctrl+T both delete. Any key not
        /// listed falls through to UserControlKeyDown, which decides whether the toolbar hides.
        /// </summary>
        private void OnBarPreviewKeyDown(object o, KeyEventArgs e)
        {
            //用户绑定的快捷键生效
            if (e.IsKeyPack(Key.Z, ModifierKeys.Control))
            {
                UndoDrawline(o, e);
            }
            else if (e.IsKeyPack(Key.C, ModifierKeys.Control))
            {
                CopyDrawline(o, e);
            }
            else if (e.IsKeyPack(Key.Y, ModifierKeys.Control))
            {
                HideDrawline(o, e);
            }
            else if (e.Key == Key.Delete)
            {
                DeleteDrawline(o, e);
            }
            else if (e.IsKeyPack(Key.T, ModifierKeys.Control))
            {
                DeleteDrawline(o, e);
            }
            else if (e.IsKeyPack(Key.G, ModifierKeys.Control))
            {
                LockDrawline(o, e);
            }
            else if (e.IsKeyPack(Key.S, ModifierKeys.Control))
            {
                ShowDrawlineProperty(o, e);
            }
            else if (e.IsKeyPack(Key.O, ModifierKeys.Control))
            {
                SetDrawlineContinue(o, e);
            }
            else if (e.Key == Key.Escape)
            {
                EscExcute(o, e);
            }
            else
            {
                UserControlKeyDown(o, e);
            }
        }

        public void InitHotKeyHandleDic()
        {
        }



        #endregion

        #region -- private methods --
        /// <summary>
        /// Reads the offset saved as "x,y" in the invariant culture; for example, "220,300" becomes
        /// (220, 300). A missing value, fewer than two parts or an unparsable number leaves the
        /// offset at (0, 0). ShowToolBar treats (0, 0) as out of range and centers the window.
        /// </summary>
        private void LoadConfigs()
        {
            //加载工具窗口配置
            var hoverWindowPosition = DrawlineConfigSetting.GetInitProfile(DrawlineConfigNames.DrawLineHoverToolWindowPosition.ToString());
            if (!string.IsNullOrEmpty(hoverWindowPosition))
            {
                string[] position = hoverWindowPosition.Split(',');
                if (position.Length > 1 && double.TryParse(position[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double x) && double.TryParse(position[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double y))
                {
                    ToolWindowPosition = new Point(x, y);
                }
            }
        }

        /// <summary>
        /// Hides the window directly instead of calling HideToolBar, so SaveGraphicsXmlAndProperty
        /// and the popup closing are not run here. The cursor is reset to the arrow.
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
        ///  画线工具栏隐藏时会调用该功能，并将画线对象保存到本地XML文件
        /// </summary>
        private void SaveGraphicsXmlAndProperty()
        {
            // The flag is cleared before checking the list, so a dirty flag with an empty or null
            // selection is simply dropped. Every graphic is marked Modified, but the XML save uses
            // the chart function of the first graphic only.
            if (_needSaveToFile)
            {
                _needSaveToFile = false;
                if (_curGraphics != null && _curGraphics.Count > 0)
                {
                    foreach (var item in _curGraphics)
                        item.Modified = true;
                    if (_curGraphics[0].ChartFunction != null)
                    {
                        DrawlineCloudStorageManager.GetInstance().SaveDataToXml(_curGraphics[0].ChartFunction, true, true, true);
                        NewLinePropertyManger.SaveNewLinePropertyFile();
                    }



                }
            }

        }

        #endregion

        #region -- public methods --
        /// <summary>
        /// An empty list hides the window without flushing edits. A different list instance flushes
        /// the previous selection first. Passing the same instance again keeps its pending edits
        /// unsaved, so they carry over.
        /// </summary>
        public void ShowToolBar(List<GraphicsBase> graphics, DrawLineChartFunction chartFunction, Window owner)
        {
            if (graphics.Count == 0)
            {
                _weldalioWindow.Hide();
                return;
            }

            if (_curGraphics != graphics)
            {
                SaveGraphicsXmlAndProperty();
            }

            // The LocationChanged handler is detached while the window is positioned, so this
            // programmatic move does not overwrite the saved offset. It is re-attached at the end.
            _curGraphics = null;
            _weldalioWindow.LocationChanged -= _weldalioWindow_LocationChanged;

            // The toolbar shows only the icons that apply to the given graphics.
            _drawlineHoverToolBar.SetIconsVisibility(graphics);

            if (_weldalioWindow.Visibility != Visibility.Visible)
            {
                _weldalioWindow.Show();
            }

            // Uses the working area under the mouse. A saved offset is used only if it lies
            // strictly inside that area; otherwise the window's top-left goes to the area's
            // center. Example: a 1920 by 1040 area at (0, 0) with offset (220, 300) gives Left 220
            // and Top 300, while offset (0, 0) gives Left 960 and Top 520.
            var workingArea = ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(ScreenHelper.GetDpiAdaptiveMousePoint());
            if (ToolWindowPosition.X > 0 && ToolWindowPosition.X < workingArea.Width && ToolWindowPosition.Y > 0 && ToolWindowPosition.Y < workingArea.Height)
            {
                _weldalioWindow.Left = workingArea.Left + ToolWindowPosition.X;
                _weldalioWindow.Top = workingArea.Top + ToolWindowPosition.Y;
            }
            else
            {
                _weldalioWindow.Left = workingArea.Left + workingArea.Width / 2;
                _weldalioWindow.Top = workingArea.Top + workingArea.Height / 2;
            }
            _weldalioWindow.Activate();
            // The selection is stored only after positioning and activation, so no edit handler
            // sees it while the window is being placed.
            _curGraphics = graphics;
            _chartFunction = chartFunction;


            _weldalioWindow.LocationChanged += _weldalioWindow_LocationChanged;


        }

        /// <summary>
        /// Clears the chart function unconditionally. The flush happens only if the window is
        /// visible, so an already hidden toolbar keeps any dirty flag for later. The flush runs
        /// before the selection is cleared, because the save reads _curGraphics.
        /// </summary>
        public void HideToolBar()
        {



            _chartFunction = null;

            if (_weldalioWindow.Visibility == Visibility.Visible)
            {
                SaveGraphicsXmlAndProperty();
                _weldalioWindow.Hide();

                // Closes any open value popups, so none stays on screen after the window hides.
                _drawlineHoverToolBar.ColorAndOpacityCtl.HidePopup();
                _drawlineHoverToolBar.MosaicColorAndOpacityCtl.HidePopup();
                _drawlineHoverToolBar.LineThicknessCtl.HidePopup();
                _drawlineHoverToolBar.LineTypeCtl.HidePopup();
                _drawlineHoverToolBar.FontColorSelectCtl.HidePopup();
                _drawlineHoverToolBar.FontSizeCtl.HidePopup();
            }
            _curGraphics = null;
            // Unless the drawing state is fixed, each draw-line control's IsEndDrawAction is set
            // to whether the current chart function is in the Drawing state; a null manager or
            // chart function yields false.
            if (!DrawlineStateManager.GetInstance().IsFixed)
            {
                foreach (var drawlineControl in DrawlineManager.GetInstance().DrawLineControls)
                {
                    drawlineControl.IsEndDrawAction = DrawlineManager.GetInstance()?.CurrentFunc?.CurrentState == DrawLineState.Drawing;

                }

            }

        }

        #endregion

    }
}
