/*
 * Two events with no payload; a handler learns only whether the boss state began or ended.
 */
namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 老板键按钮，这个东西按下去就会，发起一个老板来了的事件，再按下去就会发起老板走开的事件。
    /// </summary>
    public interface IBossKey : IWeldalioInterface
    {
        event System.Action BossCome;
        event System.Action BossLeave;
    }
}
