/*
 * Declares an event that passes a Security to CustomSecurityCastDelegate handlers.
 */
namespace Weldalio.Sdk.ModuleModel
{

	public interface ISecurityCustomCastable
	{
		event CustomSecurityCastDelegate CustomSecurityCasted;
	}
}
