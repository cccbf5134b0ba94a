/*
 * Serves the app's warning-push features: push records, push settings and push frequency. Each
 * method maps the contract DTO to a domain request with AutoMapper and calls
 * WarnPushDomainService; the getters then turn the domain result into a contract DTO. The record
 * and setting calls validate the DTO first, so invalid input stops before any mapping or domain
 * call. GetSetting builds its result by hand, splitting push records into one Weldalio entry and a
 * list of other clients, the same split the StockWarnSetting mapping uses.
 */
namespace Weldalio.UGD.Application.Service
{
    #region

    using System.Linq;

    using FluentValidation;

    using Weldalio.UGD.Application.Contracts.Service;
    using Weldalio.UGD.Domain.Dto.WarnPush;
    using Weldalio.UGD.Domain.DomainService;

    #endregion

    public class WarnPushApplicationService : IWarnPushApplicationService
    {
        #region Fields

        /// <summary>
        /// This is the domain service that every public method ends up calling.
        /// </summary>
        private readonly WarnPushDomainService service;

        private readonly AutoMapper.IMapper mapper;
        /// <summary>
        /// There is one validator per DTO type, covering records, setting reads and setting writes;
        /// the frequency methods have none.
        /// </summary>
        private readonly FluentValidation.IValidator <Contracts.Dto.WarnPush.WarnPushRecordGetDto> recordValidator;

        private readonly FluentValidation.IValidator <Contracts.Dto.WarnPush.WarnPushSettingGetDto> settingGetValidator;

        private readonly FluentValidation.IValidator <Contracts.Dto.WarnPush.WarnPushSettingSetDto> settingSetValidator;

        #endregion

        #region Ctor

        public WarnPushApplicationService(
          WarnPushDomainService service,
          AutoMapper.IMapper mapper,
          FluentValidation.IValidator <Contracts.Dto.WarnPush.WarnPushRecordGetDto> recordValidator,
          FluentValidation.IValidator <Contracts.Dto.WarnPush.WarnPushSettingGetDto> settingGetValidator,
          FluentValidation.IValidator <Contracts.Dto.WarnPush.WarnPushSettingSetDto> settingSetValidator)
        {
            this.service          = service;
            this.mapper           = mapper;
            this.recordValidator  = recordValidator;
            this.settingGetValidator  = settingGetValidator;
            this.settingSetValidator  = settingSetValidator;
        }

        #endregion

        #region Public

        #region APP端
        /// <summary>
        ///     获取推送记录
        /// </summary>
        /// <returns> </returns>
        public async System.Threading.Tasks.Task <System.Collections.Generic.IList <Contracts.Dto.WarnPush.WarnPushRecordDataDto>> GetPushRecords(
          Contracts.Dto.WarnPush.WarnPushRecordGetDto dto)
        {
            // ValidateAndThrowAsync raises a ValidationException on failure, so nothing below runs
            // for invalid input.
            await this.recordValidator.ValidateAndThrowAsync(dto);

            var request = this.mapper.Map <WarnPushRecordGetRequest>(dto);

            var domains = await this.service.GetPushRecords(request);

            return this.mapper.Map<System.Collections.Generic.IList <Contracts.Dto.WarnPush.WarnPushRecordDataDto>>(domains);
        }

        /// <summary>
        ///     获取推送总开关状态
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task <Contracts.Dto.WarnPush.WarnPushSettingDto> GetSetting(Contracts.Dto.WarnPush.WarnPushSettingGetDto dto)
        {
            await this.settingGetValidator.ValidateAndThrowAsync(dto);

            var request = this.mapper.Map <WarnPushSettingGetRequest>(dto);
            var dtos = await this.service.GetSetting(request);
            // Starting from an empty Weldalio object and an empty Others list means records with
            // no Weldalio entry still return a non-null Weldalio with default values.
            Contracts.Dto.WarnPush.WarnPushSettingDto data = new Contracts.Dto.WarnPush.WarnPushSettingDto() { Weldalio = new Contracts.Dto.WarnPush.WeldalioWarnPushSettingDto(), Others = new System.Collections.Generic.List<Contracts.Dto.WarnPush.OtherWarnPushSettingDto>() };
            // Because of the null-conditional, a null PushInfo makes the method return null rather
            // than the seeded data, and an empty PushInfo returns the seed unchanged. Blank
            // PushParams give an empty Type list, and malformed JSON throws from Newtonsoft.
            return dtos.PushInfo?.Aggregate(data, (total, next) =>
            {
                // Only the record whose client equals WarnAppName fills Weldalio; if several match,
                // the last one wins, and every other client is appended to Others in source order.
                if (next.PushClient == global::Domain.Shared.Const.Configs.WarnAppName)
                    total.Weldalio = new Contracts.Dto.WarnPush.WeldalioWarnPushSettingDto() { Status = next.PushStatus, Type = !string.IsNullOrWhiteSpace(next.PushParams) ? Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.IList<global::Domain.Shared.Enum.WeldalioWarnPushType>>(next.PushParams) : new System.Collections.Generic.List<global::Domain.Shared.Enum.WeldalioWarnPushType>() };
                else
                    total.Others.Add(new Contracts.Dto.WarnPush.OtherWarnPushSettingDto() { PushClient = next.PushClient, PushStatus = next.PushStatus, PushParams = next.PushParams });

                // The same seeded object is mutated and passed on at each step, so the final total
                // is data itself.
                return total;
            });
        }

        /// <summary>
        ///     设置PUSH状态/关联性
        /// </summary>
        /// <param name="dto">参数</param>
        public async System.Threading.Tasks.Task SetSetting(Contracts.Dto.WarnPush.WarnPushSettingSetDto dto)
        {
            await this.settingSetValidator.ValidateAndThrowAsync(dto);
            var request = this.mapper.Map<WarnPushSettingSetRequest>(dto);
            // Nothing is returned, and any exception from the awaited domain call propagates to
            // the caller.
            await this.service.SetSetting(request);
        }

        /// <summary>
        /// 设置推送频率
        /// </summary>
        /// <returns></returns>
        public async System.Threading.Tasks.Task SetFrequencyAsync(Contracts.Dto.WarnPush.WarnPushFrequencySetDto dto)
        {
            // No validator runs here, so the DTO is mapped and passed to the domain service as
            // given.
            var request = this.mapper.Map<WarnPushFrequencySetRequest>(dto);
            await this.service.SetFrequencyAsync(request);
        }

        /// <summary>
        /// 获取推送频率
        /// </summary>
        /// <returns></returns>
        public async System.Threading.Tasks.Task <Contracts.Dto.WarnPush.WarnPushFrequencyDto> GetFrequencyAsync(Contracts.Dto.WarnPush.WarnPushFrequencyGetDto dto)
        {
            var request = this.mapper.Map<WarnPushFrequencyGetRequest>(dto);
            var domain = await this.service.GetFrequencyAsync(request);
            // The domain frequency object is converted back to the contract DTO through a
            // registered AutoMapper map.
            return this.mapper.Map<Contracts.Dto.WarnPush.WarnPushFrequencyDto>(domain);
        }

        #endregion

        #endregion

    }
}
