/*
 * Three tooltip modes numbered 0 to 2: LeftEliminate, RightEliminate, None.
 */
using System.Windows;
namespace GalvoLin.Interactions
{
	public enum ToolTipBehavior
	{
		LeftEliminate,
		RightEliminate,
		None
	}
}
