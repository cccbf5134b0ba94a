/*
 * Drives a toolbar for the currently selected drawn graphics, deciding which of its editors are
 * visible and what values they start with. SetIconsVisibility folds the IDs of all selected
 * graphics into a bit set and picks one panel layout for each resulting combination. Only when
 * exactly one graphic is selected does it copy that graphic's line, background and font settings
 * into the editors. It also chooses between the lock and unlock buttons from the graphics' Locked
 * flags, and always shows the delete button. Hover handlers swap border backgrounds between two
 * theme brushes, and HandleThemeColorChanged asks the colour-bearing child editors to redraw.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// DrawlineHoverToolBar.xaml 的交互逻辑
    /// </summary>
    public partial class DrawlineHoverToolBar : UserControl,INewThemeColorChangedInterface
	{
        public DrawlineHoverToolBar()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Highlights the hovered border with the theme's F4 brush. The leave handler restores F3,
        /// so both must use the same pair of keys for the hover effect to undo itself.
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Border).Background = Theme.Brushes[Weldalio.UI.BrushKeys.F4];
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Border).Background = Theme.Brushes[Weldalio.UI.BrushKeys.F3];
        }

		/// <summary>
		/// Runs on a theme change and re-renders the colour, font colour, font size and mosaic
		/// editors so they take brushes from the new theme.
		/// </summary>
		public void HandleThemeColorChanged()
		{
            ColorAndOpacityCtl.RefreshUI();
            FontColorSelectCtl.RefreshUI();
            FontSizeCtl.RefreshUI();
            MosaicColorAndOpacityCtl.RefreshUI();
		}

        /// <summary>
        /// Configures the toolbar for the current selection. An empty list leaves the bit set at 0,
        /// so every editor and the settings button collapse, and the unlock and delete buttons are
        /// shown. Editor values are loaded from a graphic only when the list holds exactly one
        /// item. With several items, most layouts set thickness and dash type to -1.
        /// </summary>
        public void SetIconsVisibility(List<GraphicsBase> graphicsBases)
        {
            // Each selected graphic ORs in one bit for its ID group: 0x0002, 0x0004, 0x0008 or
            // 0x0010. IDs in no group add nothing. Repeats of a group change nothing, so the set
            // records which groups are present, not how many graphics each group has.
            int VisibilityBitSet =  0;
            // Becomes true as soon as any selected graphic is unlocked. It later decides whether
            // the lock button or the unlock button appears.
            bool haveUnlockIcon = false;
            foreach (var item in graphicsBases)
            {
                if (!item.Locked)
                {
                    haveUnlockIcon = true;
                }
                // Only the ID decides the group. Locked has already been read above, so every
                // graphic counts toward both the lock decision and the layout.
                switch (item.ID)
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
                        VisibilityBitSet |= 0x0002;
                        break;
                    case 18:
                    case 20:
                    case 70:
                    case 79:
                    case 88:
                    case 97:
                        VisibilityBitSet |= 0x0004;
                        break;
                    case 21:
                    case 40:
                    case 67:
                    case 68:
                    case 103:
                        VisibilityBitSet |= 0x0008;
                        break;
                    case 23:
                    case 81:
                    case 87:
                    case 93:
                        VisibilityBitSet |= 0x0010;
                        break;
                }
            }

            // Each combination of groups maps to one layout. Example: one graphic with ID 16
            // (0x0002) and one with ID 18 (0x0004) give 0x0006, which shows colour, thickness and
            // line type but hides the settings button. Any mix of 0x0008 with another group, such
            // as 0x000A or 0x0018, falls to default and hides every editor.
            switch (VisibilityBitSet)
            {
                // Only 0x0002-group graphics are selected: the line colour, thickness and dash
                // type editors and the settings button are shown.
                case 0x0002: //line 画线
                    ColorAndOpacityCtl.Visibility = Visibility.Visible;
                    FontColorSelectCtl.Visibility = Visibility.Collapsed;
                    MosaicColorAndOpacityCtl.Visibility = Visibility.Collapsed;
                    LineThicknessCtl.Visibility = Visibility.Visible;
                    LineTypeCtl.Visibility = Visibility.Visible;
                    FontSizeCtl.Visibility = Visibility.Collapsed;
                    SettingBorder.Visibility = Visibility.Visible;
                    // With exactly one graphic its own settings are loaded. An empty LineBrushKey
                    // falls back to Red6, so the colour editor always receives a key.
                    if (graphicsBases.Count == 1)
                    {
                        GraphicsBase graph = graphicsBases[0];
                        if (!string.IsNullOrEmpty(graph.LineBrushKey))
                        {
                            ColorAndOpacityCtl.BrushKey = graph.LineBrushKey ;//颜色
                        }
                        else
                        {
                            ColorAndOpacityCtl.BrushKey = BrushKeys.Red6;
                        }
                        ColorAndOpacityCtl.BrushOpacity = graph.LineOpacity;//透明度
                        // The (int) cast drops any fractional part of the stored thickness before
                        // it reaches the thickness editor.
                        LineThicknessCtl.LineThickness = (int)graph.LineThickness;//线宽
                        LineTypeCtl.LineType = graph.DashLineType;//虚线样式
                    }
                    else
                    {
                        // With several graphics of this group, the settings button is hidden, and
                        // thickness and dash type are set to -1 rather than to any one graphic's
                        // value.
                        SettingBorder.Visibility = Visibility.Collapsed;
                        LineThicknessCtl.LineThickness = -1;//线宽
                        LineTypeCtl.LineType = - 1;//虚线样式
                    }
                    break;
                // Only 0x0004-group graphics are selected: the layout matches the line layout,
                // with the mosaic (background) colour editor shown as well.
                case 0x0004:
                    ColorAndOpacityCtl.Visibility = Visibility.Visible;
                    FontColorSelectCtl.Visibility = Visibility.Collapsed;
                    MosaicColorAndOpacityCtl.Visibility = Visibility.Visible;
                    LineThicknessCtl.Visibility = Visibility.Visible;
                    LineTypeCtl.Visibility = Visibility.Visible;
                    FontSizeCtl.Visibility = Visibility.Collapsed;
                    SettingBorder.Visibility = Visibility.Visible;
                    if (graphicsBases.Count == 1)
                    {
                        GraphicsBase graph = graphicsBases[0];
                        if (!string.IsNullOrEmpty(graph.LineBrushKey))
                        {
                            ColorAndOpacityCtl.BrushKey = graph.LineBrushKey;//颜色
                        }
                        else
                        {
                            ColorAndOpacityCtl.BrushKey = BrushKeys.Red6;
                        }
                        ColorAndOpacityCtl.BrushOpacity = graph.LineOpacity;//透明度
                        // Unlike the line colour, an empty background key has no fallback. The
                        // mosaic editor keeps whatever key it held before, while its opacity is
                        // still overwritten.
                        if (!string.IsNullOrEmpty(graph.BackgroundBrushKey))
                        {
                            MosaicColorAndOpacityCtl.BrushKey = graph.BackgroundBrushKey;//镶嵌颜色
                        }
                        MosaicColorAndOpacityCtl.ColorOpacity = graph.BackgroundOpacity;//镶嵌透明度
                        LineThicknessCtl.LineThickness = (int)graph.LineThickness;//线宽
                        LineTypeCtl.LineType = graph.DashLineType;//虚线样式
                    }
                    else
                    {
                        SettingBorder.Visibility = Visibility.Collapsed;
                        LineThicknessCtl.LineThickness = -1;//线宽
                        LineTypeCtl.LineType = -1;//虚线样式
                    }
                    break;
                // Only 0x0008-group graphics are selected: the font colour, font size and mosaic
                // editors replace the line editors.
                case 0x0008:
                    ColorAndOpacityCtl.Visibility = Visibility.Collapsed;
                    FontColorSelectCtl.Visibility = Visibility.Visible;
                    MosaicColorAndOpacityCtl.Visibility = Visibility.Visible;
                    LineThicknessCtl.Visibility = Visibility.Collapsed;
                    LineTypeCtl.Visibility = Visibility.Collapsed;
                    FontSizeCtl.Visibility = Visibility.Visible;
                    SettingBorder.Visibility = Visibility.Visible;
                    if (graphicsBases.Count == 1)
                    {
                        GraphicsBase graph = graphicsBases[0];
                        // An empty text or background key leaves the editor's previous key in
                        // place. With several graphics nothing is loaded and only the settings
                        // button is hidden, so the editors keep their earlier values.
                        if (!string.IsNullOrEmpty(graph.TextFontBrushKey))
                        {
                            FontColorSelectCtl.BrushKey = graph.TextFontBrushKey;//颜色
                        }
                        if (!string.IsNullOrEmpty(graph.BackgroundBrushKey))
                        {
                            MosaicColorAndOpacityCtl.BrushKey = graph.BackgroundBrushKey;//镶嵌颜色
                        }
                        MosaicColorAndOpacityCtl.ColorOpacity = graph.BackgroundOpacity;//镶嵌透明度

                        FontSizeCtl.TextFontSize = graph.TextFontSize;//字号
                    }
                    else
                    {
                        SettingBorder.Visibility = Visibility.Collapsed;
                    }
                    break;
                // These layouts include the 0x0010 group and show line colour and thickness, but
                // no dash type. The settings button appears only for a lone 0x0010-group graphic;
                // a mix such as 0x0012 or 0x0014 hides it.
                case 0x0010:
                case 0x0012:
                case 0x0014:
                case 0x0022:
                case 0x0024:
                case 0x0026:
                case 0x0030:
                case 0x0032:
                case 0x0034:
                    ColorAndOpacityCtl.Visibility = Visibility.Visible;
                    FontColorSelectCtl.Visibility = Visibility.Collapsed;
                    MosaicColorAndOpacityCtl.Visibility = Visibility.Collapsed;
                    LineThicknessCtl.Visibility = Visibility.Visible;
                    LineTypeCtl.Visibility = Visibility.Collapsed;
                    FontSizeCtl.Visibility = Visibility.Collapsed;
                    if(VisibilityBitSet == 0x0010 && graphicsBases.Count == 1)
                    {
                        SettingBorder.Visibility = Visibility.Visible;//设置按钮显隐
                    }
                    else
                    {
                        SettingBorder.Visibility = Visibility.Collapsed;//设置按钮显隐
                    }
                    // Values are loaded whenever a single graphic is selected, separately from the
                    // settings-button decision above. Otherwise thickness is set to -1.
                    if (graphicsBases.Count == 1)
                    {
                        GraphicsBase graph = graphicsBases[0];
                        if (!string.IsNullOrEmpty(graph.LineBrushKey))
                        {
                            ColorAndOpacityCtl.BrushKey = graph.LineBrushKey;//颜色
                        }
                        else
                        {
                            ColorAndOpacityCtl.BrushKey = Weldalio.UI.BrushKeys.Red6;
                        }
                        ColorAndOpacityCtl.BrushOpacity = graph.LineOpacity;//透明度
                        LineThicknessCtl.LineThickness = (int)graph.LineThickness;//线宽
                    }
                    else
                    {
                        LineThicknessCtl.LineThickness = -1;//线宽
                    }
                    break;
                // A mix of 0x0002 and 0x0004 graphics shows the line editors and hides the mosaic
                // editor and the settings button.
                case 0x0006:
                    ColorAndOpacityCtl.Visibility = Visibility.Visible;
                    FontColorSelectCtl.Visibility = Visibility.Collapsed;
                    MosaicColorAndOpacityCtl.Visibility = Visibility.Collapsed;
                    LineThicknessCtl.Visibility = Visibility.Visible;
                    LineTypeCtl.Visibility = Visibility.Visible;
                    FontSizeCtl.Visibility = Visibility.Collapsed;
                    SettingBorder.Visibility = Visibility.Collapsed;
                    if (graphicsBases.Count == 1)
                    {
                        GraphicsBase graph = graphicsBases[0];
                        if (!string.IsNullOrEmpty(graph.LineBrushKey))
                        {
                            ColorAndOpacityCtl.BrushKey = graph.LineBrushKey;//颜色
                        }
                        else
                        {
                            ColorAndOpacityCtl.BrushKey = Weldalio.UI.BrushKeys.Red6;
                        }
                        ColorAndOpacityCtl.BrushOpacity = graph.LineOpacity;//透明度
                        LineThicknessCtl.LineThickness = (int)graph.LineThickness;//线宽
                        LineTypeCtl.LineType = graph.DashLineType;//虚线样式
                    }
                    else
                    {
                        LineThicknessCtl.LineThickness = -1;//线宽
                        LineTypeCtl.LineType = -1;//虚线样式
                    }
                    break;
                // With 0x0002, 0x0004 and 0x0010 graphics all present, only colour and thickness
                // are shown, and the settings button is hidden.
                case 0x0016:
                    ColorAndOpacityCtl.Visibility = Visibility.Visible;
                    FontColorSelectCtl.Visibility = Visibility.Collapsed;
                    MosaicColorAndOpacityCtl.Visibility = Visibility.Collapsed;
                    LineThicknessCtl.Visibility = Visibility.Visible;
                    LineTypeCtl.Visibility = Visibility.Collapsed;
                    FontSizeCtl.Visibility = Visibility.Collapsed;
                    SettingBorder.Visibility = Visibility.Collapsed;
                    if (graphicsBases.Count == 1)
                    {
                        GraphicsBase graph = graphicsBases[0];
                        if (!string.IsNullOrEmpty(graph.LineBrushKey))
                        {
                            ColorAndOpacityCtl.BrushKey = graph.LineBrushKey;//颜色
                        }
                        else
                        {
                            ColorAndOpacityCtl.BrushKey = Weldalio.UI.BrushKeys.Red6;
                        }
                        ColorAndOpacityCtl.BrushOpacity = graph.LineOpacity;//透明度
                        LineThicknessCtl.LineThickness = (int)graph.LineThickness;//线宽
                    }
                    else
                    {
                        LineThicknessCtl.LineThickness = -1;//线宽
                    }
                    break;
                case 0x0020:
                    ColorAndOpacityCtl.Visibility = Visibility.Visible;
                    FontColorSelectCtl.Visibility = Visibility.Collapsed;
                    MosaicColorAndOpacityCtl.Visibility = Visibility.Visible;
                    LineThicknessCtl.Visibility = Visibility.Visible;
                    LineTypeCtl.Visibility = Visibility.Collapsed;
                    FontSizeCtl.Visibility = Visibility.Collapsed;
                    SettingBorder.Visibility = Visibility.Visible;
                    if (graphicsBases.Count == 1)
                    {
                        GraphicsBase graph = graphicsBases[0];
                        if (!string.IsNullOrEmpty(graph.LineBrushKey))
                        {
                            ColorAndOpacityCtl.BrushKey = graph.LineBrushKey;//颜色
                        }
                        else
                        {
                            ColorAndOpacityCtl.BrushKey = Weldalio.UI.BrushKeys.Red6;
                        }
                        ColorAndOpacityCtl.BrushOpacity = graph.LineOpacity;//透明度
                        LineThicknessCtl.LineThickness = (int)graph.LineThickness;//线宽
                        if (!string.IsNullOrEmpty(graph.BackgroundBrushKey))
                        {
                            MosaicColorAndOpacityCtl.BrushKey = graph.BackgroundBrushKey;//镶嵌颜色
                        }
                        MosaicColorAndOpacityCtl.ColorOpacity = graph.BackgroundOpacity;//镶嵌透明度
                    }
                    else
                    {
                        SettingBorder.Visibility = Visibility.Collapsed;//设置按钮显隐
                        LineThicknessCtl.LineThickness = -1;//线宽
                    }
                    break;
                // Unmatched combinations, including the empty selection (0), collapse every editor
                // and the settings button. The lock, unlock and delete buttons are still set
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

            // If any graphic is unlocked, the lock button is offered. The unlock button is shown
            // instead only when all graphics are locked or the list is empty.
            if (haveUnlockIcon)
            {
                LockBorder.Visibility = Visibility.Visible;
                UnlockBorder.Visibility = Visibility.Collapsed;
            }
            else
            {
                LockBorder.Visibility = Visibility.Collapsed;
                UnlockBorder.Visibility = Visibility.Visible;
            }

            // Delete is shown for every selection, including an empty one.
            DeleteBorder.Visibility = Visibility.Visible;
        }
    }
}
