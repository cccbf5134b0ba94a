/*
 * UrlParam goes into the getTicket query as given; Phrase goes through MakeQueryString.
 */
namespace Syleren.Identity.Client.Application.Contracts.Request
{
    public class AuthVerifyCodeImgCheckRequest : AuthRequestBase
    {
        public string UrlParam { get; set; }
        public string Phrase { get; set; }
    }
}
