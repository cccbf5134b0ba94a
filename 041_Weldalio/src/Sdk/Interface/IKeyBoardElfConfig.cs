/*
 * Holds the keyboard type and registers a KeyboardHandler callback.
 */
using Weldalio.Core;
namespace Weldalio.Sdk.Interface
{
	public interface IKeyBoardElfConfig
	{
		KeyBoardType keyBoardType { get; set; }
		void RegisterHandleKeyboardHandle(KeyboardHandler args);

	}
}
