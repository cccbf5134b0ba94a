/*
 * Maps a push-frequency query DTO onto its request, copying like-named members by convention and
 * stamping the channel from Configs.
 */
using AutoMapper;
using Domain.Shared.Const;
using Weldalio.UGD.Application.Contracts.Dto.WarnPush;
using Weldalio.UGD.Domain.Dto.WarnPush;

namespace Weldalio.UGD.Application.Profile
{
    /// <summary>
    /// 预警推送频率获取实体与Dto映射关系
    /// </summary>
    public class WarnPushFrequencyGetDtoProfile : AutoMapper.Profile
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public WarnPushFrequencyGetDtoProfile()
        {
            //GetDto->Request映射
            CreateMap<WarnPushFrequencyGetDto, WarnPushFrequencyGetRequest>()
                .ForMember(des => des.Channel, opt =>
                {
                    // The channel always comes from the shared constant, whatever the source
                    // holds.
                    opt.MapFrom(src => Configs.WarnChannel);
                });
        }
    }
}
