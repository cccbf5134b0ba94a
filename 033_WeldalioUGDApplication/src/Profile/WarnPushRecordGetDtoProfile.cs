/*
 * Turns a push-record query DTO into its request, renaming the time window fields and setting the
 * channel from Configs; other members copy by name.
 */
using AutoMapper;
using Domain.Shared.Const;
using Weldalio.UGD.Application.Contracts.Dto.WarnPush;
using Weldalio.UGD.Domain.Dto.WarnPush;

namespace Weldalio.UGD.Application.Profile
{
    /// <summary>
    /// 预警推送记录获取实体与Dto映射关系
    /// </summary>
    public class WarnPushRecordGetDtoProfile : AutoMapper.Profile
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public WarnPushRecordGetDtoProfile()
        {
            //GetDto->Request映射
            CreateMap<WarnPushRecordGetDto, WarnPushRecordGetRequest>()
                .ForMember(des => des.StartDate, opt =>
                {
                    // The names differ, so without these two explicit maps AutoMapper's name
                    // matching would leave StartDate and EndDate unset.
                    opt.MapFrom(src => src.StartTime);
                })
                .ForMember(des => des.EndDate, opt =>
                {
                    opt.MapFrom(src => src.EndTime);
                })
                .ForMember(des => des.Channel, opt =>
                {
                    opt.MapFrom(src => Configs.WarnChannel);
                });
        }
    }
}
