/*
 * Reports whether the given Rect can be selected.
 */
using System.Windows;
namespace Weldalio.Sdk.ModuleModel
{
	public interface i_can_selecteable
	{
		bool is_can_selected(Rect rect);
	}
}
