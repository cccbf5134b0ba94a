/*
 * Pairs a warning's data model with its cloud-side warning id.
 */
namespace Weldalio.Sdk.Warn
{
    /// <summary>
    /// 新增预警
    /// </summary>
    public class AddWarnResult
    {
        public WarnDataModel WarnData { get; set; }

        public string CloudWarnId { get; set; }
    }
}
