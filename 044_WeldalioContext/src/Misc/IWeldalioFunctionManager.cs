namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 功能管理器。可以用来控制系统的各种功能的有效性。
    /// </summary>
    public interface IWeldalioFunctionManager : IWeldalioInterface
    {
        /// <summary>
        /// 获取功能是否激活。
        /// </summary>
        /// <param name="configuration"></param>
        /// <returns></returns>
        string GetValue(string configuration);

        /// <summary>
        /// 从配置文件中得到全部功能的默认值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        string GetDefaultValue(string key);

        /// <summary>
        /// 设置功能是否激活。
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        bool SetValue(string configuration, string value, bool isUploadCloud = true);
    }
}
