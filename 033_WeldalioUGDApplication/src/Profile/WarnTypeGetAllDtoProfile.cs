/*
 * Maps the get-all warning types DTO to its query request; matching members copy by name and the
 * channel is set from configuration.
 */
using AutoMapper;
using Domain.Shared.Const;
using Weldalio.UGD.Application.Contracts.Dto.WarnType;
using Weldalio.UGD.Domain.Dto.WarnType;

namespace Weldalio.UGD.Application.Profile
{
    /// <summary>
    /// 预警类型获取全部实体与Dto映射关系
    /// </summary>
    public class WarnTypeGetAllDtoProfile : AutoMapper.Profile
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public WarnTypeGetAllDtoProfile()
        {
            //GetAllDto->Request映射
            CreateMap<WarnTypeGetAllDto, WarnTypeGetRequest>()
                .ForMember(des => des.Channel, opt =>
                {
                    // Filled from Configs.WarnChannel on every mapping; the lambda never reads the
                    // source.
                    opt.MapFrom(src => Configs.WarnChannel);
                });
        }
    }
}
