namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// Type of a keyboard-assistant item.
    /// </summary>
    public enum KeyboardItemType
    {
        Normal = 0,

        F10type = 1,

        FaXian = 2,

        Security = 3,
    }
}
