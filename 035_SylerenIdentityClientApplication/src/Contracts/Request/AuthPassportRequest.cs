/*
 * Input for GetAuthPassportAsync: the login session plus client fields; MarketDownGrade defaults
 * to empty, which leaves right_down_list out.
 */
using Syleren.Identity.Client.Application.Contracts.Response;
using System;

namespace Syleren.Identity.Client.Application.Contracts.Request
{
    public class AuthPassportRequest:AuthRequestBase
    {
        public string QsId { get; set; }
        public string Version { get; set; }
        public string Imei { get; set; }
        public AuthSessionInfo SessionInfo { get; set; }
        public string MarketDownGrade { get; set; } = "";
    }
}
