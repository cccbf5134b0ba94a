/*
 * Declares a settable WPF Pen, CrossPen, for configuring an axis visual.
 */
using System.Windows.Media;
namespace GalvoLin.Abstractions
{
	public interface IAxisVisualConfiguare
	{
		Pen CrossPen { get; set; }
	}
}
