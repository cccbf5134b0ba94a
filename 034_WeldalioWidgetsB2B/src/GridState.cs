/*
 * Defines two grid states, Nomal and GridSecuritesChanging, with no other values.
 */
namespace Weldalio.Widgets.B2B
{
	public enum GridState
	{
		Nomal, GridSecuritesChanging
	}
}
