/*
 * A hover toolbar that shows only the property editors that suit the current selection of
 * graphics. SetIconsVisibility folds each graphic's ID into a bit mask: 2 for line with dash type,
 * 4 for line with background, 8 for text, and 16 for line without dash type. It then switches on
 * the combined mask to choose which editors are visible. With exactly one graphic selected, it
 * copies that graphic's values into the visible editors; with several, it writes -1 into the
 * thickness and dash-type pickers. Lock and unlock buttons swap according to the selection's lock
 * states, and the delete button stays visible. Border hover colours come from theme brushes F3 and
 * F4, and theme changes are passed on to four child editors.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.DrawLineLib.Graphics;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.DrawLineLib
{
  /// <summary>
  /// DrawlineHoverToolBar.xaml 的交互逻辑
  /// </summary>
  public partial class DrawlineHoverToolBar : UserControl, INewThemeColorChangedInterface
  {
     public DrawlineHoverToolBar()
     {
            InitializeComponent();
     }

     /// <summary>
     /// The hover highlight assumes the sender is a Border. The handler sets brush F4 on enter, and
     /// MouseLeave restores F3.
     /// </summary>
     private void Border_MouseEnter(object sender, MouseEventArgs e)
     {
            (sender as Border).Background = Theme.Brushes[BrushKeys.F4];
     }

     private void Border_MouseLeave(object sender, MouseEventArgs e)
     {
            (sender as Border).Background = Theme.Brushes[BrushKeys.F3];
     }

     /// <summary>
     /// Only these four editors are refreshed on a theme change. LineThicknessCtl and LineTypeCtl
     /// get no RefreshUI call here.
     /// </summary>
     public void HandleThemeColorChanged()
     {
            ColorAndOpacityCtl.RefreshUI();
            FontColorSelectCtl.RefreshUI();
            FontSizeCtl.RefreshUI();
            MosaicColorAndOpacityCtl.RefreshUI();
     }

     /// <summary>
     /// The bit mask is built from the graphics' IDs alone. An empty list, or a list whose IDs are
     /// all unlisted, leaves state at 0 and falls to the default case, which hides every editor.
     /// </summary>
     public void SetIconsVisibility(List<GraphicsBase> graphicsBases)
     {
            // 2:线条颜色、线条粗细、线条虚实类型
            // 4:背景颜色、线条颜色、线条颜色粗细、线条虚实类型
            // 8:字体颜色、字体大小
            // 16:线条颜色、线条粗细
            // 22:线条颜色、线条粗细
            // 32:线条颜色、背景颜色、线条颜色粗细
            int state = 0;

            // lockState becomes true if at least one graphic is unlocked. The unlock button
            // appears only when every graphic is locked, or when the list is empty.
            bool lockState = false;
            foreach (GraphicsBase graphics in graphicsBases)
            {
                if (!graphics.Locked)
                {
                    lockState = true;
                }

                // OR-ing bits means that repeated graphics of one group add nothing. For example,
                // three graphics with ID 16 still give state 2. An ID that matches no case leaves
                // state unchanged.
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
                        // 2:线条颜色、线条粗细、线条虚实类型
                        state = state | 2;
                        break;

                    case 18:
                    case 20:
                    case 70:
                    case 79:
                    case 83:
                    case 88:
                    case 97:
                    case 108:
                        // 4:背景颜色、线条颜色、线条颜色粗细、线条虚实类型
                        state = state | 4;
                        break;

                    case 21:
                    case 40:
                    case 67:
                    case 68:
                    case 103:
                        // 8:字体颜色、字体大小
                        state = state | 8;
                        break;

                    case 23:
                    case 39:
                    case 66:
                    case 81:
                    case 87:
                    case 93:
                        // 16:线条颜色、线条粗细
                        state = state | 16;
                        break;
                }
            }

            // Mixed selections produce combined masks. For example, IDs 16 and 23 give 2|16 = 18,
            // which is handled by the thickness-and-colour group below. A combination not listed
            // here, such as text plus line (2|8 = 10), falls to the default case and hides every
            // editor.
            switch (state)
            {
                // Line colour, thickness and dash-type editors are shown; the text and background
                // editors are hidden.
                case 2: // 2:线条颜色、线条粗细、线条虚实类型
                    ColorAndOpacityCtl.Visibility = Visibility.Visible;
                    FontColorSelectCtl.Visibility = Visibility.Collapsed;
                    MosaicColorAndOpacityCtl.Visibility = Visibility.Collapsed;
                    LineThicknessCtl.Visibility = Visibility.Visible;
                    LineTypeCtl.Visibility = Visibility.Visible;
                    FontSizeCtl.Visibility = Visibility.Collapsed;

                    SettingBorder.Visibility = Visibility.Visible;

                    // Only a single selection copies values into the editors. An empty
                    // LineBrushKey falls back to BrushKeys.Red6, so the colour button always has a
                    // key.
                    if (graphicsBases.Count == 1)
                    {
                       GraphicsBase chart = graphicsBases[0];

                       // 如果线条颜色为空，设置为红色
                       ColorAndOpacityCtl.BrushKey = string.IsNullOrEmpty(chart.LineBrushKey) ? BrushKeys.Red6 : chart.LineBrushKey;
                       ColorAndOpacityCtl.BrushOpacity = chart.LineOpacity;
                       LineThicknessCtl.LineThickness = (int)chart.LineThickness;
                       LineTypeCtl.LineType = chart.DashLineType;
                    }
                    else
                    {
                       // With several graphics, the detail border is hidden, and thickness and
                       // dash type are set to -1 instead of any one graphic's value. Colour and
                       // opacity keep whatever they held before.
                       SettingBorder.Visibility = Visibility.Collapsed;
                       LineThicknessCtl.LineThickness = -1;
                       LineTypeCtl.LineType = -1;
                    }

                    break;

                // This case is the same as case 2, plus the background (mosaic) colour editor.
                case 4: // 4:背景颜色、线条颜色、线条颜色粗细、线条虚实类型
                    ColorAndOpacityCtl.Visibility = Visibility.Visible;
                    FontColorSelectCtl.Visibility = Visibility.Collapsed;
                    MosaicColorAndOpacityCtl.Visibility = Visibility.Visible;
                    LineThicknessCtl.Visibility = Visibility.Visible;
                    LineTypeCtl.Visibility = Visibility.Visible;
                    FontSizeCtl.Visibility = Visibility.Collapsed;
                    SettingBorder.Visibility = Visibility.Visible;

                    if (graphicsBases.Count == 1)
                    {
                       GraphicsBase chart = graphicsBases[0];
                       ColorAndOpacityCtl.BrushKey = string.IsNullOrEmpty(chart.LineBrushKey) ? BrushKeys.Red6 : chart.LineBrushKey;
                       ColorAndOpacityCtl.BrushOpacity = chart.LineOpacity;

                       // The background key is copied only when it is non-empty; otherwise the
                       // mosaic button keeps its previous key. Opacity is copied every time.
                       if (!string.IsNullOrEmpty(chart.BackgroundBrushKey))
                       {
                          MosaicColorAndOpacityCtl.BrushKey = chart.BackgroundBrushKey;
                       }

                       MosaicColorAndOpacityCtl.ColorOpacity = chart.BackgroundOpacity;
                       LineThicknessCtl.LineThickness = (int)chart.LineThickness;
                       LineTypeCtl.LineType = chart.DashLineType;
                    }
                    else
                    {
                       SettingBorder.Visibility = Visibility.Collapsed;
                       LineThicknessCtl.LineThickness = -1;
                       LineTypeCtl.LineType = -1;
                    }

                    break;

                // Text graphics show font colour, font size and the background editor. Line
                // editors are hidden.
                case 8: // 8:字体颜色、字体大小
                    ColorAndOpacityCtl.Visibility = Visibility.Collapsed;
                    FontColorSelectCtl.Visibility = Visibility.Visible;
                    MosaicColorAndOpacityCtl.Visibility = Visibility.Visible;
                    LineThicknessCtl.Visibility = Visibility.Collapsed;
                    LineTypeCtl.Visibility = Visibility.Collapsed;
                    FontSizeCtl.Visibility = Visibility.Visible;
                    SettingBorder.Visibility = Visibility.Visible;

                    if (graphicsBases.Count == 1)
                    {
                       GraphicsBase chart = graphicsBases[0];
                       // The font colour follows the same rule as the background key: an empty key
                       // leaves the picker's previous colour in place.
                       if (!string.IsNullOrEmpty(chart.TextFontBrushKey))
                       {
                          FontColorSelectCtl.BrushKey = chart.TextFontBrushKey;
                       }

                       if (!string.IsNullOrEmpty(chart.BackgroundBrushKey))
                       {
                          MosaicColorAndOpacityCtl.BrushKey = chart.BackgroundBrushKey;
                       }

                       MosaicColorAndOpacityCtl.ColorOpacity = chart.BackgroundOpacity;
                       FontSizeCtl.TextFontSize = chart.TextFontSize;
                    }
                    else
                    {
                       // With several text graphics, only the detail border is hidden. The editors
                       // stay visible and keep whatever values they held before.
                       SettingBorder.Visibility = Visibility.Collapsed;
                    }

                    break;

                // Every mask listed here shows line colour and thickness but not dash type.
                case 16: // 16:线条颜色、线条粗细
                case 18:
                case 20:
                case 34:
                case 36:
                case 38:
                case 48:
                case 50:
                case 52:
                    ColorAndOpacityCtl.Visibility = Visibility.Visible;
                    FontColorSelectCtl.Visibility = Visibility.Collapsed;
                    MosaicColorAndOpacityCtl.Visibility = Visibility.Collapsed;
                    LineThicknessCtl.Visibility = Visibility.Visible;
                    LineTypeCtl.Visibility = Visibility.Collapsed;
                    FontSizeCtl.Visibility = Visibility.Collapsed;

                    // The detail border is visible only for the exact mask 16 with one graphic.
                    // Any other mask in this group, such as 18, hides it.
                    SettingBorder.Visibility = state == 16 && graphicsBases.Count == 1 ? Visibility.Visible : Visibility.Collapsed;

                    if (graphicsBases.Count == 1)
                    {
                       GraphicsBase chart = graphicsBases[0];
                       ColorAndOpacityCtl.BrushKey = string.IsNullOrEmpty(chart.LineBrushKey) ? BrushKeys.Red6 : chart.LineBrushKey;
                       ColorAndOpacityCtl.BrushOpacity = chart.LineOpacity;
                       LineThicknessCtl.LineThickness = (int)chart.LineThickness;
                    }
                    else
                    {
                       // With several graphics, thickness is set to -1, as in the other line
                       // cases.
                       LineThicknessCtl.LineThickness = -1;
                    }
                    break;

                // Mask 6 is 2|4: line graphics with and without a background selected together.
                // The dash type stays visible, the background editor is hidden, and the detail
                // border is always collapsed.
                case 6: // 6:线条颜色、线条粗细、线条虚实类型
                    ColorAndOpacityCtl.Visibility = Visibility.Visible;
                    FontColorSelectCtl.Visibility = Visibility.Collapsed;
                    MosaicColorAndOpacityCtl.Visibility = Visibility.Collapsed;
                    LineThicknessCtl.Visibility = Visibility.Visible;
                    LineTypeCtl.Visibility = Visibility.Visible;
                    FontSizeCtl.Visibility = Visibility.Collapsed;
                    SettingBorder.Visibility = Visibility.Collapsed;

                    if (graphicsBases.Count == 1)
                    {
                       GraphicsBase chart = graphicsBases[0];

                       // 如果线条颜色为空，设置为红色
                       ColorAndOpacityCtl.BrushKey = string.IsNullOrEmpty(chart.LineBrushKey) ? BrushKeys.Red6 : chart.LineBrushKey;

                       ColorAndOpacityCtl.BrushOpacity = chart.LineOpacity;
                       LineThicknessCtl.LineThickness = (int)chart.LineThickness;
                       LineTypeCtl.LineType = chart.DashLineType;
                    }
                    else
                    {
                       LineThicknessCtl.LineThickness = -1;
                       LineTypeCtl.LineType = -1;
                    }

                    break;

                // Mask 22 is 2|4|16. Because it includes a group without dash type, the dash-type
                // picker is hidden and only colour and thickness remain.
                case 22: // 22:线条颜色、线条粗细
                    ColorAndOpacityCtl.Visibility = Visibility.Visible;
                    FontColorSelectCtl.Visibility = Visibility.Collapsed;
                    MosaicColorAndOpacityCtl.Visibility = Visibility.Collapsed;
                    LineThicknessCtl.Visibility = Visibility.Visible;
                    LineTypeCtl.Visibility = Visibility.Collapsed;
                    FontSizeCtl.Visibility = Visibility.Collapsed;
                    SettingBorder.Visibility = Visibility.Collapsed;

                    if (graphicsBases.Count == 1)
                    {
                       GraphicsBase chart = graphicsBases[0];
                       ColorAndOpacityCtl.BrushKey = string.IsNullOrEmpty(chart.LineBrushKey) ? BrushKeys.Red6 : chart.LineBrushKey;
                       ColorAndOpacityCtl.BrushOpacity = chart.LineOpacity;
                       LineThicknessCtl.LineThickness = (int)chart.LineThickness;
                    }
                    else
                    {
                       LineThicknessCtl.LineThickness = -1;
                    }

                    break;

                // This case shows line colour, thickness and the background editor, without dash
                // type. The detail border is visible only for a single graphic.
                case 32: // 32:线条颜色、背景颜色、线条颜色粗细
                    ColorAndOpacityCtl.Visibility = Visibility.Visible;
                    FontColorSelectCtl.Visibility = Visibility.Collapsed;
                    MosaicColorAndOpacityCtl.Visibility = Visibility.Visible;
                    LineThicknessCtl.Visibility = Visibility.Visible;
                    LineTypeCtl.Visibility = Visibility.Collapsed;
                    FontSizeCtl.Visibility = Visibility.Collapsed;
                    SettingBorder.Visibility = Visibility.Visible;

                    if (graphicsBases.Count == 1)
                    {
                       GraphicsBase chart = graphicsBases[0];
                       ColorAndOpacityCtl.BrushKey = string.IsNullOrEmpty(chart.LineBrushKey) ? BrushKeys.Red6 : chart.LineBrushKey;
                       ColorAndOpacityCtl.BrushOpacity = chart.LineOpacity;
                       LineThicknessCtl.LineThickness = (int)chart.LineThickness;

                       if (!string.IsNullOrEmpty(chart.BackgroundBrushKey))
                       {
                          MosaicColorAndOpacityCtl.BrushKey = chart.BackgroundBrushKey;
                       }
                       MosaicColorAndOpacityCtl.ColorOpacity = chart.BackgroundOpacity;
                    }
                    else
                    {
                       SettingBorder.Visibility = Visibility.Collapsed;
                       LineThicknessCtl.LineThickness = -1;
                    }


                    break;
                // The default case covers state 0 and every combination not listed above. Every
                // editor and the detail border are collapsed.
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

            // lockState is true when any graphic is unlocked, and then the lock button is offered.
            if (lockState)
            {
                LockBorder.Visibility = Visibility.Visible;
                UnlockBorder.Visibility = Visibility.Collapsed;
            }
            else
            {
                LockBorder.Visibility = Visibility.Collapsed;
                UnlockBorder.Visibility = Visibility.Visible;
            }

            // Delete is shown for every selection, whatever the mask or lock states.
            DeleteBorder.Visibility = Visibility.Visible;
     }

    }
}
