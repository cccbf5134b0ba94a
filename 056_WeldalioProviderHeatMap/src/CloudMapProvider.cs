/*
 * Fetches heat map data by posting an empty JSON body to a fixed endpoint through the accessor's
 * HTTP provider, then deserializes the reply with its JSON provider. A zero status code copies the
 * data into the response as success. Any other code, or an exception during the request or
 * parsing, becomes a failure with a message returned rather than thrown.
 */
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.DataAccess.DataProviders;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Plugins;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;

namespace Weldalio.Provider.HeatMap;

internal class CloudMapProvider : IQueryCloudMapProvider
{
    /// <summary>
    /// Supplies the context cookie plus the HTTP and JSON providers used on each query.
    /// </summary>
    private readonly IDataAccessor _dataAccessor;
    const string url = "https://cloud.example/accelerate/query-cache/heatmap-stock/v1/get";
    public CloudMapProvider(IDataAccessor dataAccessor)
    {
        _dataAccessor = dataAccessor;
    }

    /// <inheritdoc />
    public async Task<IQueryCloudMapResponse> QueryCloudMapInfoAsync(IQueryCloudMapParameters parameters)
    {
        var result = new CloudMapDataResponse();

        // Parameters are dereferenced before the try block, so a null argument throws to the
        // caller instead of becoming a failure response.
        var headers = new Dictionary<string, string> {
            { "User-Agent",     "cloud-map-weldalio-"+parameters.AppVersion                },
            { "Accept-Encoding","gzip" }};
        // Stays empty when there is no context provider or when its cookie is null or empty.
        string cookie = string.Empty;
        var accessorCookie = _dataAccessor.ContextProvider?.Cookie;
        if (!string.IsNullOrEmpty(accessorCookie))
        {
            cookie = accessorCookie;
        }
        //加入内容
        using var httpContent = new StringContent("{}");
        httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json"); // 指定请求头内Content-type值        
                                                                                        //开始调用

        try
        {
            var response = await _dataAccessor.DataProviders.HttpProvider.HttpPostStringAsync(url, httpContent, cookie, headers);
            // If this yields null, the status check below throws and the general catch reports it
            // as a failure.
            var apiResponse = _dataAccessor.ToolsProviders.JsonProvider.Deserialize<CloudMapResponse>(response);
            if (apiResponse.StatusCode == 0)
            {
                result.Data = apiResponse.Data;
                result.ErrorCode = BussinessResponseCode.Success;
            }
            else
            {
                result.ErrorCode = BussinessResponseCode.Fail;
                result.ErrorMsg = apiResponse.StatusMsg;
            }
        }
        catch (JsonException je)
        {
            //Json解析出来的异常
            result.ErrorCode = BussinessResponseCode.Fail;
            // Parse failures are caught ahead of the general handler and are tagged separately in
            // the message.
            result.ErrorMsg = $"JsonException：{je.Message}";
        }
        catch (Exception exp)
        {
            //未知的异常
            result.ErrorCode = BussinessResponseCode.Fail;
            result.ErrorMsg = $"UnknowException：{exp.Message}";
        }

        return result;
    }
}
