using System;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 个人中心参数设置
    /// </summary>
    public interface IPersonalCenter : IWeldalioInterface
    {
        /// <summary>
        /// 错误值
        /// </summary>
        string BadValue { get; }

        /// <summary>
        /// 从个人中心Word页节点中拿值
        /// </summary>
        string GetValue(string configuration);

        /// <summary>
        /// 获取布尔类型的配置参数
        /// </summary>
        /// <param name="strConfigKey">配置项</param>
        /// <param name="defaultValue">默认值，为空表示不返回默认值</param>
        bool GetBoolValue(string strConfigKey, bool? defaultValue = null);

        /// <summary>
        /// 从个人中心Word页节点中设置值
        /// </summary>
        bool SetValue(string configuration, string value, bool isNeedUpload = true);

        /// <summary>
        /// 设置布尔型的配置参数
        /// </summary>
        /// <param name="configuration">配置项</param>
        /// <param name="value">布尔值</param>
        bool SetBoolValue(string configuration, bool value, bool isNeedUpload = true);

        /// <summary>
        /// 从系统中间件中获取Layout节点中的值
        /// </summary>
        string GetLayoutValue(string PageInfo, string Key);

        /// <summary>
        /// 系统是否已设置该参数为重置状态
        /// </summary>
        string ResetValue(string value);

        /// <summary>
        /// 从系统中间件中设置Layout节点中的值
        /// </summary>
        bool SetLayoutValue(string configuration, string value, string isChecked);

        /// <summary>
        /// 个人中心配置参数发生改变
        /// </summary>
        event Action<string, string> ConfigureValueChanged;

        /// <summary>
        /// 个人中心布尔类型配置参数发生改变
        /// </summary>
        event Action<string, bool> ConfigureBoolValueChanged;
    }
}
