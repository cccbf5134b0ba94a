/*
 * Hides or shows every tab header by setting each TabItem's Visibility. Collapsed also takes the
 * header out of layout. Cast throws if any item is not a TabItem.
 */
using System.Linq;
using System.Windows.Controls;

namespace CynoLix
{
	public static class TabControlExtension
	{
		public static void HideHeader(this TabControl tab)
		{
			tab.Items.Cast<TabItem>()
				.ToList().ForEach(t => t.Visibility = System.Windows.Visibility.Collapsed);
		}

		public static void ShowHeader(this TabControl tab)
		{
			tab.Items.Cast<TabItem>()
				.ToList().ForEach(t => t.Visibility = System.Windows.Visibility.Visible);
		}
	}
}
