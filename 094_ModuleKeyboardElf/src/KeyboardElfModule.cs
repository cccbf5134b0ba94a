namespace Module.KeyboardElf
{
    using Weldalio.Sdk.ModuleModel;
    /// <summary>
    /// 模块类
    /// </summary>
    [System.ComponentModel.Composition.Export(typeof(ViewableModule))]
    public class KeyboardElfModule : ViewableModule
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public KeyboardElfModule()
        {
        }

        /// <summary>
        /// 获取模块键值
        /// </summary>
        public override ModuleKey key
        {
            // The getter never caches or stores the key, so the host sees the same InternalKeys
            // value on every read and this module keeps no per-instance identity.
            get
            {
                return InternalKeys.KeyboardElf;
            }
        }

        /// <summary>
        /// 创建模块UI
        /// </summary>
        /// <returns>模块UI实例</returns>
        public override Widget CreateWidget()
        {
            // Each call builds a new widget that holds this module, so repeated calls never share
            // UI state.
            return new KeyboardElfWidget(this);
        }
    }

    /// <summary>
    /// 验证码json解析类
    /// </summary>
    public class CodeJson
    {
        /// <summary>
        /// 信息
        /// </summary>
        public string msg = string.Empty;
        /// <summary>
        /// 验证码
        /// </summary>
        public string code = string.Empty;
        /// <summary>
        /// 验证码图像数据
        /// </summary>
        public System.Collections.Generic.List<string> data = new System.Collections.Generic.List<string>();
    }
}
