/*
 * Builds the domain request for a stock's default warning values from the contract DTO.
 */
namespace Weldalio.UGD.Application.Profile
{
    #region

    using global::Domain.Shared.Const;

    using Weldalio.UGD.Domain.Dto.StockWarnSetting;

    #endregion

    /// <summary>
    ///     DTO POST 请求参数 profile
    /// </summary>
    public class StockWarnDefaultValueGetDtoProfile : AutoMapper.Profile
    {
        /// <inheritdoc />
        public StockWarnDefaultValueGetDtoProfile()
        {
            // Code feeds StkCode, Channel is always the configured WarnChannel whatever the input
            // holds, and the remaining members map by name.
            this.CreateMap<Contracts.Dto.StockWarnSetting.StockWarnDefaultValueGetDto, StockWarnSettingDefaultValueGetRequest>()
                .ForMember(des => des.StkCode,
                           opt => opt.MapFrom(src => src.Code))
                .ForMember(des => des.Channel,
                           opt => opt.MapFrom(src => Configs.WarnChannel));
        }
    }
}
