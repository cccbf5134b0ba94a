namespace Weldalio.Sdk.MultiScreen
{
    /// <summary>
    /// 方案类型
    /// </summary>
    public enum ProjectType
    {
        /// <summary>
        /// 当前方案
        /// </summary>
        [System.ComponentModel.Description("当前方案")]
        Current = 1,

        /// <summary>
        /// 上次使用的方案
        /// </summary>
        [System.ComponentModel.Description("上次使用的方案")]
        LastUsed = 2,

        /// <summary>
        /// 我的方案
        /// </summary>
        [System.ComponentModel.Description("我的方案")]
        Mine = 3
        
    }
    
}
