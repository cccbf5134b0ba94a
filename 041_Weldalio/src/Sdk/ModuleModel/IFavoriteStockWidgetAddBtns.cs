/*
 * Adds a button with an icon, tip text and mouse-down handler to the favorites panel.
 */
using System.Windows.Input;
namespace Weldalio.Sdk.ModuleModel
{

	public interface IFavoriteStockWidgetAddBtns
	{
		void AddBtnToFavoritePanel(string icon, string tip, MouseButtonEventHandler mouseDownHandler);
	}
}
