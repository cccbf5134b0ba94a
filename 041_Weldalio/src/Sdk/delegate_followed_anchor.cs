/*
 * Parameterless callback with no return value.
 */
namespace Weldalio.Sdk
{

	public delegate void delegate_followed_anchor();
}
