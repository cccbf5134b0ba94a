/*
 * Maps a push-setting query DTO to its request with only the channel overridden from Configs; all
 * else copies by matching names.
 */
using AutoMapper;
using Domain.Shared.Const;
using Weldalio.UGD.Application.Contracts.Dto.WarnPush;
using Weldalio.UGD.Domain.Dto.WarnPush;

namespace Weldalio.UGD.Application.Profile
{
    /// <summary>
    /// 预警推送设置获取实体与Dto映射关系
    /// </summary>
    public class WarnPushSettingGetDtoProfile : AutoMapper.Profile
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public WarnPushSettingGetDtoProfile()
        {
            //GetDto->Request映射
            CreateMap<WarnPushSettingGetDto, WarnPushSettingGetRequest>()
                .ForMember(des => des.Channel, opt =>
                {
                    // Comes from the shared constant rather than from the source object.
                    opt.MapFrom(src => Configs.WarnChannel);
                });
        }
    }
}
