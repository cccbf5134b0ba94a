/*
 * Posts a login error, with its track info and login account, to APM.
 */
using Syleren.Identity.Client.Application.Contracts.Dto;

namespace Weldalio.Api.Quotes.Trace
{
    public interface ILoginPostLogToApmService
    {
        void LoginErrorPostLogToApm(TrackInfo ampInfo, string LoginAccount);
    }
}
