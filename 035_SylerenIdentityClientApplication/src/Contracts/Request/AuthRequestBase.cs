/*
 * Settings every request shares; Validate, reached through Helpers.Validate, only rejects an empty
 * AuthCenterHost, the base of the request URLs.
 */
using System;

namespace Syleren.Identity.Client.Application.Contracts.Request
{
    public class AuthRequestBase
    {
        public string SecurityHost { get; set; } = "http://security.authcenter.example";
        public string AuthCenterHost { get; set; }
        public string AuthCenterPort { get; set; }
        public string AppId { get; set; }

        internal void Validate()
        {
            if (string.IsNullOrEmpty(AuthCenterHost))
            {
                throw new ArgumentNullException(nameof(AuthCenterHost));
            }
            
        }
    }
}
