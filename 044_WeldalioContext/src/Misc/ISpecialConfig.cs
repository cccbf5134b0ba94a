namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 特殊的配置需求
    /// </summary>
    public interface ISpecialConfig : IWeldalioInterface
    {
        /// <summary>
        /// 是否在一个符合的服务性质下开启设置
        /// </summary>
        bool GetSpecialConfig(Functions func, bool def);

        /// <summary>
        ///  获取一个符合的服务性质的配置
        /// </summary>
        /// <param name="func">功能</param>
        /// <param name="defaultValue">默认值</param>
        string GetSpecialConfig(Functions func, string defaultValue);


        /// <summary>
        /// 获取一个特殊资源配置
        /// </summary>
        string GetSpecialResourceKey(string org);


        /// <summary>
        /// Value counterpart to GetSpecialResourceKey for the same org string.
        /// </summary>
        string GetSpecialResourceValue(string org);
    }
}
