/*
 * A per-request trace record with every member settable. It holds identifiers for the app, page,
 * request type, pack type, trace and user, along with the server and client IP strings and the
 * request text with its total count. It also carries country, province, city and ISP fields, an
 * IELKTraceTime object of timestamps, and eleven double fields from T76 to T21.
 */
using Weldalio.Core.DataModel.Enum;

namespace Weldalio.Core.Interfaces.ELK
{
    public interface IElkTraceInfo
    {
        string Appid { get; set; }
        string Pageid { get; set; }
        string Requesttype { get; set; }
        StatisticPackType PackType { get; set; }

        string Traceid { get; set; }

        string Var { get; set; }

        string Serverip { get; set; }

        int TotalCount { get; set; }

        string RequestStr { get; set; }

        string LogTime { get; set; }

        string Uid { get; set; }

        string Cip { get; set; }

        string XRealIp { get; set; }

        string Nts { get; set; }

        string ElkCountry { get; set; }

        string ElkProvince { get; set; }

        string ElkCity { get; set; }

        string ElkIsp { get; set; }

        IELKTraceTime TraceTime { get; set; }

        double T76 { get; set; }

        double T65 { get; set; }

        double T54 { get; set; }

        double T43 { get; set; }

        double T32 { get; set; }


        double T71 { get; set; }

        double T61 { get; set; }

        double T51 { get; set; }

        double T41 { get; set; }

        double T31 { get; set; }

        double T21 { get; set; }


    }
}
