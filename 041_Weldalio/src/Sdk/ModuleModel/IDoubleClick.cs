/*
 * Declares an event whose handlers take a sender and an action string and return a bool.
 */
namespace Weldalio.Sdk.ModuleModel
{
	public interface IDoubleClick
	{
		event WeldalioDoubleClickHandler WeldalioDoubleClick;
	}
}
