/*
 * Asynchronous news requests keyed by info type and security. The news and report calls page with
 * a NewsRequestType and a string offset. Tape-reading news takes the latest date instead.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Sdk;
using System.Threading.Tasks;

namespace Weldalio.Sdk
{
    public interface INewsRequestInterface
    {
        Task<InfoReplyData> RequestOtherInfoRoutesNews(InfoType info_field);
        Task<InfoReplyData> RequestSecurityInfoNews(InfoType info_field, Security security);
        Task<NewsReplyData> RequestNews(InfoType info_field, Security security, NewsRequestType newsRequestType, string reqOffset);
        Task<InfoReplyData> RequestJalsavanTapeReadingNews(Security security, System.DateTime jiepan_lasetest_date_time);
        Task<NewsResearchReportReplyData> RequestReport(Security security, NewsRequestType newsRequestType, string reqOffset);
    }
}
