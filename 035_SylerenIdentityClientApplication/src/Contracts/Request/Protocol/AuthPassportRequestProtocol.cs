/*
 * Requests a passport for an existing login session. It checks the session, app info and ability,
 * fills sorted form fields from the request and app info, converts the query string to GBK bytes
 * and posts it to /verify2, returning the typed reply from service.Process.
 */
using System;
using System.Threading.Tasks;
using Syleren.Identity.Client.Application.Auth.V1;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Syleren.Identity.Client.Application.Contracts.Request.Interface;
using Syleren.Identity.Client.Application.Contracts.Response;

using Syleren.Identity.Client.Application.Contracts.Dto;

namespace Syleren.Identity.Client.Application.Contracts.Request.Protocol
{
    static class AuthPassportRequestProtocol
    {
        // 请求票据
        public static async Task<Response<AuthPassportInfo>> GetAuthPassportAsync(this AuthCenterService service, AuthPassportRequest request, IAppInfo info, IAuthProtocolAbility ability)
        {
            // A missing or bad session, null info or null ability each throw ArgumentNullException
            // naming request.
            if ((request?.SessionInfo is null) || request.SessionInfo.IsBad || info == default || ability is null)
            {
                throw new ArgumentNullException(nameof(request));
            }
            // Most values are fixed; imei, userid, sessionid, qsid and version come from the
            // request, and securities from info.ProductName.
            var kvDict = new SortedDictionary<string, string>
            {
                { "reqtype", "verify"},
                { "product", "S01"},
                { "imei", request.Imei},
                { "userid",request.SessionInfo.UserID},
                { "sessionid", request.SessionInfo.SessionID},
                { "qsid", request.QsId},
                { "version", request.Version},
                { "sdsn", ""},
                { "securities", info.ProductName},
                { "nohqlist", "0"},
                { "newwgflag", "3"},
            };
            if (!string.IsNullOrEmpty(request.MarketDownGrade))
            {
                // The indexer adds the key only when a downgrade list is given; an empty value
                // leaves the field out.
                kvDict["right_down_list"] = request.MarketDownGrade;
            }

            var query_string = ability.MakeQueryString(kvDict);
            // The body is the GBK bytes of the query string, labelled as form-urlencoded.
            var gbk_query_string = ability.ToGBKBytes(query_string);
            var url = request.AuthCenterHost + "/verify2";

            var post_content = new ByteArrayContent(gbk_query_string);
            post_content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");

            HttpRequestMessage reqMsg = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = post_content
            };

            return await service.Process<AuthPassportInfo>(reqMsg, request, nameof(GetAuthPassportAsync));
        }

    }
}
