/*
 * Holds a dock Grid, a float-move flag and a write-only supertrade flag.
 */
using System.Windows.Controls;
namespace Weldalio.Sdk.ModuleModel
{
	public interface i_set_dock_grid
	{
		Grid dock_grid { get; set; }

		bool is_can_move_float { get; set; }

		bool is_show_supertrade { set; }
	}
}
