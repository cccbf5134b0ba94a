/*
 * Converts a stock warning setting DTO into the outgoing request with AutoMapper. Code and name
 * are renamed, the app name and channel come from Configs rather than from the source, and the
 * warning indexes and push settings are flattened into JSON strings.
 */
using AutoMapper;
using Domain.Shared.Const;
using Weldalio.UGD.Application.Contracts.Dto.StockWarnSetting;
using Weldalio.UGD.Application.Contracts.Dto.WarnPush;
using Weldalio.UGD.Domain.Dto.StockWarnSetting;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.UGD.Application.Profile
{
    /// <summary>
    /// 异动预警设置实体与Dto映射关系
    /// </summary>
    public class StockWarnSettingDtoProfile : AutoMapper.Profile
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public StockWarnSettingDtoProfile()
        {
            // Built once in the constructor and captured by both JSON lambdas below, so every
            // mapping through this profile reuses the same camelCase settings.
            var serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };

            //Dto->Request映射
            CreateMap<StockWarnSettingDto, StockWarnSettingRequest>()
                .ForMember(des => des.StkCode, opt =>
                {
                    opt.MapFrom(src => src.Code);
                })
                .ForMember(des => des.StkName, opt =>
                {
                    opt.MapFrom(src => src.Name);
                })
                .ForMember(des => des.AppName, opt =>
                {
                    // Read from Configs on each map; the source object is not consulted for this
                    // value.
                    opt.MapFrom(src => Configs.WarnAppName);
                })
                .ForMember(des => des.Channel, opt =>
                {
                    opt.MapFrom(src => Configs.WarnChannel);
                })
                .ForMember(des => des.WarnIndexs, opt =>
                {
                    opt.MapFrom((src, result) =>
                    {
                        // Stored on the request as a camelCase JSON string rather than as a typed
                        // list.
                        return JsonConvert.SerializeObject(src.WarnIndexs, serializerSettings);
                    });
                })
                .ForMember(des => des.PushInfo, opt =>
                {
                    opt.MapFrom((src, result) =>
                    {
                        // Other clients' entries come first, then the app's own entry; for example
                        // two Others plus a Weldalio setting give a three-element array with the
                        // app entry last.
                        var infoList = new List<OtherWarnPushSettingDto>();
                        // A missing or empty Others list adds nothing, so with no Weldalio entry
                        // either the result is "[]".
                        if ((src.PushSetting?.Others != null) && (src.PushSetting.Others.Any()))
                        {
                            infoList.AddRange(src.PushSetting.Others);
                        }

                        if (src.PushSetting?.Weldalio != null)
                        {
                            // The app's own setting is reshaped into the same entry type as other
                            // clients, with its client name from Configs; its Type is serialized
                            // with default settings, so that inner params string keeps declared
                            // property casing while the outer list is camelCased.
                            var info = new OtherWarnPushSettingDto
                            {
                                PushClient = Configs.WarnAppName,
                                PushStatus = src.PushSetting.Weldalio.Status,
                                PushParams = JsonConvert.SerializeObject(src.PushSetting.Weldalio.Type)
                            };

                            infoList.Add(info);
                        }

                        return JsonConvert.SerializeObject(infoList, serializerSettings);
                    });
                });
        }
    }
}
