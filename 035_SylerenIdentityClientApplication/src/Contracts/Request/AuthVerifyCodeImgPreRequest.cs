/*
 * Needs only the base fields; the pre-handle call adds its fixed query values itself.
 */
namespace Syleren.Identity.Client.Application.Contracts.Request
{
    public class AuthVerifyCodeImgPreRequest:AuthRequestBase
    {

    }
}
