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
        [Description("缩放")]
        Zoom = 2,
        [Description("滚动")]
        Scroll = 3,
        [Description("向上")]
        向上 = 4,
        [Description("向下")]
        向下 = 5,
        [Description("转页")]
        转页 = 6,
    }
}
