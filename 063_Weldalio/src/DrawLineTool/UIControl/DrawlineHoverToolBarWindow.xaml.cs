/*
 * Runs one floating toolbar window that edits the look of the drawn graphics selected on a chart,
 * and saves those edits. ShowToolBar takes a selection and its chart. It chooses which editing
 * controls to show from the graphics' IDs and places the window using an offset saved in the
 * config. Each edit handler first checks the selection with EnsureCurrentGraphicsValid. It then
 * writes one property onto every selected graphic, redraws, and calls MarkGraphicsChanged, which
 * raises a dirty flag and writes the chart's XML at once. A fuller save runs when the selection
 * changes or HideToolBar runs, and window moves are saved back to the config as the new offset.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Flight.Base;
using Weldalio.Bratenor;
using Weldalio.DataVisualization.Component.DrawLineTool;
using Weldalio.DataVisualization.Component.MeasurementTool;
using Weldalio.DrawLineTool.Graphics;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Jalsavan.Sdk;

namespace Weldalio.DrawLineTool.UIControl
{
    /// <summary>
    /// DrawlineHoverToolBarWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DrawlineHoverToolBarWindow
    {
        #region 成员变量、属性。

        /// <summary>
        /// The graphics being edited. It is null when no toolbar session is active, and it is also
        /// null while ShowToolBar is still setting up. It is assigned only at the very end of
        /// ShowToolBar.
        /// </summary>
        private List<GraphicsBase> _curGraphics;
        /// <summary>
        /// The chart that owns the current selection. HideToolBar clears it first, so any later
        /// validation fails and hides the toolbar instead of editing.
        /// </summary>
        private DrawLineChartFunction _chartFunction;
        /// <summary>
        /// Dirty flag that MarkGraphicsChanged sets. SyncGraphicsXmlAndProperty reads it but leaves
        /// it set. Only SaveGraphicsXmlAndProperty clears it, so one full save follows any number
        /// of edits.
        /// </summary>
        private bool _needSaveToFile;

        /// <summary>
        /// Gate for creating the window: until it is true, GetInstance returns null and callers
        /// must handle that.
        /// </summary>
        public static bool AllowInitialization { get; set; }

        /// <summary>
        /// The single window. It is reset to null only in Window_Closed, after which GetInstance
        /// may create a new one.
        /// </summary>
        private static DrawlineHoverToolBarWindow _instance;

        /// <summary>
        /// Offset of the window's top-left corner from the top-left of the working area it sits in.
        /// It is written to the config through Point.ToString, and LoadConfigs reads it back by
        /// splitting on a comma.
        /// </summary>
        public Point ToolWindowPosition { get; set; }

        #endregion

        #region 构造函数、析构函数

        /// <summary>
        /// Private so the window is only made through GetInstance. LoadConfigs runs after
        /// InitializeComponent, so the saved offset is ready before the first ShowToolBar places
        /// the window.
        /// </summary>
        private DrawlineHoverToolBarWindow()
        {
            InitializeComponent();
            LoadConfigs();
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// Creates the window lazily, and only when AllowInitialization is true. Otherwise it
        /// returns the existing window, or null if there is none.
        /// </summary>
        public static DrawlineHoverToolBarWindow GetInstance()
        {
            if (_instance == null && AllowInitialization)
            {
                _instance = new DrawlineHoverToolBarWindow();
            }
            return _instance;
        }

        #endregion

        #region UI事件

        /// <summary>
        /// Hover highlight: the sender is taken to be a Border and gets the F4 theme brush.
        /// MouseLeave puts back F3.
        /// </summary>
        private void Border_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            (sender as System.Windows.Controls.Border).Background = Theme.Brushes[BrushKeys.F4];
        }

        private void Border_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            (sender as System.Windows.Controls.Border).Background = Theme.Brushes[BrushKeys.F3];
        }

        /// <summary>
        /// Cancelling the close keeps this one window alive for reuse. It goes away from view
        /// through Hide in HideToolBar or DeleteLine instead.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// Drops the owner and the static reference, so a later GetInstance builds a fresh window
        /// when that is allowed.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Owner = null;
            _instance = null;
        }

        /// <summary>
        /// When the window becomes hidden by any path, it is detached from its owner window.
        /// ShowToolBar assigns an owner again on the next show.
        /// </summary>
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == false)
            {
                Owner = null;
            }
        }

        /// <summary>
        /// Window.DragMove throws unless the left mouse button is down, so both the changed button
        /// and the live button state are checked before dragging.
        /// </summary>
        private void DragBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Line color edit. The same steps repeat in every edit handler below: validate the
        /// selection, set the property on each graphic, pass the graphic to NewLinePropertyManger
        /// when its ID's flag is on, redraw once, mark changed and report the action. Validation
        /// passes only for a non-empty list, so beChanged is always true once the loop has run.
        /// </summary>
        private void ColorAndOpacityCtl_BrushKeyChangedEvent(Weldalio.CompositeControl.ColorAndOpacityButton arg1, string brushKey)
        {
            if (EnsureCurrentGraphicsValid())
            {
                var beChanged = false;
                foreach (var graphics in _curGraphics)
                {
                    graphics.LineBrushKey = brushKey;
                    beChanged = true;
                    // The flag is looked up per graphic ID. Only graphics whose ID has it set are
                    // handed to SetNewLineProperty after the edit.
                    var applyNewLine = NewLinePropertyManger.GetPropertyApplyNewLineValue(graphics.ID);
                    if (applyNewLine)
                    {
                        NewLinePropertyManger.SetNewLineProperty(graphics, applyNewLine);
                    }
                }

                // One redraw after the loop covers every graphic changed in it.
                _chartFunction.RefreshDrawing();

                if (beChanged)
                {
                    // Marking first writes the change to XML before the action is reported with
                    // its category and item labels.
                    MarkGraphicsChanged();
                    BratenorControl.SendActionInPage(ActionType.DomainAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "线条颜色", "修改");
                }
            }
        }

        /// <summary>
        /// Line opacity edit, with the same steps as the line color handler, writing LineOpacity.
        /// </summary>
        private void ColorAndOpacityCtl_OpacityChangedEvent(Weldalio.CompositeControl.ColorAndOpacityButton arg1, double opacity)
        {
            if (EnsureCurrentGraphicsValid())
            {
                var beChanged = false;
                foreach (var graphics in _curGraphics)
                {
                    graphics.LineOpacity = opacity;
                    beChanged = true;
                    var applyNewLine = NewLinePropertyManger.GetPropertyApplyNewLineValue(graphics.ID);
                    if (applyNewLine)
                    {
                        NewLinePropertyManger.SetNewLineProperty(graphics, applyNewLine);
                    }
                }

                _chartFunction.RefreshDrawing();

                if (beChanged)
                {
                    MarkGraphicsChanged();
                    BratenorControl.SendActionInPage(ActionType.DomainAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "线条透明度", "修改");
                }
            }
        }

        /// <summary>
        /// Background color edit. Besides BackgroundBrushKey, the three arrow marker types also get
        /// the same key as their line brush, so for them both keys end up equal.
        /// </summary>
        private void MosaicColorAndOpacityCtl_BrushKeyChangedEvent(Weldalio.CompositeControl.MosaicColorAndOpacityButton arg1, string brushKey)
        {
            if (EnsureCurrentGraphicsValid())
            {
                var beChanged = false;
                foreach (var graphics in _curGraphics)
                {
                    graphics.BackgroundBrushKey = brushKey;

                    // Only these three types are matched here; all other graphics keep their line
                    // brush unchanged.
                    if (graphics is GraphicsArrowMarkDown || graphics is GraphicsArrowMarker || graphics is GraphicsArrowMarkUp)
                    {
                        graphics.LineBrushKey = brushKey;
                    }

                    beChanged = true;

                    var applyNewLine = NewLinePropertyManger.GetPropertyApplyNewLineValue(graphics.ID);
                    if (applyNewLine)
                    {
                        NewLinePropertyManger.SetNewLineProperty(graphics, applyNewLine);
                    }
                }

                _chartFunction.RefreshDrawing();

                if (beChanged)
                {
                    MarkGraphicsChanged();
                    BratenorControl.SendActionInPage(ActionType.DomainAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "背景颜色", "修改");
                }
            }
        }

        /// <summary>
        /// Background opacity edit, with the same steps as above, writing BackgroundOpacity only
        /// (the line opacity of arrow markers is not touched).
        /// </summary>
        private void MosaicColorAndOpacityCtl_OpacityChangedEvent(Weldalio.CompositeControl.MosaicColorAndOpacityButton arg1, double opacity)
        {
            if (EnsureCurrentGraphicsValid())
            {
                var beChanged = false;
                foreach (var graphics in _curGraphics)
                {
                    graphics.BackgroundOpacity = opacity;
                    beChanged = true;

                    var applyNewLine = NewLinePropertyManger.GetPropertyApplyNewLineValue(graphics.ID);
                    if (applyNewLine)
                    {
                        NewLinePropertyManger.SetNewLineProperty(graphics, applyNewLine);
                    }
                }

                _chartFunction.RefreshDrawing();

                if (beChanged)
                {
                    MarkGraphicsChanged();
                    BratenorControl.SendActionInPage(ActionType.DomainAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "背景透明度", "修改");
                }
            }
        }

        /// <summary>
        /// Line thickness edit: the whole-number value from the selector is written to each
        /// graphic's LineThickness.
        /// </summary>
        private void LineThicknessCtl_LineThicknessChangedEvent(Weldalio.CompositeControl.LineThicknessSelectButton arg1, int thickness)
        {
            if (EnsureCurrentGraphicsValid())
            {
                var beChanged = false;
                foreach (var graphics in _curGraphics)
                {
                    graphics.LineThickness = thickness;
                    beChanged = true;
                    var applyNewLine = NewLinePropertyManger.GetPropertyApplyNewLineValue(graphics.ID);
                    if (applyNewLine)
                    {
                        NewLinePropertyManger.SetNewLineProperty(graphics, applyNewLine);
                    }
                }

                _chartFunction.RefreshDrawing();

                if (beChanged)
                {
                    MarkGraphicsChanged();
                    BratenorControl.SendActionInPage(ActionType.DomainAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "线条粗细", "修改");
                }
            }
        }

        /// <summary>
        /// Dash type edit: the selector's integer is written to DashLineType, and
        /// SetIconsVisibility reads it back the same way with an int cast.
        /// </summary>
        private void LineTypeCtl_LineTypeChangedEvent(Weldalio.CompositeControl.LineTypeSelectButton arg1, int lineType)
        {
            if (EnsureCurrentGraphicsValid())
            {
                var beChanged = false;
                foreach (var graphics in _curGraphics)
                {
                    graphics.DashLineType = lineType;
                    beChanged = true;
                    var applyNewLine = NewLinePropertyManger.GetPropertyApplyNewLineValue(graphics.ID);
                    if (applyNewLine)
                    {
                        NewLinePropertyManger.SetNewLineProperty(graphics, applyNewLine);
                    }
                }

                _chartFunction.RefreshDrawing();

                if (beChanged)
                {
                    MarkGraphicsChanged();
                    BratenorControl.SendActionInPage(ActionType.DomainAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "虚线类型", "修改");
                }
            }
        }

        /// <summary>
        /// Font color edit. The cast expects each graphic to be a GraphicsTextBase.
        /// SetIconsVisibility shows this control only when the selection's flags are just the text
        /// group.
        /// </summary>
        private void FontColorSelectCtl_BrushKeyChangedEvent(Weldalio.CompositeControl.FontColorSelectButton arg1, string brushKey)
        {
            if (EnsureCurrentGraphicsValid())
            {
                var beChanged = false;
                foreach (var graphics in _curGraphics)
                {
                    (graphics as GraphicsTextBase).TextFontBrushKey = brushKey;
                    beChanged = true;
                    var applyNewLine = NewLinePropertyManger.GetPropertyApplyNewLineValue(graphics.ID);
                    if (applyNewLine)
                    {
                        NewLinePropertyManger.SetNewLineProperty(graphics, applyNewLine);
                    }
                }

                _chartFunction.RefreshDrawing();

                if (beChanged)
                {
                    MarkGraphicsChanged();
                    BratenorControl.SendActionInPage(ActionType.DomainAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "文本颜色", "修改");
                }
            }
        }

        /// <summary>
        /// Font size edit. Unlike the other handlers, it redraws inside the loop through each
        /// graphic's own ChartFunction instead of once through _chartFunction.
        /// </summary>
        private void FontSizeCtl_FontSizeChangedEvent(Weldalio.CompositeControl.FontSizeSelectButton arg1, double fontSize)
        {
            if (EnsureCurrentGraphicsValid())
            {
                var beChanged = false;
                foreach (var graphics in _curGraphics)
                {
                    (graphics as GraphicsTextBase).TextFontSize = fontSize;
                    graphics.ChartFunction.RefreshDrawing();
                    beChanged = true;
                    var applyNewLine = NewLinePropertyManger.GetPropertyApplyNewLineValue(graphics.ID);
                    if (applyNewLine)
                    {
                        NewLinePropertyManger.SetNewLineProperty(graphics, applyNewLine);
                    }
                }

                if (beChanged)
                {
                    MarkGraphicsChanged();
                    BratenorControl.SendActionInPage(ActionType.DomainAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "字体大小", "修改");
                }
            }
        }

        /// <summary>
        /// Opens the property settings for the first selected graphic. SetIconsVisibility shows
        /// this button only when exactly one graphic is selected.
        /// </summary>
        private void SettingBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DrawlineManager.GetInstance().CurrentFunc.SetDrawlineProperty(_curGraphics.FirstOrDefault());
        }

        /// <summary>
        /// Locks every selected graphic. It then swaps the Lock button for Unlock and hides the
        /// anchor point value window.
        /// </summary>
        private void LockIcon_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (EnsureCurrentGraphicsValid())
            {
                foreach (var graphics in _curGraphics)
                {
                    graphics.Locked = true;
                }

                _chartFunction.RefreshDrawing();
                MarkGraphicsChanged();

                LockBorder.Visibility = Visibility.Collapsed;
                UnlockBorder.Visibility = Visibility.Visible;

                AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                BratenorControl.SendActionInPage(ActionType.DomainAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "锁定");
            }
        }

        /// <summary>
        /// Unlocks every selected graphic and swaps the buttons back. The anchor point value window
        /// is left as it is.
        /// </summary>
        private void UnlockBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (EnsureCurrentGraphicsValid())
            {
                foreach (var graphics in _curGraphics)
                {
                    graphics.Locked = false;
                }

                _chartFunction.RefreshDrawing();
                MarkGraphicsChanged();

                LockBorder.Visibility = Visibility.Visible;
                UnlockBorder.Visibility = Visibility.Collapsed;
                BratenorControl.SendActionInPage(ActionType.DomainAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "解锁");
            }
        }

        /// <summary>
        /// The action is reported even when DeleteLine returns early because the selection is no
        /// longer valid.
        /// </summary>
        private void DeleteIcon_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DeleteLine();
            BratenorControl.SendActionInPage(ActionType.DomainAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "删除");
        }

        /// <summary>
        /// Stores the position as an offset from the working area containing the window's top-left
        /// corner. Example: Left 2100, Top 150 on a monitor whose area starts at (1920, 0) gives
        /// (180, 150). Left and Top are truncated to int only to find that area.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            System.Drawing.Rectangle rectangle = ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(new System.Drawing.Point((int)Left, (int)Top));
            ToolWindowPosition = new Point(Left - rectangle.Left, Top - rectangle.Top);
            // Written to the config on every move. ShowToolBar detaches this handler while it
            // places the window itself.
            AppService.ConfigAccessor.SetProperty<DrawLineConfig, string>(s => s.Config.DrawLineHoverToolWindowPosition, ToolWindowPosition.ToString());
        }

        /// <summary>
        /// Every key is marked handled before it is examined, so the toolbar consumes all keys,
        /// including ones that match nothing below.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
            // Delete and Escape are checked before the hotkey lookup, so they act even if the
            // hotkey table maps them to something else.
            if (e.Key == Key.Delete)
            {
                DeleteLine();
                return;
            }
            if (e.Key == Key.Escape)
            {
                EscExcute();
                return;
            }

            // Maps the key event to a global hotkey. The cases below act on the current chart only
            // after the selection passes validation.
            HotkeyEnum val = HotKeyManager.GetGlobalHotkeyEnumByKeys(e);

            switch (val)
            {
                case HotkeyEnum.DrawLineCopy:
                    if (EnsureCurrentGraphicsValid())
                    {
                        _chartFunction.CopyDrawline();
                    }
                    break;
                case HotkeyEnum.DrawLineRevert:
                    if (EnsureCurrentGraphicsValid())
                    {
                        _chartFunction.UndoDrawlineOperation();
                    }
                    break;
                case HotkeyEnum.DrawLineHide:
                    if (EnsureCurrentGraphicsValid())
                    {
                        _chartFunction.HideDrawline();
                    }
                    break;
                case HotkeyEnum.DrawLineDelete:
                    DeleteLine();
                    break;
                case HotkeyEnum.DrawLineLock:
                    if (EnsureCurrentGraphicsValid())
                    {
                        _chartFunction.LockDrawline();
                    }
                    break;
                case HotkeyEnum.DrawLineProperty:
                    if (EnsureCurrentGraphicsValid())
                    {
                        _chartFunction.ShowDrawlineProperty();
                    }
                    break;
                case HotkeyEnum.DrawLineContinue:
                    // Toggles continuous drawing in the manager. This needs no valid selection.
                    DrawlineManager.GetInstance().SetDrawlineContinue(!DrawlineManager.GetInstance().IsContinueState);
                    break;
                case HotkeyEnum.OpenCloseMeasureTool:
                    // Flips the measure tool's checked state and reports it as on or off. This
                    // also works without a selection.
                    MeasureToolManager.GetInstance().MeasureBtnIsChecked = !MeasureToolManager.GetInstance().MeasureBtnIsChecked;
                    var tool = MeasureToolManager.GetInstance().MeasureBtnIsChecked ? "开启" : "关闭";
                    BratenorControl.SendActionInPage(ActionType.DomainAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "测量工具", tool);
                    break;
            }
        }

        #endregion

        #region 辅助方法

        /// <summary>
        /// Reads the saved offset as "x,y", for example "180,150" → (180, 150). An empty or
        /// unparsable value leaves the default (0, 0). ShowToolBar treats (0, 0) as out of range
        /// and centers the window.
        /// </summary>
        private void LoadConfigs()
        {
            var positionString = AppService.ConfigAccessor.GetProperty<DrawLineConfig, string>(s => s.Config.DrawLineHoverToolWindowPosition);
            if (!string.IsNullOrEmpty(positionString))
            {
                var positionStrings = positionString.Split(',');
                double x;
                double y;
                // At least two parts must parse; any parts after the second are ignored.
                if (positionStrings.Length >= 2 && double.TryParse(positionStrings[0], out x) && double.TryParse(positionStrings[1], out y))
                {
                    ToolWindowPosition = new Point(x, y);
                }
            }
        }

        /// <summary>
        /// Picks which editing controls appear for a selection, and fills them when one graphic is
        /// selected. One pass ORs a flag for each graphic's ID group into a single value, and that
        /// combined value then picks one layout.
        /// </summary>
        private void SetIconsVisibility(List<GraphicsBase> graphicsBases)
        {
            // Bit flags for the ID groups: 0b10, 0b100, 0b1000 (the text group) and 0b10000. IDs
            // not listed below add no bit.
            var value = 0;
            var hasUnlockedGraphics = false;
            foreach (var graphics in graphicsBases)
            {
                // Remember whether any graphic is still unlocked; this decides Lock versus Unlock
                // at the end.
                if (!graphics.Locked)
                {
                    hasUnlockedGraphics = true;
                }

                // Each listed ID sets its group's bit. Graphics of the same group add nothing new,
                // so two graphics from the first group still give 0b10.
                switch (graphics.ID)
                {
                    case 16:
                    case 26:
                    case 27:
                    case 36:
                    case 47:
                    case 48:
                    case 49:
                    case 54:
                    case 55:
                    case 56:
                    case 57:
                    case 58:
                    case 61:
                    case 62:
                    case 72:
                    case 82:
                    case 89:
                    case 92:
                    case 105:
                    case 106:
                    case 107:
                        value |= 0b00000010;
                        break;
                    case 18:
                    case 20:
                    case 70:
                    case 79:
                    case 83:
                    case 88:
                    case 97:
                    case 108:
                        value |= 0b00000100;
                        break;
                    case 21:
                    case 40:
                    case 67:
                    case 68:
                    case 103:
                        value |= 0b00001000;
                        break;
                    case 23:
                    case 39:
                    case 66:
                    case 81:
                    case 87:
                    case 93:
                        value |= 0b00010000;
                        break;
                }
            }
            // The combined value picks the layout. Example: one graphic from the first group plus
            // one from the second gives 0b110, the case showing line color, thickness and dash
            // type with the settings button hidden.
            switch (value)
            {
                case 0b00000010:
                    ColorAndOpacityCtl.Visibility = Visibility.Visible;
                    FontColorSelectCtl.Visibility = Visibility.Collapsed;
                    MosaicColorAndOpacityCtl.Visibility = Visibility.Collapsed;
                    LineThicknessCtl.Visibility = Visibility.Visible;
                    LineTypeCtl.Visibility = Visibility.Visible;
                    FontSizeCtl.Visibility = Visibility.Collapsed;
                    SettingBorder.Visibility = Visibility.Visible;

                    // For one graphic the controls show its own values, and an empty line brush
                    // key falls back to Red6. With several graphics, thickness and dash type are
                    // set to -1 instead of any one graphic's value.
                    if (graphicsBases.Count == 1)
                    {
                        var graphicsBase = graphicsBases[0];
                        if (!string.IsNullOrEmpty(graphicsBase.LineBrushKey))
                        {
                            ColorAndOpacityCtl.BrushKey = graphicsBase.LineBrushKey;
                        }
                        else
                        {
                            ColorAndOpacityCtl.BrushKey = BrushKeys.Red6;
                        }
                        ColorAndOpacityCtl.BrushOpacity = graphicsBase.LineOpacity;
                        LineThicknessCtl.LineThickness = (int)graphicsBase.LineThickness;
                        LineTypeCtl.LineType = (int)graphicsBase.DashLineType;
                    }
                    else
                    {
                        SettingBorder.Visibility = Visibility.Collapsed;
                        LineThicknessCtl.LineThickness = -1;
                        LineTypeCtl.LineType = -1;
                    }
                    break;
                case 0b00000100:
                    ColorAndOpacityCtl.Visibility = Visibility.Visible;
                    FontColorSelectCtl.Visibility = Visibility.Collapsed;
                    MosaicColorAndOpacityCtl.Visibility = Visibility.Visible;
                    LineThicknessCtl.Visibility = Visibility.Visible;
                    LineTypeCtl.Visibility = Visibility.Visible;
                    FontSizeCtl.Visibility = Visibility.Collapsed;
                    SettingBorder.Visibility = Visibility.Visible;

                    if (graphicsBases.Count == 1)
                    {
                        var graphicsBase = graphicsBases[0];
                        if (!string.IsNullOrEmpty(graphicsBase.LineBrushKey))
                        {
                            ColorAndOpacityCtl.BrushKey = graphicsBase.LineBrushKey;
                        }
                        else
                        {
                            ColorAndOpacityCtl.BrushKey = BrushKeys.Red6;
                        }
                        ColorAndOpacityCtl.BrushOpacity = graphicsBase.LineOpacity;

                        // The background key is copied only when it is non-empty; otherwise the
                        // control keeps its previous key, while the opacity is always copied.
                        if (!string.IsNullOrEmpty(graphicsBase.BackgroundBrushKey))
                        {
                            MosaicColorAndOpacityCtl.BrushKey = graphicsBase.BackgroundBrushKey;
                        }
                        MosaicColorAndOpacityCtl.ColorOpacity = graphicsBase.BackgroundOpacity;

                        LineThicknessCtl.LineThickness = (int)graphicsBase.LineThickness;
                        LineTypeCtl.LineType = (int)graphicsBase.DashLineType;
                    }
                    else
                    {
                        SettingBorder.Visibility = Visibility.Collapsed;
                        LineThicknessCtl.LineThickness = -1;
                        LineTypeCtl.LineType = -1;
                    }
                    break;
                case 0b00001000:
                    ColorAndOpacityCtl.Visibility = Visibility.Collapsed;
                    FontColorSelectCtl.Visibility = Visibility.Visible;
                    MosaicColorAndOpacityCtl.Visibility = Visibility.Visible;
                    LineThicknessCtl.Visibility = Visibility.Collapsed;
                    LineTypeCtl.Visibility = Visibility.Collapsed;
                    FontSizeCtl.Visibility = Visibility.Visible;
                    SettingBorder.Visibility = Visibility.Visible;

                    // Text group: font color, background and font size are shown in place of the
                    // line controls, and the casts expect text graphics.
                    if (graphicsBases.Count == 1)
                    {
                        var graphicsBase = graphicsBases[0];
                        // An empty font brush key leaves the font color control on its previous
                        // key; there is no fallback here.
                        if (!string.IsNullOrEmpty((graphicsBase as GraphicsTextBase).TextFontBrushKey))
                        {
                            FontColorSelectCtl.BrushKey = (graphicsBase as GraphicsTextBase).TextFontBrushKey;
                        }
                        if (!string.IsNullOrEmpty(graphicsBase.BackgroundBrushKey))
                        {
                            MosaicColorAndOpacityCtl.BrushKey = graphicsBase.BackgroundBrushKey;
                        }
                        MosaicColorAndOpacityCtl.ColorOpacity = graphicsBase.BackgroundOpacity;
                        FontSizeCtl.TextFontSize = (graphicsBase as GraphicsTextBase).TextFontSize;
                    }
                    else
                    {
                        SettingBorder.Visibility = Visibility.Collapsed;
                    }
                    break;
                // The fourth group alone, or mixed with the first or second: only line color and
                // thickness are shown. The settings button appears only for a single graphic whose
                // value is exactly 0b10000.
                case 0b00010000:
                case 0b00010010:
                case 0b00010100:
                case 0b00100010:
                case 0b00100100:
                case 0b00100110:
                case 0b00110000:
                case 0b00110010:
                case 0b00110100:
                    ColorAndOpacityCtl.Visibility = Visibility.Visible;
                    FontColorSelectCtl.Visibility = Visibility.Collapsed;
                    MosaicColorAndOpacityCtl.Visibility = Visibility.Collapsed;
                    LineThicknessCtl.Visibility = Visibility.Visible;
                    LineTypeCtl.Visibility = Visibility.Collapsed;
                    FontSizeCtl.Visibility = Visibility.Collapsed;
                    if ((value == 0b00010000) && graphicsBases.Count == 1)
                    {
                        SettingBorder.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        SettingBorder.Visibility = Visibility.Collapsed;
                    }
                    if (graphicsBases.Count == 1)
                    {
                        var graphicsBase = graphicsBases[0];
                        if (!string.IsNullOrEmpty(graphicsBase.LineBrushKey))
                        {
                            ColorAndOpacityCtl.BrushKey = graphicsBase.LineBrushKey;
                        }
                        else
                        {
                            ColorAndOpacityCtl.BrushKey = BrushKeys.Red6;
                        }
                        ColorAndOpacityCtl.BrushOpacity = graphicsBase.LineOpacity;
                        LineThicknessCtl.LineThickness = (int)graphicsBase.LineThickness;
                    }
                    else
                    {
                        LineThicknessCtl.LineThickness = -1;
                    }
                    break;
                // First and second groups mixed: line color, thickness and dash type are shown,
                // but background and settings are not.
                case 0b00000010 | 0b00000100:
                    ColorAndOpacityCtl.Visibility = Visibility.Visible;
                    FontColorSelectCtl.Visibility = Visibility.Collapsed;
                    MosaicColorAndOpacityCtl.Visibility = Visibility.Collapsed;
                    LineThicknessCtl.Visibility = Visibility.Visible;
                    LineTypeCtl.Visibility = Visibility.Visible;
                    FontSizeCtl.Visibility = Visibility.Collapsed;
                    SettingBorder.Visibility = Visibility.Collapsed;
                    if (graphicsBases.Count == 1)
                    {
                        var graphicsBase = graphicsBases[0];
                        if (!string.IsNullOrEmpty(graphicsBase.LineBrushKey))
                        {
                            ColorAndOpacityCtl.BrushKey = graphicsBase.LineBrushKey;
                        }
                        else
                        {
                            ColorAndOpacityCtl.BrushKey = BrushKeys.Red6;
                        }
                        ColorAndOpacityCtl.BrushOpacity = graphicsBase.LineOpacity;
                        LineThicknessCtl.LineThickness = (int)graphicsBase.LineThickness;
                        LineTypeCtl.LineType = (int)graphicsBase.DashLineType;
                    }
                    else
                    {
                        LineThicknessCtl.LineThickness = -1;
                        LineTypeCtl.LineType = -1;
                    }
                    break;
                // First, second and fourth groups together: line color and thickness are shown,
                // and dash type is hidden.
                case 0b00010 | 0b00100 | 0b10000:
                    ColorAndOpacityCtl.Visibility = Visibility.Visible;
                    FontColorSelectCtl.Visibility = Visibility.Collapsed;
                    MosaicColorAndOpacityCtl.Visibility = Visibility.Collapsed;
                    LineThicknessCtl.Visibility = Visibility.Visible;
                    LineTypeCtl.Visibility = Visibility.Collapsed;
                    FontSizeCtl.Visibility = Visibility.Collapsed;
                    SettingBorder.Visibility = Visibility.Collapsed;
                    if (graphicsBases.Count == 1)
                    {
                        var graphicsBase = graphicsBases[0];
                        if (!string.IsNullOrEmpty(graphicsBase.LineBrushKey))
                        {
                            ColorAndOpacityCtl.BrushKey = graphicsBase.LineBrushKey;
                        }
                        else
                        {
                            ColorAndOpacityCtl.BrushKey = BrushKeys.Red6;
                        }
                        ColorAndOpacityCtl.BrushOpacity = graphicsBase.LineOpacity;
                        LineThicknessCtl.LineThickness = (int)graphicsBase.LineThickness;
                    }
                    else
                    {
                        LineThicknessCtl.LineThickness = -1;
                    }
                    break;
                case 0b00100000:
                    ColorAndOpacityCtl.Visibility = Visibility.Visible;
                    FontColorSelectCtl.Visibility = Visibility.Collapsed;
                    MosaicColorAndOpacityCtl.Visibility = Visibility.Visible;
                    LineThicknessCtl.Visibility = Visibility.Visible;
                    LineTypeCtl.Visibility = Visibility.Collapsed;
                    FontSizeCtl.Visibility = Visibility.Collapsed;
                    SettingBorder.Visibility = Visibility.Visible;
                    if (graphicsBases.Count == 1)
                    {
                        var graphicsBase = graphicsBases[0];
                        if (!string.IsNullOrEmpty(graphicsBase.LineBrushKey))
                        {
                            ColorAndOpacityCtl.BrushKey = graphicsBase.LineBrushKey;
                        }
                        else
                        {
                            ColorAndOpacityCtl.BrushKey = BrushKeys.Red6;
                        }
                        ColorAndOpacityCtl.BrushOpacity = graphicsBase.LineOpacity;

                        LineThicknessCtl.LineThickness = (int)graphicsBase.LineThickness;

                        if (!string.IsNullOrEmpty(graphicsBase.BackgroundBrushKey))
                        {
                            MosaicColorAndOpacityCtl.BrushKey = graphicsBase.BackgroundBrushKey;
                        }
                        MosaicColorAndOpacityCtl.ColorOpacity = graphicsBase.BackgroundOpacity;
                    }
                    else
                    {
                        SettingBorder.Visibility = Visibility.Collapsed;
                        LineThicknessCtl.LineThickness = -1;
                    }
                    break;
                // Any other value hides every editing control. This includes 0 (no listed ID) and
                // the text group mixed with another group; Lock/Unlock and Delete are still shown
                // below.
                default:
                    ColorAndOpacityCtl.Visibility = Visibility.Collapsed;
                    FontColorSelectCtl.Visibility = Visibility.Collapsed;
                    MosaicColorAndOpacityCtl.Visibility = Visibility.Collapsed;
                    LineThicknessCtl.Visibility = Visibility.Collapsed;
                    LineTypeCtl.Visibility = Visibility.Collapsed;
                    FontSizeCtl.Visibility = Visibility.Collapsed;
                    SettingBorder.Visibility = Visibility.Collapsed;
                    break;
            }

            // Lock is offered if at least one graphic is unlocked. Unlock shows only when all are
            // locked, and also for an empty list.
            if (hasUnlockedGraphics)
            {
                LockBorder.Visibility = Visibility.Visible;
                UnlockBorder.Visibility = Visibility.Collapsed;
            }
            else
            {
                LockBorder.Visibility = Visibility.Collapsed;
                UnlockBorder.Visibility = Visibility.Visible;
            }
            // Delete is shown for every layout, including the default one.
            DeleteBorder.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Deletes the selection through the chart, then clears _curGraphics so later handlers do
        /// nothing. It hides with Hide, not HideToolBar, so no save runs here and _chartFunction
        /// stays set.
        /// </summary>
        private void DeleteLine()
        {
            if (!EnsureCurrentGraphicsValid())
            {
                return;
            }
            _chartFunction.DeleteGraphics(true);
            _curGraphics = null;
            Hide();
            AnchorPointValueWindow.GetInstance().HidePointValueWindow();
        }

        /// <summary>
        /// The flag is cleared before anything else. A second call does nothing until
        /// MarkGraphicsChanged sets the flag again. The selection is saved as it is, without the
        /// chart check, so a hide that has already cleared _chartFunction still saves. Only the
        /// first graphic's ChartFunction is used to save the whole selection.
        /// </summary>
        private void SaveGraphicsXmlAndProperty()
        {
            if (this._needSaveToFile)
            {
                this._needSaveToFile = false;
                if (this._curGraphics != null && this._curGraphics.Count > 0)
                {
                    foreach (var item in this._curGraphics)
                    {
                        item.Modified = true;
                    }

                    if (this._curGraphics[0].ChartFunction != null)
                    {
                        DrawlineCloudStorageManager.GetInstance().SaveDataToXml(this._curGraphics[0].ChartFunction, true, true, true);
                        NewLinePropertyManger.SaveNewLinePropertyFile();
                    }
                }
            }
        }

        /// <summary>
        /// Writes the chart's XML right after each edit, passing false as the last argument, where
        /// the full save passes true. It returns without writing unless the flag is set and the
        /// selection is non-empty, and it leaves the flag set.
        /// </summary>
        private void SyncGraphicsXmlAndProperty()
        {
            if (!_needSaveToFile || _curGraphics == null || _curGraphics.Count <= 0)
            {
                return;
            }

            foreach (var graphicsBase in _curGraphics)
            {
                graphicsBase.Modified = true;
            }

            if (_curGraphics[0].ChartFunction != null)
            {
                // The XML is written only through the first graphic's ChartFunction, and only when
                // that chart is not null. Modified is set again on every graphic after the write.
                DrawlineCloudStorageManager.GetInstance().SaveDataToXml(_curGraphics[0].ChartFunction, true, true, false);

                foreach (var graphicsBase in _curGraphics)
                {
                    graphicsBase.Modified = true;
                }
                NewLinePropertyManger.SaveNewLinePropertyFile();
            }
        }

        /// <summary>
        /// Sets the flag first; the Sync call returns at once without it. The full save then
        /// happens later, in HideToolBar or when ShowToolBar gets a different list.
        /// </summary>
        private void MarkGraphicsChanged()
        {
            _needSaveToFile = true;
            SyncGraphicsXmlAndProperty();
        }

        /// <summary>
        /// Escape hides the toolbar through HideToolBar, so pending edits are saved.
        /// </summary>
        private void EscExcute()
        {
            HideToolBar();
        }

        /// <summary>
        /// Returns false without side effects when there is no session. When the chart is missing
        /// or the list is empty, it hides the toolbar, which also saves, and returns false. The
        /// same happens for any graphic that is null, belongs to another chart, is no longer in the
        /// chart's GraphicsList, or is no longer selected.
        /// </summary>
        private bool EnsureCurrentGraphicsValid()
        {
            if (_curGraphics == null)
            {
                return false;
            }

            if (_chartFunction == null || _curGraphics.Count == 0)
            {
                HideToolBar();
                return false;
            }

            foreach (var graphics in _curGraphics)
            {
                if (graphics == null || graphics.ChartFunction != _chartFunction || !_chartFunction.GraphicsList.Contains(graphics) || !graphics.IsSelected)
                {
                    HideToolBar();
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region 公共方法


        /// <summary>
        /// An empty list only hides the window, with no save. A chart with IsAppliedLocalPlan false
        /// returns before any state changes. Otherwise the previous selection is saved when the
        /// list is a different instance, compared by reference, even if it holds the same graphics.
        /// </summary>
        public void ShowToolBar(List<GraphicsBase> graphics, DrawLineChartFunction chartFunction, System.Windows.Window owner)
        {
            if (graphics.Count == 0)
            {
                Hide();
                return;
            }
            if (chartFunction.IsAppliedLocalPlan == false)
            {
                return;
            }
            if (this._curGraphics != graphics)
            {
                SaveGraphicsXmlAndProperty();
            }
            // While _curGraphics is null, any edit handler that runs returns at once, so filling
            // the controls with the new values cannot write to graphics.
            _curGraphics = null;
            // Detached so the placement below is not saved back to the config as a user move; it
            // is attached again at the end.
            LocationChanged -= Window_LocationChanged;
            SetIconsVisibility(graphics);
            if (Visibility != Visibility.Visible)
            {
                Show();
            }

            System.Drawing.Point cursorPosition = ScreenHelper.GetDpiAdaptiveMousePoint();
            System.Drawing.Rectangle bounds = ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(cursorPosition);
            // The saved offset is used only when it lies strictly inside the working area under
            // the cursor. Otherwise the top-left corner goes to the area's center. Example: area
            // (0, 0, 1920, 1040) with offset (0, 0) gives Left 960, Top 520.
            if (ToolWindowPosition.X > 0 && ToolWindowPosition.X < bounds.Width && ToolWindowPosition.Y > 0 && ToolWindowPosition.Y < bounds.Height)
            {
                Left = bounds.Left + ToolWindowPosition.X;
                Top = bounds.Top + ToolWindowPosition.Y;
            }
            else
            {
                Left = bounds.Left + bounds.Width / 2;
                Top = bounds.Top + bounds.Height / 2;
            }

            // The owner is assigned only when one is passed and it differs, so a null owner keeps
            // the current one.
            if (owner != null && owner != Owner)
            {
                Owner = owner;
            }
            Activate();

            // The session state is stored only after the window is shown, placed and activated,
            // and then the location handler is attached again.
            _curGraphics = graphics;
            _chartFunction = chartFunction;
            LocationChanged += Window_LocationChanged;
        }

        /// <summary>
        /// _chartFunction is cleared first, so no edit handler acts on the chart any more. The
        /// save below does not check the chart, so pending edits are still saved.
        /// </summary>
        public void HideToolBar()
        {
            _chartFunction = null;
            if (this != null && Visibility == Visibility.Visible)
            {
                SaveGraphicsXmlAndProperty();
                Owner = null;
                Hide();
                // Each drop-down's popup is closed so none stays open once the toolbar is hidden.
                ColorAndOpacityCtl.HidePopup();
                MosaicColorAndOpacityCtl.HidePopup();
                LineThicknessCtl.HidePopup();
                LineTypeCtl.HidePopup();
                FontColorSelectCtl.HidePopup();
                FontSizeCtl.HidePopup();
            }
            // The selection is cleared even when the window was already hidden, so validation
            // later returns false with no further side effects.
            _curGraphics = null;
        }

        /// <summary>
        /// Hides only when the given chart is the one this toolbar is editing; calls for any other
        /// chart are ignored.
        /// </summary>
        public void HideToolBar(DrawLineChartFunction chartFunction)
        {
            if (this._chartFunction == chartFunction)
            {
                HideToolBar();
            }
        }

        #endregion
    }
}
