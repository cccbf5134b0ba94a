/*
 * Shows a localized title followed by an optional rise or fall arrow in a DockPanel. The
 * constructor builds a text block and two arrow blocks, each holding a 6x12 path coloured with the
 * rise or fall brush. It adds them in that order, then calls UpdateTitle to set the first text,
 * brush and arrow. UpdateTitle can be called again later to change the text, its brush key and
 * which arrow, if any, is visible.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;

namespace Weldalio.DataVisualization;

public class MainTitleControl : DockPanel
{
    private readonly TextBlock titleBlock     = new TextBlock();
    private readonly TextBlock arrowDownBlock          = new TextBlock();
    private readonly TextBlock arrowRiseBlock      = new TextBlock();
    
    private bool needUpdate;

    public MainTitleControl(string titleMsg, string titleBrushKey, bool? isRise, Thickness thickness)
    {
        // With LastChildFill off, the down-arrow block added last keeps its own width instead of
        // stretching over the remaining space.
        LastChildFill = false;

        titleBlock.SetForegroundKey(titleBrushKey);
        titleBlock.FontSize = ChartHelpers.LabelFontSize;
        titleBlock.VerticalAlignment = VerticalAlignment.Center;

        Path arrowRise = Pathes.MakePath("DrawingGroup.TitleBarUpArrowRise", BrushKeys.DataRise);
        arrowRise.Height = 12;
        arrowRise.Width = 6;
        arrowRise.Margin = new Thickness(0, 4, 0, 0);
        arrowRiseBlock.Inlines.Add(arrowRise);
        arrowRiseBlock.TextTrimming = TextTrimming.None;

        Path arrowDown = Pathes.MakePath("DrawingGroup.TitleBarDownArrowGreen", BrushKeys.DataFall);
        arrowDown.Height = 12;
        arrowDown.Width = 6;
        arrowDown.HorizontalAlignment = HorizontalAlignment.Left;
        arrowDown.Margin = new Thickness(0, 5, 0, 0);
        arrowDownBlock.Inlines.Add(arrowDown);
        arrowDownBlock.TextTrimming = TextTrimming.None;

        Children.Add(titleBlock);
        Children.Add(arrowRiseBlock);
        Children.Add(arrowDownBlock);

        // Runs after all three children are added, so the arrow visibility it sets applies to
        // blocks already in the panel.
        UpdateTitle(titleMsg,titleBrushKey,isRise);
        Margin = thickness;
    }

    public void UpdateTitle(string title, string brushKey, bool? rise)
    {
        titleBlock.Text = Languages.GetCurrentLanguageText(title, false);
        // Compares by reference against the theme brush for the key, so the foreground key is
        // reapplied only when the current brush differs.
        if ((object)titleBlock.Foreground != (object)Brushes[brushKey])
        {
            titleBlock.SetForegroundKey(brushKey);
        }

        // A null direction collapses both arrows and returns early.
        if (rise == null)
        {
            arrowRiseBlock.Visibility = Visibility.Collapsed;
            arrowDownBlock.Visibility = Visibility.Collapsed;
            return;
        }

        // Each visibility is checked before it is written, so a property changes only when its
        // value differs. True shows the rise arrow, and false shows the fall arrow.
        if (rise == true) 
        {
            if (arrowRiseBlock.Visibility != Visibility.Visible)
            {
                arrowRiseBlock.Visibility = Visibility.Visible;
            }

            if (arrowDownBlock.Visibility != Visibility.Collapsed)
            {
                arrowDownBlock.Visibility = Visibility.Collapsed;
            }
        }
        else
        {
            if (arrowRiseBlock.Visibility != Visibility.Collapsed)
            {
                arrowRiseBlock.Visibility = Visibility.Collapsed;
            }

            if (arrowDownBlock.Visibility != Visibility.Visible)
            {
                arrowDownBlock.Visibility = Visibility.Visible;
            }
        }
    }
}
