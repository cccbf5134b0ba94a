namespace Weldalio.Util.Bratenor
{
    /// <summary>
    /// 输入设备
    /// </summary>
    public enum BratenorInputDevice
    {
        /// <summary>
        /// Values are explicit; none is 3, not 0, so default(BratenorInputDevice) is mouse.
        /// </summary>
        mouse = 0,
        keyborad = 1,
        touch_pad = 2,
        none = 3
    }
}
