/*
 * Shows a hover toolbar for one or more selected drawn graphics and decides which of its editing
 * controls appear. SetIconsVisibility folds each item's ID into a bit mask and picks a control
 * layout from that mask. For a single item, it also copies that item's color, opacity, thickness,
 * dash type, background or font settings into the controls. It then shows either the lock or the
 * unlock border and always shows the delete border. HandleThemeColorChanged asks the color and
 * font-size controls to redraw, and the two mouse handlers tint a hovered border from the theme
 * brush table.
 */
namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    #region Using directives

    using System.Collections.Generic;
    using Weldalio.Interface;
    using Weldalio.UI;
    using Weldalio.UI.Controls;
    using Weldalio.CompositeControl;
    using System.Windows.Input;
    using System.Windows.Controls;
    using System.Windows;

    #endregion

    /// <summary>
    /// DrawlineHoverToolBar.xaml 的交互逻辑
    /// </summary>
    public partial class DrawlineHoverToolBar : UserControl, INewThemeColorChangedInterface
    {
        /// <summary>
        /// The XAML must be loaded before any other member runs, because every control that
        /// SetIconsVisibility and HandleThemeColorChanged touch is created by InitializeComponent.
        /// </summary>
        public DrawlineHoverToolBar()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Hover highlight: sets the background of the Border raising the event to the F4 theme
        /// brush. The `as` cast yields null for any other sender, so this handler only works when
        /// attached to Border elements.
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Border).Background = Theme.Brushes[BrushKeys.F4];
        }

        /// <summary>
        /// Restores the F3 brush and pairs with Border_MouseEnter; without it a border would keep
        /// its hover tint after the pointer leaves.
        /// </summary>
        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Border).Background = Theme.Brushes[BrushKeys.F3];
        }

        /// <summary>
        /// Called through INewThemeColorChangedInterface. Only the two color controls, the font
        /// color control and the font size control get RefreshUI here; the thickness and line type
        /// controls are not refreshed by this method.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            this.ColorAndOpacityCtl.RefreshUI();
            this.FontColorSelectCtl.RefreshUI();
            this.FontSizeCtl.RefreshUI();
            this.MosaicColorAndOpacityCtl.RefreshUI();
        }

        /// <summary>
        /// Expects a non-null list, since foreach over null throws. An empty list leaves the mask
        /// at 0, so it falls into the default layout with every editing control hidden,
        /// UnlockBorder shown and the delete border visible.
        /// </summary>
        public void SetIconsVisibility(List<GraphicsBase> graphicsBases)
        {
            // Bit mask with one bit per ID group. Items are OR-ed in, so duplicates change
            // nothing: two items from the 0x2 group still give 0x2, not 0x4.
            int types = 0;
            // Becomes true as soon as any single item is not locked, and stays true for the rest
            // of the loop.
            bool hasUnlock = false;
            foreach (GraphicsBase graphicsBase in graphicsBases)
            {
                if (!graphicsBase.Locked)
                {
                    hasUnlock = true;
                }
                // Each listed ID sets exactly one bit, and IDs not listed set none, so a selection
                // made only of unlisted IDs ends in the default layout. Because one item sets at
                // most one bit, a mask with two or more bits needs at least two items.
                switch (graphicsBase.ID)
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
                        types |= 0x2;
                        break;
                    case 18:
                    case 20:
                    case 70:
                    case 79:
                    case 83:
                    case 88:
                    case 97:
                    case 108:
                        types |= 0x4;
                        break;
                    case 21:
                    case 40:
                    case 67:
                    case 68:
                    case 103:
                        types |= 0x8;
                        break;
                    case 23:
                    case 39:
                    case 66:
                    case 81:
                    case 87:
                    case 93:
                        types |= 0x10;
                        break;
                    default:
                        break;
                }
            }
            // Worked combinations: one item from the 0x2 group plus one from the 0x10 group gives
            // 0x12, handled with the 0x10 layout. 0x2 plus 0x4 gives 0x06, and 0x2, 0x4 and 0x10
            // together give 0x16. A mask holding 0x8 together with any other bit matches no case
            // and falls to default.
            switch (types)
            {
                //直线
                case 0x2:
                    this.ColorAndOpacityCtl.Visibility = Visibility.Visible;
                    this.FontColorSelectCtl.Visibility = Visibility.Collapsed;
                    this.MosaicColorAndOpacityCtl.Visibility = Visibility.Collapsed;
                    this.LineThicknessCtl.Visibility = Visibility.Visible;
                    this.LineTypeCtl.Visibility = Visibility.Visible;
                    this.FontSizeCtl.Visibility = Visibility.Collapsed;
                    this.SettingBorder.Visibility = Visibility.Visible;
                    // Values are read back only for a single selection. With several items, the
                    // settings panel is collapsed and thickness and line type are set to -1
                    // instead of copying them from one of the items.
                    if (graphicsBases.Count == 1)
                    {
                        GraphicsBase graphics = graphicsBases[0];
                        // A null or empty line brush key falls back to Red6, so the color control
                        // always receives a key.
                        if (!string.IsNullOrEmpty(graphics.LineBrushKey))
                        {
                            this.ColorAndOpacityCtl.BrushKey = graphics.LineBrushKey;
                        }
                        else
                        {
                            this.ColorAndOpacityCtl.BrushKey = BrushKeys.Red6;
                        }
                        this.ColorAndOpacityCtl.BrushOpacity = graphics.LineOpacity;
                        // The cast truncates a fractional thickness, for example 2.5 becomes 2.
                        this.LineThicknessCtl.LineThickness = (int)graphics.LineThickness;
                        this.LineTypeCtl.LineType = graphics.DashLineType;
                    }
                    else
                    {
                        this.SettingBorder.Visibility = Visibility.Collapsed;
                        this.LineThicknessCtl.LineThickness = -1;
                        this.LineTypeCtl.LineType = -1;
                    }
                    break;
                //几何图形
                case 0x4:
                    this.ColorAndOpacityCtl.Visibility = Visibility.Visible;
                    this.FontColorSelectCtl.Visibility = Visibility.Collapsed;
                    // Same as the previous layout, except that the background color control is
                    // shown as well.
                    this.MosaicColorAndOpacityCtl.Visibility = Visibility.Visible;
                    this.LineThicknessCtl.Visibility = Visibility.Visible;
                    this.LineTypeCtl.Visibility = Visibility.Visible;
                    this.FontSizeCtl.Visibility = Visibility.Collapsed;
                    this.SettingBorder.Visibility = Visibility.Visible;
                    if (graphicsBases.Count == 1)
                    {
                        GraphicsBase geometry = graphicsBases[0];
                        if (!string.IsNullOrEmpty(geometry.LineBrushKey))
                        {
                            this.ColorAndOpacityCtl.BrushKey = geometry.LineBrushKey;
                        }
                        else
                        {
                            this.ColorAndOpacityCtl.BrushKey = BrushKeys.Red6;
                        }
                        this.ColorAndOpacityCtl.BrushOpacity = geometry.LineOpacity;
                        // Unlike the line color, the background has no fallback. If the key is
                        // empty, MosaicColorAndOpacityCtl keeps whatever BrushKey an earlier call
                        // left, while its ColorOpacity is still overwritten on the next line.
                        if (!string.IsNullOrEmpty(geometry.BackgroundBrushKey))
                        {
                            this.MosaicColorAndOpacityCtl.BrushKey = geometry.BackgroundBrushKey;
                        }
                        this.MosaicColorAndOpacityCtl.ColorOpacity = geometry.BackgroundOpacity;
                        this.LineThicknessCtl.LineThickness = (int)geometry.LineThickness;
                        this.LineTypeCtl.LineType = geometry.DashLineType;
                    }
                    else
                    {
                        this.SettingBorder.Visibility = Visibility.Collapsed;
                        this.LineThicknessCtl.LineThickness = -1;
                        this.LineTypeCtl.LineType = -1;
                    }
                    break;
                //文字
                case 0x8:
                    // The text layout swaps the line color control for the font color control, and
                    // shows font size in place of line thickness and line type.
                    this.ColorAndOpacityCtl.Visibility = Visibility.Collapsed;
                    this.FontColorSelectCtl.Visibility = Visibility.Visible;
                    this.MosaicColorAndOpacityCtl.Visibility = Visibility.Visible;
                    this.LineThicknessCtl.Visibility = Visibility.Collapsed;
                    this.LineTypeCtl.Visibility = Visibility.Collapsed;
                    this.FontSizeCtl.Visibility = Visibility.Visible;
                    this.SettingBorder.Visibility = Visibility.Visible;
                    if (graphicsBases.Count == 1)
                    {
                        GraphicsBase textblock = graphicsBases[0];
                        // The font and background keys are copied only when non-empty; otherwise
                        // the controls keep the keys from a previous selection.
                        if (!string.IsNullOrEmpty(textblock.TextFontBrushKey))
                        {
                            this.FontColorSelectCtl.BrushKey = textblock.TextFontBrushKey;
                        }
                        if (!string.IsNullOrEmpty(textblock.BackgroundBrushKey))
                        {
                            this.MosaicColorAndOpacityCtl.BrushKey = textblock.BackgroundBrushKey;
                        }
                        this.MosaicColorAndOpacityCtl.ColorOpacity = textblock.BackgroundOpacity;
                        this.FontSizeCtl.TextFontSize = textblock.TextFontSize;
                    }
                    else
                    {
                        // With several text items only the settings panel is hidden. Font size and
                        // colors are left as they were, unlike the -1 reset used for line layouts.
                        this.SettingBorder.Visibility = Visibility.Collapsed;
                    }
                    break;
                //线条
                case 0x10:
                case 0x12:
                case 0x14:
                case 0x22:
                case 0x24:
                case 0x26:
                case 0x30:
                case 0x32:
                case 0x34:
                    // This layout shows line color and thickness but hides line type, and it
                    // serves 0x10 alone and every listed mask that includes it.
                    this.ColorAndOpacityCtl.Visibility = Visibility.Visible;
                    this.FontColorSelectCtl.Visibility = Visibility.Collapsed;
                    this.MosaicColorAndOpacityCtl.Visibility = Visibility.Collapsed;
                    this.LineThicknessCtl.Visibility = Visibility.Visible;
                    this.LineTypeCtl.Visibility = Visibility.Collapsed;
                    this.FontSizeCtl.Visibility = Visibility.Collapsed;
                    // The settings panel appears only for exactly 0x10 with one item; any mixture
                    // or any multi-selection collapses it.
                    if (types == 0x10 && graphicsBases.Count == 1)
                    {
                        this.SettingBorder.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.SettingBorder.Visibility = Visibility.Collapsed;
                    }
                    // Mixed masks need at least two items, so this single-item read only runs when
                    // the mask is exactly 0x10.
                    if (graphicsBases.Count == 1)
                    {
                        GraphicsBase line = graphicsBases[0];
                        if (!string.IsNullOrEmpty(line.LineBrushKey))
                        {
                            this.ColorAndOpacityCtl.BrushKey = line.LineBrushKey;
                        }
                        else
                        {
                            this.ColorAndOpacityCtl.BrushKey = BrushKeys.Red6;
                        }
                        this.ColorAndOpacityCtl.BrushOpacity = line.LineOpacity;
                        this.LineThicknessCtl.LineThickness = (int)line.LineThickness;
                    }
                    else
                    {
                        this.LineThicknessCtl.LineThickness = -1;
                    }
                    break;
                //线条2
                case 0x06:
                    // Shows thickness and line type together, but the settings panel stays
                    // collapsed whatever the item count.
                    this.ColorAndOpacityCtl.Visibility = Visibility.Visible;
                    this.FontColorSelectCtl.Visibility = Visibility.Collapsed;
                    this.MosaicColorAndOpacityCtl.Visibility = Visibility.Collapsed;
                    this.LineThicknessCtl.Visibility = Visibility.Visible;
                    this.LineTypeCtl.Visibility = Visibility.Visible;
                    this.FontSizeCtl.Visibility = Visibility.Collapsed;
                    this.SettingBorder.Visibility = Visibility.Collapsed;
                    if (graphicsBases.Count == 1)
                    {
                        GraphicsBase line = graphicsBases[0];
                        if (!string.IsNullOrEmpty(line.LineBrushKey))
                        {
                            this.ColorAndOpacityCtl.BrushKey = line.LineBrushKey;
                        }
                        else
                        {
                            this.ColorAndOpacityCtl.BrushKey = BrushKeys.Red6;
                        }
                        this.ColorAndOpacityCtl.BrushOpacity = line.LineOpacity;
                        this.LineThicknessCtl.LineThickness = (int)line.LineThickness;
                        this.LineTypeCtl.LineType = line.DashLineType;
                    }
                    else
                    {
                        this.LineThicknessCtl.LineThickness = -1;
                        this.LineTypeCtl.LineType = -1;
                    }
                    break;
                //标准线条
                case 0x16:
                    // Keeps only line color and thickness visible, with the settings panel
                    // collapsed; several items reset thickness to -1.
                    this.ColorAndOpacityCtl.Visibility = Visibility.Visible;
                    this.FontColorSelectCtl.Visibility = Visibility.Collapsed;
                    this.MosaicColorAndOpacityCtl.Visibility = Visibility.Collapsed;
                    this.LineThicknessCtl.Visibility = Visibility.Visible;
                    this.LineTypeCtl.Visibility = Visibility.Collapsed;
                    this.FontSizeCtl.Visibility = Visibility.Collapsed;
                    this.SettingBorder.Visibility = Visibility.Collapsed;
                    if (graphicsBases.Count == 1)
                    {
                        GraphicsBase line = graphicsBases[0];
                        if (!string.IsNullOrEmpty(line.LineBrushKey))
                        {
                            this.ColorAndOpacityCtl.BrushKey = line.LineBrushKey;
                        }
                        else
                        {
                            this.ColorAndOpacityCtl.BrushKey = BrushKeys.Red6;
                        }
                        this.ColorAndOpacityCtl.BrushOpacity = line.LineOpacity;
                        this.LineThicknessCtl.LineThickness = (int)line.LineThickness;
                    }
                    else
                    {
                        this.LineThicknessCtl.LineThickness = -1;
                    }
                    break;
                case 0x20:
                    // Shows line color, background and thickness without line type. For one item
                    // it copies the line and background values; the background key is copied only
                    // when non-empty.
                    this.ColorAndOpacityCtl.Visibility = Visibility.Visible;
                    this.FontColorSelectCtl.Visibility = Visibility.Collapsed;
                    this.MosaicColorAndOpacityCtl.Visibility = Visibility.Visible;
                    this.LineThicknessCtl.Visibility = Visibility.Visible;
                    this.LineTypeCtl.Visibility = Visibility.Collapsed;
                    this.FontSizeCtl.Visibility = Visibility.Collapsed;
                    this.SettingBorder.Visibility = Visibility.Visible;
                    if (graphicsBases.Count == 1)
                    {
                        GraphicsBase graphics = graphicsBases[0];
                        if (!string.IsNullOrEmpty(graphics.LineBrushKey))
                        {
                            this.ColorAndOpacityCtl.BrushKey = graphics.LineBrushKey;
                        }
                        else
                        {
                            this.ColorAndOpacityCtl.BrushKey = BrushKeys.Red6;
                        }
                        this.ColorAndOpacityCtl.BrushOpacity = graphics.LineOpacity;
                        this.LineThicknessCtl.LineThickness = (int)graphics.LineThickness;
                        if (!string.IsNullOrEmpty(graphics.BackgroundBrushKey))
                        {
                            this.MosaicColorAndOpacityCtl.BrushKey = graphics.BackgroundBrushKey;
                        }
                        this.MosaicColorAndOpacityCtl.ColorOpacity = graphics.BackgroundOpacity;
                    }
                    else
                    {
                        this.SettingBorder.Visibility = Visibility.Collapsed;
                        this.LineThicknessCtl.LineThickness = -1;
                    }
                    break;
                default:
                    // Every editing control and the settings panel are hidden; the lock, unlock
                    // and delete borders are still set below.
                    this.ColorAndOpacityCtl.Visibility = Visibility.Collapsed;
                    this.FontColorSelectCtl.Visibility = Visibility.Collapsed;
                    this.MosaicColorAndOpacityCtl.Visibility = Visibility.Collapsed;
                    this.LineThicknessCtl.Visibility = Visibility.Collapsed;
                    this.LineTypeCtl.Visibility = Visibility.Collapsed;
                    this.FontSizeCtl.Visibility = Visibility.Collapsed;
                    this.SettingBorder.Visibility = Visibility.Collapsed;
                    break;
            }
            // LockBorder is shown when at least one item is unlocked. UnlockBorder is shown only
            // when all items are locked, which includes an empty list.
            if (hasUnlock)
            {
                this.LockBorder.Visibility = Visibility.Visible;
                this.UnlockBorder.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.LockBorder.Visibility = Visibility.Collapsed;
                this.UnlockBorder.Visibility = Visibility.Visible;
            }
            // Delete is made visible in every case, including an empty selection and the default
            // layout.
            this.DeleteBorder.Visibility = Visibility.Visible;
        }
    }
}
