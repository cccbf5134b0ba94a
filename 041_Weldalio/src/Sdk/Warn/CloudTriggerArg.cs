/*
 * Holds one pushed warning trigger: its text, market and code, warning id, time and trigger type.
 * Its strings default to empty and the trigger type defaults to BASIC, while SetStatus maps an
 * operation string onto Status.
 */
using System;

namespace Weldalio.Sdk.Warn
{
    public class CloudTriggerArg
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; } = string.Empty;

        /// <summary>
        /// 预警提示
        /// </summary>
        public string Message { get; set; } = string.Empty;


        /// <summary>
        /// 市场id
        /// </summary>
        public string MarketId { get; set; } = string.Empty;

        /// <summary>
        /// 代码
        /// </summary>
        public string Code { get; set; } = string.Empty;

        /// <summary>
        /// 预警id
        /// </summary>
        public string WarnId { get; set; } = string.Empty;

        /// <summary>
        /// 触发时间
        /// </summary>
        public DateTime TriggerTime { get; set; }

        /// <summary>
        /// 推送类型
        /// </summary>
        public CloudTriggerType TriggerType { get; set; } = CloudTriggerType.BASIC;

        /// <summary>
        /// Not initialised here, so it holds the enum's default value until SetStatus matches an
        /// operation.
        /// </summary>
        public WarnStatus Status { get; set; }

        /// <summary>
        /// Only the exact upper-case strings ON, OFF and DELETE change Status; any other value,
        /// including lower case or null, leaves the previous Status untouched.
        /// </summary>
        public void SetStatus(string operation)
        {
            switch (operation)
            {
                case "ON":
                    Status = WarnStatus.Open;
                    break;
                case "OFF":
                    Status = WarnStatus.Close;
                    break;
                case "DELETE":
                    Status = WarnStatus.Deleted;
                    break;
                default:
                    break;
            }
        }
    }
}
