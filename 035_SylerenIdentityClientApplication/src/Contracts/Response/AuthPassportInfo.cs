/*
 * Typed result of GetAuthPassportAsync; it declares no members of its own.
 */
namespace Syleren.Identity.Client.Application.Contracts.Response
{
    public class AuthPassportInfo
    {
    }
}
