/*
 * Boss key settings: an enable flag, a hide-dialog flag and the key held as a string.
 */
namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 老板键设置
    /// </summary>
    public interface IBossKeyConfig : IWeldalioInterface
    {
        bool BossKeyEnable { get; set; }

        bool BossKeyHideDialog { get; set; }

        string BossKeyValue { get; set; }
    }
}
