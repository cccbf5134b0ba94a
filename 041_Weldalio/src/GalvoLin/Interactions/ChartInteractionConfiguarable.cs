/*
 * Switches for keeping data in bounds and for showing the crosshair and tooltip, plus the cross
 * visual and a replaceable WPF ToolTip.
 */
using System.Windows.Controls;
using GalvoLin.Abstractions;
namespace GalvoLin.Interactions
{
	public interface ChartInteractionConfiguarable
	{
        bool TryDataInBounds { get; set; }
        
        bool IsCrossShow { get; set; }
        
        bool IsToolTipShow { get; set; }
        CrossVisual Cross { get; }

        ToolTip Tip { get; set; }
    }
}
