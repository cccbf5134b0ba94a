/*
 * Sends JSON POST requests for two kinds of data, specific and interval, and turns each outcome
 * into a response object carrying a business error code, so exceptions do not reach the caller. A
 * public entry method serializes the query parameters. An internal method picks the default
 * endpoint and interprets the reply. A private method builds the headers and posts through the
 * accessor's HTTP provider. The accessor given to the constructor supplies the platform flag, the
 * cookie and the HTTP provider on every call. Each failure becomes SerializeError, NetWorkError or
 * ParseError according to the step where it happens.
 */
using Weldalio.Sdk.DataApi;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.DataAccess.DataProviders;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;

namespace Weldalio.Provider.TelsatixCommon
{
    internal class TelsatixDataProvider : ITelsatixDataProvider
    {
        /// <summary>
        /// Default endpoints, used whenever the caller passes a null or empty URL.
        /// </summary>
        public static readonly string TelsatixSpecificDataUrl = "https://data.example/fetch-data-server/fetch/v1/specific_data";
        public static readonly string TelsatixIntervalDataUrl = "https://data.example/fetch-data-server/fetch/v1/interval_data";

        /// <summary>
        /// Source of the context values (app flag, cookie) and of the HTTP provider; these are read
        /// at send time, not cached here.
        /// </summary>
        private readonly IDataAccessor _dataAccessor;

        public TelsatixDataProvider(IDataAccessor dataAccessor)
        {
            _dataAccessor = dataAccessor;
        }

