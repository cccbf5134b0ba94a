/*
 * Defines two entity-to-DTO maps for push records: a record detail whose stock fields and send
 * list are renamed, and a plain record map that relies only on matching names.
 */
using AutoMapper;
using Weldalio.UGD.Application.Contracts.Dto.WarnPush;
using Weldalio.UGD.Domain.Entity.WarnPush;

namespace Weldalio.UGD.Application.Profile
{
    /// <summary>
    /// 预警推送记录明细实体与Dto映射关系
    /// </summary>
    public class WarnPushRecordDataProfile : AutoMapper.Profile
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public WarnPushRecordDataProfile()
        {
            //Entity->Dto映射
            CreateMap<WarnPushRecordData, WarnPushRecordDataDto>()
                .ForMember(des => des.Code, opt =>
                {
                    opt.MapFrom(src => src.StkCode);
                })
                .ForMember(des => des.Name, opt =>
                {
                    opt.MapFrom(src => src.StkName);
                })
                .ForMember(des => des.Infos, opt =>
                {
                    // Each WarnSends element is converted to an Infos element through whatever map
                    // is registered for those element types.
                    opt.MapFrom(src => src.WarnSends);
                });

            CreateMap<WarnPushRecord, WarnPushInfoDto>();
        }
    }
}
