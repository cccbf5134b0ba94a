/*
 * Captcha app ids, with a single member, pc_yhb, at zero.
 */
namespace Weldalio.Core
{
    public enum EnumCaptchaAppid
    {
        pc_yhb = 0,
    }
}
