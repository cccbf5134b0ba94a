/*
 * Builds the request for saving push settings: the channel is fixed from Configs and the nested
 * per-client settings are merged into one camelCase JSON list stored in PushInfo.
 */
using AutoMapper;
using Domain.Shared.Const;
using Weldalio.UGD.Application.Contracts.Dto.WarnPush;
using Weldalio.UGD.Domain.Dto.WarnPush;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.UGD.Application.Profile
{
    /// <summary>
    /// 预警推送设置实体与Dto映射关系
    /// </summary>
    public class WarnPushSettingSetDtoProfile : AutoMapper.Profile
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public WarnPushSettingSetDtoProfile()
        {
            // Created once and captured by the PushInfo lambda, so all mappings through this
            // profile share it.
            var serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };

            //SetDto->Request映射
            CreateMap<WarnPushSettingSetDto, WarnPushSettingSetRequest>()
                .ForMember(des => des.Channel, opt =>
                {
                    opt.MapFrom(src => Configs.WarnChannel);
                })
                .ForMember(des => des.PushInfo, opt =>
                {
                    opt.MapFrom((src, result) =>
                    {
                        var infoList = new List<OtherWarnPushSettingDto>();
                        // Null-safe on both src and Setting; a missing or empty Others list
                        // contributes nothing, and with no Weldalio entry either the result is
                        // "[]".
                        if ((src?.Setting?.Others != null) && (src.Setting.Others.Any()))
                        {
                            infoList.AddRange(src.Setting.Others);
                        }

                        // Only a non-null Weldalio setting adds the app's own entry, placed after
                        // the other clients.
                        if (src?.Setting?.Weldalio != null)
                        {
                            // Type is serialized with default settings, unlike the outer list, so
                            // the nested params string keeps its declared property casing.
                            var info = new OtherWarnPushSettingDto
                            {
                                PushClient = Configs.WarnAppName,
                                PushStatus = src.Setting.Weldalio.Status,
                                PushParams = JsonConvert.SerializeObject(src.Setting.Weldalio.Type)
                            };

                            infoList.Add(info);
                        }

                        // Example: one Others entry plus a Weldalio setting yields a two-element
                        // camelCase array with the Others entry first.
                        return JsonConvert.SerializeObject(infoList, serializerSettings);
                    });
                });
        }
    }
}
