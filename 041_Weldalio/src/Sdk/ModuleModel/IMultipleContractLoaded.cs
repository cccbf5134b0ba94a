/*
 * Declares a callback receiving a WeldalioWindow for multiple loaded contracts.
 */
using Weldalio.UI.Controls;
namespace Weldalio.Sdk.ModuleModel
{
	public interface IMultipleContractLoaded
	{
		void MultipleContractLoaded(WeldalioWindow weldalioWindow);
	}
}