        /// <summary>
        /// Returns the response text, or null when the reply is null or empty or when anything
        /// throws. The exception is only traced, so callers see null and report it as a network
        /// error.
        /// </summary>
        private async Task<string> RequestTelsatixDataAsync(string requestUrl, string requestBody, IDictionary<string, string> headerParams = null)
        {
            try
            {
                using var httpContent = new StringContent(requestBody);
                httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                // The Platform header comes from the context and is set before the caller's
                // headers are applied.
                httpContent.Headers.Add("Platform", _dataAccessor.ContextProvider.AppFlag);
                
                if(headerParams != null)
                {
                    foreach ( var header in headerParams)
                    {
                        httpContent.Headers.Add(header.Key, header.Value);
                    }
                }
                // Source-Id falls back to PC only when the caller's headers did not supply one, so
                // a caller value takes precedence.
                if(!httpContent.Headers.Contains("Source-Id"))
                {
                    httpContent.Headers.Add("Source-Id", "PC");
                }
                // Sends the context cookie with the request; the last argument is passed as null.
                var success = await _dataAccessor.DataProviders.HttpProvider.HttpPostStringAsync(requestUrl, httpContent, _dataAccessor.ContextProvider.Cookie, null);
                if (!string.IsNullOrEmpty(success))
                {
                    return success;
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError($"Telsatix request to {requestUrl} failed: {e}");
            }
            return null;
        }

        /// <summary>
        /// Null response text gives NetWorkError. A reply with StatusCode 0 gives Success. Any
        /// other status gives ParseError with the server's StatusMsg and whatever Data came back. A
        /// deserialization exception gives SerializeError with its message.
        /// </summary>
        internal async Task<ITelsatixSpecificDataResponse> RequestSpecificDataAsync(string requestModel, string requestUrl = null, IDictionary<string, string> headerParams = null)
        {
            try
            {
                if (string.IsNullOrEmpty(requestUrl))
                {
                    requestUrl = TelsatixSpecificDataUrl;
                }
                var responseText = await RequestTelsatixDataAsync( requestUrl, requestModel, headerParams);
                // A response body that is the JSON literal null also deserializes to null here,
                // and so falls through to NetWorkError below.
                var result = responseText == null ? null : JsonSerializer.Deserialize<ResponseSpecificModel>(responseText);
                if (result != null)
                {
                    if (result?.StatusCode == 0)
                    {
                        return new TelsatixSpecificDataResponse
                        {
                            Data = result.Data,
                            ErrorCode = BussinessResponseCode.Success
                        };
                    }
                    else
                    {
                        return new TelsatixSpecificDataResponse
                        {
                            Data = result.Data,
                            ErrorCode = BussinessResponseCode.ParseError,
                            ErrorMsg = result?.StatusMsg,
                        };
                    }
                }
            }
            catch (Exception e)
            {
                return new TelsatixSpecificDataResponse
                {
                    Data = null,
                    ErrorCode = BussinessResponseCode.SerializeError,
                    ErrorMsg = e.Message,
                };
            }

            // Reached when no text came back or the text deserialized to null.
            return new TelsatixSpecificDataResponse
            {
                Data = null,
                ErrorCode = BussinessResponseCode.NetWorkError,
            };
        }

        /// <summary>
        /// Maps results the same way as the specific-data method, but uses the interval endpoint
        /// and the interval model types.
        /// </summary>
        internal async Task<ITelsatixIntervalDataResponse> RequestIntervalDataAsync(string requestModel, string requestUrl = null, IDictionary<string, string> headerParams = null)
        {
            try
            {
                if (string.IsNullOrEmpty(requestUrl))
                {
                    requestUrl = TelsatixIntervalDataUrl;
                }
                var responseText = await RequestTelsatixDataAsync(requestUrl, requestModel, headerParams);
                var result = responseText == null ? null : JsonSerializer.Deserialize<ResponseIntervalModel>(responseText);
                if (result != null)
                {
                    if (result?.StatusCode == 0)
                    {
                        return new TelsatixIntervalDataResponse
                        {
                            Data = result.Data,
                            ErrorCode = BussinessResponseCode.Success
                        };
                    }
                    else
                    {
                        return new TelsatixIntervalDataResponse
                        {
                            Data = result.Data,
                            ErrorCode = BussinessResponseCode.ParseError,
                            ErrorMsg = result?.StatusMsg,
                        };
                    }
                }
            }
            catch (Exception e)
            {
                return new TelsatixIntervalDataResponse
                {
                    Data = null,
                    ErrorCode = BussinessResponseCode.SerializeError,
                    ErrorMsg = e.Message,
                };
            }

            return new TelsatixIntervalDataResponse
            {
                Data = null,
                ErrorCode = BussinessResponseCode.NetWorkError,
            };
        }

        /// <summary>
        /// Serializes the query and hands the JSON to RequestSpecificDataAsync. If serialization
        /// fails, it returns an already completed task carrying SerializeError, and no request is
        /// sent.
        /// </summary>
        public Task<ITelsatixSpecificDataResponse> RequestTelsatixSpecificDataAsync(IQueryTelsatixSpecificParameters request, string requestUrl = null, IDictionary<string, string> headerParams = null)
        {
            string sJsonStr = string.Empty;
            try
            {
                // The concrete model is serialized by its own type. Any other implementation is
                // serialized with the interface as the declared type, so System.Text.Json writes
                // only the interface's properties.
                if (request is RequestSpecificDataModel oRequest)
                {
                    sJsonStr = JsonSerializer.Serialize(oRequest);
                }
                else
                {
                     sJsonStr = JsonSerializer.Serialize(request);
                }

            }
            catch (Exception e)
            {
                return Task.FromResult<ITelsatixSpecificDataResponse>(new TelsatixSpecificDataResponse
                {
                    Data = null,
                    ErrorCode = BussinessResponseCode.SerializeError,
                    ErrorMsg = e.Message,
                });
            }
            
            return RequestSpecificDataAsync(sJsonStr, requestUrl,headerParams);
        }

        /// <summary>
        /// Interval counterpart of the method above, with the same serialization rules and error
        /// handling.
        /// </summary>
        public Task<ITelsatixIntervalDataResponse> RequestTelsatixIntervalDataAsync(IQueryTelsatixIntervalParameters request, string requestUrl = null, IDictionary<string, string> headerParams = null)
        {
            string sJsonStr = string.Empty;
            try
            {
                if (request is RequestIntervalDataModel oRequest)
                {
                    sJsonStr = JsonSerializer.Serialize(oRequest);
                }
                else
                {
                    sJsonStr = JsonSerializer.Serialize(request);
                }
            }
            catch (System.Exception e)
            {
                return Task.FromResult<ITelsatixIntervalDataResponse>(new TelsatixIntervalDataResponse
                {
                    Data = null,
                    ErrorCode = BussinessResponseCode.SerializeError,
                    ErrorMsg = e.Message,
                });
            }
            return RequestIntervalDataAsync(sJsonStr, requestUrl, headerParams);
        }
    }
}
