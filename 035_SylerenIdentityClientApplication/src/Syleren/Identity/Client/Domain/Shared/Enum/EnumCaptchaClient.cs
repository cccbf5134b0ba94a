namespace Syleren.Identity.Client.Domain.Shared.Enum
{
    /// <summary>
    /// The client kind sent as captcha_type with the SMS and captcha requests.
    /// </summary>
    internal enum EnumCaptchaClient
    {
        Web
    }
}
