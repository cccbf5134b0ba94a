using AutoMapper;
using Weldalio.UGD.Application.Contracts.Dto.WarnPush;
using Weldalio.UGD.Domain.Entity.WarnPush;

namespace Weldalio.UGD.Application.Profile
{
    /// <summary>
    /// 预警推送频率实体与Dto映射关系
    /// </summary>
    public class WarnPushFrequencyProfile : AutoMapper.Profile
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public WarnPushFrequencyProfile()
        {
            //Entity->Dto映射
            CreateMap<WarnPushFrequency, WarnPushFrequencyDto>();
        }
    }
}
