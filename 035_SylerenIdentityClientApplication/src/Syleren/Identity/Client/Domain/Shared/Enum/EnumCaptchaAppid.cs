/*
 * Internal enum with one member, pc_yhb, which is zero and so the default.
 */
namespace Syleren.Identity.Client.Domain.Shared.Enum
{
    internal enum EnumCaptchaAppid
    {
        pc_yhb
    }
}
