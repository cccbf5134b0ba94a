namespace Weldalio.Widgets.Danmaku.BarrageRules
{
    /// <summary>
    /// The state of a barrage trigger: Unkonwn until SetReady, Ready until its messages are timed,
    /// Running while timers are pending, Complated once none is left.
    /// </summary>
    enum BarrageTriggerStatus
    {
        Unkonwn = 0,
        Ready = 1,
        Running = 2,
        Complated = 3
    }
}
