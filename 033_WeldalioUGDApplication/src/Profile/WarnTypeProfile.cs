using AutoMapper;
using Weldalio.UGD.Application.Contracts.Dto.WarnType;
using Weldalio.UGD.Domain.Entity.WarnType;

namespace Weldalio.UGD.Application.Profile
{
    /// <summary>
    /// 预警类型实体与Dto映射关系
    /// </summary>
    public class WarnTypeProfile : AutoMapper.Profile
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public WarnTypeProfile()
        {
            //Entity->Dto映射
            CreateMap<WarnType, WarnTypeDto>();
        }
    }
}
