/*
 * Maps the contract-layer query DTO for stock warning data to the domain
 * StockWarnSettingGetRequest. Same-named members are copied by AutoMapper convention, and Channel
 * is filled from Configs.WarnChannel instead.
 */
namespace Weldalio.UGD.Application.Profile
{
    #region

    using global::Domain.Shared.Const;

    using Weldalio.UGD.Domain.Dto.StockWarnSetting;

    #endregion

    /// <summary>
    ///     DTO to 请求参数
    /// </summary>
    public class StockWarnDataGetDtoProfile : AutoMapper.Profile
    {
        /// <inheritdoc />
        public StockWarnDataGetDtoProfile()
        {
            this.CreateMap<Contracts.Dto.StockWarnSetting.StockWarnDataGetDto, StockWarnSettingGetRequest>()
                .ForMember(des => des.Channel,
                           opt => opt.MapFrom(src => Configs.WarnChannel));
        }
    }
}
