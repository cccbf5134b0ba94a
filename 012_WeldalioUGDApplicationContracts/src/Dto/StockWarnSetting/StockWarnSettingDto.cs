/*
 * Full definition of one stock warning: owner, target market and code, status fields, its
 * condition entries and its push settings. It travels as the Info payload of
 * StockWarnAddOrUpdateDto.
 */
using System.Collections.Generic;

using Weldalio.UGD.Application.Contracts.Dto.WarnPush;

namespace Weldalio.UGD.Application.Contracts.Dto.StockWarnSetting
{
    public class StockWarnSettingDto
    {
        /// <summary>
        /// A string here, while WarnPushInfoDto.WarnId is an int, so callers convert between them.
        /// </summary>
        public string Id { get; set; }
        public string Channel { get; set; }
        public string AppName { get; set; }
        public string UserId { get; set; }
        public string MarketCode { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string WarnType { get; set; }
        public string WarnStatus { get; set; }
        public string Frequency { get; set; }
        public IList<StockWarnIndexDto> WarnIndexs { get; set; }
        public WarnPushSettingDto PushSetting { get; set; }
    }
}
