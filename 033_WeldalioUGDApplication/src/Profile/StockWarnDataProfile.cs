/*
 * Converts stock warning entities into contract DTOs for callers. Warning data and indexes map
 * mostly by convention, with code and name renamed. Settings also rebuild their push configuration
 * from the raw PushInfo records into one Weldalio entry plus a list of other clients.
 */
namespace Weldalio.UGD.Application.Profile
{
    #region

    using global::Infrastructure.Common;


    using Weldalio.UGD.Domain.Entity.StockWarnSetting;
    using Newtonsoft.Json;

    #endregion

    /// <summary>
    ///     设置个股预警数据
    /// </summary>
    public class StockWarnDataProfile : AutoMapper.Profile
    {
        /// <inheritdoc />
        public StockWarnDataProfile()
        {
            // StkCode and StkName become Code and Name, and every other member is matched by name.
            this.CreateMap<StockWarnData, Contracts.Dto.StockWarnSetting.StockWarnDataDto>()
                .ForMember(des => des.Code,
                           opt => opt.MapFrom(src => src.StkCode))
                .ForMember(des => des.Name,
                           opt => opt.MapFrom(src => src.StkName));
            // WarnIndexs is mapped explicitly, and AutoMapper converts its elements through any
            // registered element map, such as the StockWarnIndex one below.
            this.CreateMap<StockWarnSetting, Contracts.Dto.StockWarnSetting.StockWarnSettingDto>()
                .ForMember(des => des.WarnIndexs,
                           opt => opt.MapFrom(src => src.WarnIndexs))
                .ForMember(des => des.Code,
                           opt => opt.MapFrom(src => src.StkCode))
                .ForMember(des => des.Name,
                           opt => opt.MapFrom(src => src.StkName))
                .ForMember(des => des.PushSetting,
                           opt => opt.MapFrom(
                               (src, result) =>
                               {
                                   // Seeding both parts first means a setting with no push records
                                   // still yields a non-null Weldalio object with default values
                                   // and an empty Others list.
                                   var push = new Contracts.Dto.WarnPush.WarnPushSettingDto() { Weldalio = new Contracts.Dto.WarnPush.WeldalioWarnPushSettingDto(), Others = new System.Collections.Generic.List<Contracts.Dto.WarnPush.OtherWarnPushSettingDto>() };
                                   // For the Weldalio record, PushParams is read as a JSON array
                                   // of WeldalioWarnPushType. Blank or whitespace text gives an
                                   // empty list, and text that is not valid JSON for that type
                                   // makes Newtonsoft throw during mapping.
                                   foreach (var pushSetting in src.PushInfo.CheckListNull())
                                   {
                                       // The Weldalio entry is identified by WarnAppName; a later
                                       // matching record replaces an earlier one, and other
                                       // clients go to Others with PushParams left as raw text.
                                       if (pushSetting.PushClient == global::Domain.Shared.Const.Configs.WarnAppName)
                                           push.Weldalio = new Contracts.Dto.WarnPush.WeldalioWarnPushSettingDto() { Status = pushSetting.PushStatus, Type = !string.IsNullOrWhiteSpace(pushSetting.PushParams) ? Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.IList<global::Domain.Shared.Enum.WeldalioWarnPushType>>(pushSetting.PushParams) : new System.Collections.Generic.List<global::Domain.Shared.Enum.WeldalioWarnPushType>() };
                                       else
                                       {
                                           var warnPushSettingDto = new Contracts.Dto.WarnPush.OtherWarnPushSettingDto()
                                           {
                                               PushStatus   = pushSetting.PushStatus,
                                               PushClient   = pushSetting.PushClient,
                                               PushParams   = pushSetting.PushParams
                                           };
                                           push.Others.Add(warnPushSettingDto);
                                       }
                                   }

                                   return push;
                               }));

            // No member options are set, so this map relies entirely on matching member names
            // between StockWarnIndex and StockWarnIndexDto.
            this.CreateMap <StockWarnIndex, Contracts.Dto.StockWarnSetting.StockWarnIndexDto>();
        }
    }
}
