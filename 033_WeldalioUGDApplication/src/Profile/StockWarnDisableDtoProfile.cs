/*
 * Maps the contract DTO for disabling stock warnings to WarnDisableSetRequest, copying members by
 * name and always setting Channel to Configs.WarnChannel rather than anything the caller supplies.
 */
namespace Weldalio.UGD.Application.Profile
{
    #region

    using global::Domain.Shared.Const;

    using Weldalio.UGD.Application.Contracts.Dto.StockWarnSetting;
    using Weldalio.UGD.Domain.Dto.StockWarnSetting;

    #endregion

    /// <summary>
    ///     DTO to  请求参数
    /// </summary>
    public class StockWarnDisableDtoProfile : AutoMapper.Profile
    {
        /// <inheritdoc />
        public StockWarnDisableDtoProfile()
        {
            this.CreateMap<StockWarnDisableSetDto, WarnDisableSetRequest>()
                .ForMember(des => des.Channel,
                           opt => opt.MapFrom(src => Configs.WarnChannel));
        }
    }
}
