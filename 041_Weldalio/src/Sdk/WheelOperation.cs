using System.ComponentModel;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The Description text is what the settings screen shows to the user.
    /// </summary>
    public enum WheelOperation
    {
        [Description("鼠标滚轮")]
        Wheel = 0,
        [Description("Ctrl+鼠标滚轮")]
        CtrlWheel = 1,
    }
}
