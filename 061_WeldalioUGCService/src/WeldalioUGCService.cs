/*
 * Sends header scheme requests over HTTP and turns every outcome into a response object instead of
 * an exception. The scheme list is read with a GET whose query comes from the request's version,
 * language and protocol version. Each write goes through one POST helper, which checks the request
 * header, sends the request as a JSON body and deserializes the reply. Every call builds its own
 * HttpClient with the caller's cookies, its platform header and a five second timeout.
 */
using Weldalio.Core.Common;
using Weldalio.Core.Common.Extensions;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Weldalio.UGC.Service
{
    public class WeldalioUGCService : IUGCService
    {
        /// <summary>
        /// Each write method only picks the endpoint; PostAsync does the checking, sending and
        /// error handling.
        /// </summary>
        public async Task<ResponseDto> ChangeHeadOrderAsync(ChangeHeadOrderParams moveHeadRequestDto)
            => await PostAsync<ResponseDto>(WEbHeaderConstDefines.ChangeOrderUrl, moveHeadRequestDto);

        public async Task<ResponseDto> AddNewHeadGroupAsync(AddOrUpdateHeadGroupRequestParams createOrModifyHeadRequestDto)
            => await PostAsync<ResponseDto>(WEbHeaderConstDefines.AddHeadSchemeUrl, createOrModifyHeadRequestDto);

        public async Task<ResponseDto> DeleteHeadGroupAsync(DeleteHeadNameParams deleteHeadNameDto)
            => await PostAsync<ResponseDto>(WEbHeaderConstDefines.DeleteHeadNameUrl, deleteHeadNameDto);

        /// <summary>
        /// This method skips HeadVerify, so a null request or Head shows up as a caught
        /// NullReferenceException and a failure that carries its message.
        /// </summary>
        public async Task<HeadGroupDto> FetchAllHeadSchemeAsync(RequestParamsBase getParams)
        {
            try
            {
                // The caller's CookieContainer goes to the handler, so its cookies are sent with
                // the request and cookies set by the server are stored back into it.
                var httpClientHandler = new HttpClientHandler
                {
                    CookieContainer = getParams.Head.Cookies,
                };

                // Disposing the client also disposes the handler it was built with, and each call
                // makes a new pair.
                using var httpClient = new HttpClient(httpClientHandler);
                httpClient.Timeout = System.TimeSpan.FromSeconds(5);
                httpClient.DefaultRequestHeaders.Add("App-platform", getParams.Head.AppPlatform);

                // The list address is formatted and used as it is, while the POST addresses pass
                // through HttpsManager.ConvertUrl.
                return JsonConvert.DeserializeObject<HeadGroupDto>(await httpClient.GetStringAsyncWithLog(
                    string.Format(WEbHeaderConstDefines.GetHeadSchemeUrl,
                    getParams.Version, getParams.Language, getParams.ProtocolVersion)));
            }
            catch (System.Exception e)
            {
                // Any failure, such as the timeout or bad JSON, becomes status -1 with the
                // exception's message.
                return HeadGroupDto.CreareDefault(e.Message, e);
            }
        }

        public async Task<ResponseDto> SwitchSchemeInUseAsync(SwitchSchemeInUseParams switchParams)
            => await PostAsync<ResponseDto>(WEbHeaderConstDefines.SwitchHeadInUseUrl, switchParams);

        public async Task<ResponseDto> UpdateHeadGroupAsync(AddOrUpdateHeadGroupRequestParams createOrModifyHeadRequestDto)
            => await PostAsync<ResponseDto>(WEbHeaderConstDefines.ModifyHeadInUseUrl, createOrModifyHeadRequestDto);

        public async Task<ResponseDto> UpdateHeadGroupNameAsync(UpdateHeadGroupNameParams modifyHeadNameDto)
            => await PostAsync<ResponseDto>(WEbHeaderConstDefines.ModifyHeadNameUrl, modifyHeadNameDto);

        /// <summary>
        /// The failure results are ResponseDto objects cast with as. The cast keeps them only when
        /// T is ResponseDto itself, which is what every caller here uses.
        /// </summary>
        private async Task<T> PostAsync<T>(string url, RequestParamsBase requestDtoBase)
            where T : ResponseDto
        {
            try
            {
                // Returns a failure without any network call when the request, its Head or its
                // cookies are missing.
                if (!HeadVerify(requestDtoBase))
                {
                    return ResponseDto.CreareDefault(_headerInvalidMessagge, new System.InvalidOperationException(_headerInvalidMessagge)) as T;
                }

                var httpClientHandler = new HttpClientHandler
                {
                    CookieContainer = requestDtoBase.Head.Cookies,
                };

                using var httpClient = new HttpClient(httpClientHandler);
                httpClient.Timeout = System.TimeSpan.FromSeconds(5);
                httpClient.DefaultRequestHeaders.Add("App-platform", requestDtoBase.Head.AppPlatform);

                using var request = new HttpRequestMessage();
                request.Method = HttpMethod.Post;
                request.RequestUri = new System.Uri(HttpsManager.ConvertUrl(url));
                // Head is marked JsonIgnore, so the body holds only the request's own fields,
                // including version, lang, client_id and protocol_version.
                var stringContent = new StringContent(JsonConvert.SerializeObject(requestDtoBase), System.Text.Encoding.UTF8, requestDtoBase.Head.ContentType);
                request.Content = stringContent;
                // This replaces the header that StringContent built, which carried a UTF-8
                // charset, so the header sent holds only the media type. A null ContentType throws
                // here and is caught below.
                request.Content.Headers.ContentType = new MediaTypeHeaderValue(requestDtoBase.Head.ContentType);

                // The HTTP status is not checked; whatever body comes back is deserialized, and
                // callers read the outcome from StateCode in that body.
                using var response = await httpClient.SendAsync(request);
                return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
            }
            catch (System.Exception e)
            {
                return ResponseDto.CreareDefault(e.Message, e) as T;
            }
        }

        /// <summary>
        /// Checks only the request, its Head and its Cookies; ContentType and AppPlatform are not
        /// checked.
        /// </summary>
        private bool HeadVerify(RequestParamsBase requestDtoBase)
            => requestDtoBase != null
            && requestDtoBase.Head != null
            && requestDtoBase.Head.Cookies != null;

        private readonly string _headerInvalidMessagge = "Doesn't pass RequestDto Header Verifying. Please Check the params!";
    }

    /// <summary>
    /// Transport settings for one call. The NotNull attributes are compile-time annotations and
    /// check nothing when the code runs.
    /// </summary>
    public class UGCRequestHeader
    {
        [NotNull]
        public CookieContainer Cookies { get; set; }

        [NotNull]
        public string ContentType { get; set; }

        [NotNull]
        public string AppPlatform { get; set; }
    }

    public class RequestParamsBase
    {
        [JsonIgnore]
        [NotNull]
        public UGCRequestHeader Head { get; set; }

        [JsonProperty("version")]
        public long Version { get; set; }

        [JsonProperty("lang")]
        [NotNull]
        public string Language { get; set; }

        [JsonProperty("client_id")]
        public string ClientId { get; set; }

        /// <summary>
        /// Defaults to 2 when the caller leaves it unset. It goes into both the POST body and the
        /// list query.
        /// </summary>
        [JsonProperty("protocol_version")]
        public int ProtocolVersion { get; set; } = 2;
    }

    public class AddOrUpdateHeadGroupRequestParams : RequestParamsBase
    {
        [JsonProperty("head_scheme")]
        public Weldalio.Table.BaseModel.SchemeDto SchemeDto { get; set; }
    }

    public class ChangeHeadOrderParams : RequestParamsBase
    {
        [JsonProperty("id")]
        [NotNull]
        public string ID { get; set; }

        [JsonProperty("new_order")]
        [NotNull]
        public int NewOrder { get; set; }
    }

    public class SwitchSchemeInUseParams : RequestParamsBase
    {
        [JsonProperty("id")]
        public string ID { get; set; }
    }

    public class UpdateHeadGroupNameParams : RequestParamsBase
    {
        [JsonProperty("id")]
        public string ID { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }

    public class DeleteHeadNameParams : RequestParamsBase
    {
        [JsonProperty("id")]
        public string ID { get; set; }
    }

    public interface IUGCService
    {
        Task<HeadGroupDto> FetchAllHeadSchemeAsync(RequestParamsBase getParams);

        Task<ResponseDto> ChangeHeadOrderAsync(ChangeHeadOrderParams moveHeadRequestDto);

        Task<ResponseDto> SwitchSchemeInUseAsync(SwitchSchemeInUseParams switchParams);

        Task<ResponseDto> AddNewHeadGroupAsync(AddOrUpdateHeadGroupRequestParams udParams);

        Task<ResponseDto> UpdateHeadGroupAsync(AddOrUpdateHeadGroupRequestParams createOrModifyHeadRequestDto);

        Task<ResponseDto> UpdateHeadGroupNameAsync(UpdateHeadGroupNameParams modifyHeadNameDto);

        Task<ResponseDto> DeleteHeadGroupAsync(DeleteHeadNameParams deleteHeadNameDto);
    }
}
