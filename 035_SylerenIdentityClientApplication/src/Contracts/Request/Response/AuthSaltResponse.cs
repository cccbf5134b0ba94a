/*
 * Salt reply used by EncryptPasswordWidthSalt: Dsk is hashed with the client random, Ssv holds the
 * masked salt as base64, and Dsv keys the second mask.
 */
namespace Syleren.Identity.Client.Application.Contracts.Request.Response
{
    public class AuthSaltResponse
    {
        public string Code { get; set; }
        public string Msg { get; set; }
        public SaltData Result { get; set; }
    }

    public class SaltData
    {
        public string Dsk { get; set; }
        public string Dsv { get; set; }
        public string Ssv { get; set; }
    }
}
