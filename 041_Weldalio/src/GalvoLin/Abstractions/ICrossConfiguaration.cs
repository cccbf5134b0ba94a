/*
 * Toggles for showing a crosshair's X line, Y line, whole cross and label, plus the two WPF Line
 * shapes.
 */
using System.Windows.Shapes;
namespace GalvoLin.Abstractions
{
	public interface ICrossConfiguaration
	{
	    bool IsYShow { get; set; }

	    bool IsXShow { get; set; }

	    bool IsCrossShow { get; set; }

        bool IsLabelShow { get; set; }
        Line X { get; }

        Line Y { get; }
    }
}
