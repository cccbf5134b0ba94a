/*
 * Binds a Grid's Background to a named resource, so the brush follows changes to that resource.
 */
using System.Windows.Controls;

namespace CynoLix
{
	public static class GridExtension
	{
		public static void SetBackgroundKey(this Grid grid, string background_key)
		{
			grid.SetResourceReference(Panel.BackgroundProperty, background_key);
		}
	}
}
