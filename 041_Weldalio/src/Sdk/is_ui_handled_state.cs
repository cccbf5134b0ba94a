/*
 * Two handling states: none is 0, handle is 1.
 */
namespace Weldalio.Sdk
{
	public enum is_ui_handled_state
	{
		none,
		handle
	}
}
