using AutoMapper;
using Weldalio.UGD.Application.Contracts.Dto.WarnType;
using Weldalio.UGD.Domain.Entity.WarnType;

namespace Weldalio.UGD.Application.Profile
{
    /// <summary>
    /// 预警条件描述实体与Dto映射关系
    /// </summary>
    public class WarnCondProfile : AutoMapper.Profile
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public WarnCondProfile()
        {
            //Entity->Dto映射
            CreateMap<WarnCond, WarnCondDto>();
        }
    }
}
