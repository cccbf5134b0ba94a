/*
 * Wraps the warning-push part of the remote API: reading and saving a user's push devices, reading
 * trigger records, and reading and saving the notification frequency. Every method builds its
 * endpoint with GetWarnUrl and sends the caller's request unchanged through IHttpRepository. It
 * then calls IsValid, so a non-zero status throws before Data is used. Reads fall back to a new
 * empty object or list when Data is missing. Writes require a boxed bool and map false to a
 * specific exception.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.UGD.Domain.Dto;
using Weldalio.UGD.Domain.Dto.WarnPush;
using Domain.Shared;
using Weldalio.UGD.Domain.Entity.WarnPush;
using Domain.Shared.Const;
using Domain.Shared.Exceptions;

namespace Weldalio.UGD.Domain.DomainService
{
    public class WarnPushDomainService
    {
        private readonly IHttpRepository _HttpRepository;
        
        public WarnPushDomainService(IHttpRepository
            repository)
        {
            _HttpRepository = repository;
        }

        /// <summary>
        /// 获取消息推送设置
        /// </summary>
        public async Task<WarnPushSettingData> GetSetting(WarnPushSettingGetRequest dto)
        {
            // Although this is a read, it uses a url-encoded POST, as does GetFrequencyAsync; only
            // GetPushRecords uses Get.
            var endpoint = Configs.WarnApiKeyGetWarnPushSetting.GetWarnUrl();
            var response = await _HttpRepository.PostUrlEncoded<WarnRequestBase, WarnPushSettingGetRequest,  WarnResponse<WarnPushSettingData>>(null, dto, endpoint);
            response.IsValid();
            // Missing data gives a new WarnPushSettingData whose UserId and PushInfo are both
            // null, not an empty list.
            if (response.Data == null)
            {
                return new WarnPushSettingData();
            }
            return response.Data;
        }
        
        /// <summary>
        /// 设置消息推送设置
        /// </summary>
        public async Task SetSetting(WarnPushSettingSetRequest dto)
        {
            var endpoint = Configs.WarnApiKeySetWarnPushSetting.GetWarnUrl();
            var response = await _HttpRepository.PostUrlEncoded<WarnRequestBase, WarnPushSettingSetRequest, WarnResponse<object>>(null, dto, endpoint);
            response.IsValid();
            // Null or non-bool Data means the reply is unusable and throws
            // HttpReturnNullOrEmptyException, while a bool false means the save was refused.
            if (response.Data == null || response.Data is bool == false)
            {
                throw new HttpReturnNullOrEmptyException(response.Status_Msg);
            }

            if ((bool)response.Data == false)
            {
                throw new WarnPushSettingSetFailedException(response.Status_Msg);
            }
        }
        
        /// <summary>
        /// 获取消息推送结果
        /// </summary>
        public async Task<IList<WarnPushRecordData>> GetPushRecords(WarnPushRecordGetRequest dto)
        {
            string endpoint = Configs.WarnApiKeyGetWarnPushRecord.GetWarnUrl();
            WarnResponse<IList<WarnPushRecordData>> response = await _HttpRepository.Get<WarnPushRecordGetRequest, WarnResponse<IList<WarnPushRecordData>>>(dto , endpoint);
            response.IsValid();
            // Both null and an empty list yield a new empty list, so callers can iterate without a
            // null check.
            if (response.Data == null || !response.Data.Any())
            {
                return new List<WarnPushRecordData>();
            }
            return response.Data;
        }
        
        /// <summary>
        /// 获取预警消息通知频率
        /// </summary>
        public async Task<WarnPushFrequency> GetFrequencyAsync(WarnPushFrequencyGetRequest dto)
        {
            var endpoint = Configs.WarnApiKeyGetWarnPushFrequency.GetWarnUrl();
            var response = await _HttpRepository.PostUrlEncoded<WarnRequestBase, WarnPushFrequencyGetRequest,  WarnResponse<WarnPushFrequency>>(null, dto, endpoint);
            response.IsValid();
            // A new WarnPushFrequency has Frequency 0, so a missing reply reads the same as a
            // stored value of 0.
            if (response.Data == null)
            {
                return new WarnPushFrequency();
            }
            return response.Data;
        }
        
        /// <summary>
        /// 设置预警消息通知频率
        /// </summary>
        public async Task SetFrequencyAsync(WarnPushFrequencySetRequest dto)
        {
            var endpoint = Configs.WarnApiKeySetWarnPushFrequency.GetWarnUrl();
            var response = await _HttpRepository.PostUrlEncoded<WarnRequestBase, WarnPushFrequencySetRequest, WarnResponse<object>>(null, dto, endpoint);
            response.IsValid();
            if (response.Data == null || response.Data is bool == false)
            {
                
                throw new HttpReturnNullOrEmptyException(response.Status_Msg);
            }

            if ((bool)response.Data == false)
            {
                throw new WarnPushFrequencySetFailedException(response.Status_Msg);
            }
        }
    }
}
