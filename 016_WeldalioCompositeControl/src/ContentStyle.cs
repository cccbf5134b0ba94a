namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 内容风格 , 用于WarnMgr
    /// </summary>
    public enum ContentStyle
    {
        /// <summary>
        /// Content style used by WarnMgr.
        /// </summary>
        Terse,
        Normal,

    }

}
