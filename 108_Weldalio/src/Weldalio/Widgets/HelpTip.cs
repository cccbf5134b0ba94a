/*
 * Builds a bordered tip panel in the constructor: one wrapping text block made of eight runs, with
 * a separate underlined help line below it. Each run's text is set by a resource key, and each
 * run's colour by a brush key. The panel's background and the border colour also come from brush
 * keys. The help line is a public field, unlike the text block, so code outside the class can
 * reach it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;

namespace Weldalio.Widgets
{
    internal class HelpTip : UserControl
    {

        /// <summary>
        /// Private text block that holds the eight runs in the order they are added.
        /// </summary>
        TextBlock block = new TextBlock{ Padding = new Thickness(6,6,6,6)};

        /// <summary>
        /// Public line for the help text, shown underlined and right-aligned under the runs.
        /// </summary>
        public TextBlock help = new TextBlock{Padding = new Thickness(6,6,6,6)};

        public HelpTip()
        {
            Border border = new Border{BorderThickness = new Thickness(1,1,1,1)};
            border.SetBorderBrushKey(BrushKeys.L2);
            StackPanel panel = new StackPanel(){ Orientation=Orientation.Vertical};
            panel.SetBackgroundKey(BrushKeys.F1);
            block.TextWrapping = TextWrapping.Wrap;
            // The run variable is reassigned to a fresh Run before each key is set, so each inline
            // added is a separate object. The order of the Inlines.Add calls is the reading order
            // of the tip.
            Run run = new Run();
            run.SetTextKey("HelpTip.TipRun1");
            block.Inlines.Add(run);
            run.SetForegroundKey(BrushKeys.C2);
            run = new Run();
            run.SetTextKey("HelpTip.TipRun2");
            // Runs 2, 6 and 8 take the SecurityName brush; the other runs use C2.
            run.SetForegroundKey(BrushKeys.SecurityName);
                      block.Inlines.Add(run);
            run = new Run();
            run.SetTextKey("HelpTip.TipRun3");
            run.SetForegroundKey(BrushKeys.C2);
            block.Inlines.Add(run);
            run = new Run();
            run.SetTextKey("HelpTip.TipRun4");
                run.SetForegroundKey(BrushKeys.C2);
            
                      block.Inlines.Add(run);
            run = new Run();
            run.SetTextKey("HelpTip.TipRun5");
                run.SetForegroundKey(BrushKeys.C2);
            
                      block.Inlines.Add(run);
            run = new Run();
            run.SetTextKey("HelpTip.TipRun6");
                run.SetForegroundKey(BrushKeys.SecurityName);
          
            block.Inlines.Add(run);
            run = new Run();
            run.SetTextKey("HelpTip.TipRun7");
                run.SetForegroundKey(BrushKeys.C2);
            
                      block.Inlines.Add(run);
            run = new Run();
            run.SetTextKey("HelpTip.TipRun8");
                run.SetForegroundKey(BrushKeys.SecurityName);
            
            block.Inlines.Add(run);
            // The vertical stack puts the run block first and the help line under it.
            panel.Children.Add(block);
            help.SetForegroundKey(BrushKeys.C2);
            help.TextDecorations = TextDecorations.Underline;
            help.HorizontalAlignment = HorizontalAlignment.Right;
            help.set_ui_text("HelpTip.TipWhatCanInput");
            panel.Children.Add(help);
            border.Child = panel;
            Content = border;

        }
    }
}
