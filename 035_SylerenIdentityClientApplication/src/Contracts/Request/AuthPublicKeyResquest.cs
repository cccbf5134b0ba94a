/*
 * Carries only the base fields, as the public key GET needs nothing else.
 */
namespace Syleren.Identity.Client.Application.Contracts.Request
{
    public class AuthPublicKeyResquest : AuthRequestBase
    {
    }
}
