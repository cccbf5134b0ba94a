/*
 * Sent with a GET by GetPushRecords. Nothing here checks the date strings, so their format is left
 * to the caller and the remote API.
 */
using System.ComponentModel;

namespace Weldalio.UGD.Domain.Dto.WarnPush
{
    public class WarnPushRecordGetRequest : WarnRequestBase
    {
        /// <summary>
        /// 客户end_id
        /// </summary>
        [Description("userId")]
        public string UserId { get; set; }
        
        /// <summary>
        /// 开始日期(YYYYMMDD)
        /// </summary>
        [Description("startDate")]
        public string StartDate { get; set; }
        
        /// <summary>
        /// 结束日期(YYYYMMDD)
        /// </summary>
        [Description("endDate")]
        public string EndDate { get; set; }
    }
}
