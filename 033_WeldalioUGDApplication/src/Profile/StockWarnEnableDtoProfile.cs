/*
 * Maps the contract DTO for enabling stock warnings to WarnEnableSetRequest; members copy by name,
 * and Channel always comes from Configs.WarnChannel, so the caller cannot choose it.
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
    public class StockWarnEnableDtoProfile : AutoMapper.Profile
    {
        /// <inheritdoc />
        public StockWarnEnableDtoProfile()
        {
            this.CreateMap<StockWarnEnableSetDto, WarnEnableSetRequest>()
                .ForMember(des => des.Channel,
                           opt => opt.MapFrom(src => Configs.WarnChannel));
        }
    }
}
