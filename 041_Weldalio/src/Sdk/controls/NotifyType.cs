namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// Notification styles. BossKey is the boss key.
    /// </summary>
    public enum NotifyType
    {
        Normal = 0,
        WithTextBox = 1,
        BossKey = 2,         //老板键
    }
}
