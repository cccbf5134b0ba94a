/*
 * ImgUID is sent as iuk; UrlParam is placed before it in the getImg query unchanged.
 */
namespace Syleren.Identity.Client.Application.Contracts.Request
{
    public class AuthVerifyCodeImgRequest:AuthRequestBase
    {
        public string ImgUID { get; set; }
        public string UrlParam { get; set; }
    }
}
