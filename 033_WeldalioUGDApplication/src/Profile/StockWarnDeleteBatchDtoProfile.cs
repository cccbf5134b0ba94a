/*
 * Converts a batch-delete DTO into the domain request, fixing Channel to the configured
 * WarnChannel and flattening the warning id collection into one comma-separated string.
 */
namespace Weldalio.UGD.Application.Profile
{
    #region

    using global::Domain.Shared.Const;

    using Weldalio.UGD.Application.Contracts.Dto.StockWarnSetting;
    using Weldalio.UGD.Domain.Dto.StockWarnSetting;


    #endregion

    /// <summary>
    ///     DTO to  post 请求参数
    /// </summary>
    public class StockWarnDeleteBatchDtoProfile : AutoMapper.Profile
    {
        /// <inheritdoc />
        public StockWarnDeleteBatchDtoProfile()
        {
            this.CreateMap<StockWarnDeleteBatchDto, StockWarnDeleteBatchRequest>()
                .ForMember(des => des.Channel,
                           opt => opt.MapFrom(src => Configs.WarnChannel))
                .ForMember(des => des.WarnIds,
                           opt => opt.MapFrom(
                               (src, result) =>
                               {
                                   // Each id is appended followed by a comma, then the final comma
                                   // is trimmed. For example, ids 3, 7 and 9 give "3,7,9," and
                                   // then "3,7,9", while no ids give an empty string.
                                   var ids = string.Empty;

                                   foreach (var id in src.WarnIds)
                                   {
                                       ids = $"{ids}{id},";
                                   }

                                   return ids.TrimEnd(',');
                               }));
        }
    }
}
