/*
 * Login result; GetAuthPassportAsync rejects it when IsBad is set and otherwise sends UserID and
 * SessionID.
 */
namespace Syleren.Identity.Client.Application.Contracts.Response
{
    public class AuthSessionInfo
    {
        public bool IsBad { get; set; }
        public string UserID { get; set; }
        public string SessionID { get; set; }
    }
}
