/*
 * Callback receiving the Security raised by ISecurityCustomCastable's event.
 */
using Weldalio.Core;
namespace Weldalio.Sdk.ModuleModel
{
	public delegate void CustomSecurityCastDelegate(Security security);
}
