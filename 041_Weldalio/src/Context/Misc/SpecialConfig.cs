using Weldalio.Util;
using System.Collections.Generic;
using SdkHelpers = Weldalio.Sdk.Helpers;
using SdkFunctions = Weldalio.Sdk.Functions;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 提供特殊功能配置 
    /// </summary>
    public class SpecialConfig : Singleton<SpecialConfig> , ISpecialConfig
    {
        /// <summary>
        /// 指定功能是否打开
        /// </summary>
        /// <param name="func">功能名称</param>
        /// <param name="def">默认值</param>
        /// <returns>指定功能是否打开</returns>
        public bool GetSpecialConfig(Functions func, bool def)
        {
            // Each lookup maps the module-side Functions value to the toolkit's through
            // TranslateFunctions before querying.
            return SdkHelpers.GetSpecialConfig(TranslateFunctions(func), def);
        }

        /// <summary>
        /// 获取指定配置项对应值
        /// </summary>
        /// <param name="func">配置项</param>
        /// <param name="defaultValue">默认值</param>
        public string GetSpecialConfig(Functions func, string defaultValue)
        {
            return SdkHelpers.GetSpecialConfig(TranslateFunctions(func), defaultValue);
        }

        /// <summary>
        /// 获取指定配置项分割成 HashSet<string>的结果
        /// </summary>
        /// <param name="functionId">配置项</param>
        public HashSet<string> GetSpecialConfigSet(Functions functionId)
        {
            // Splitting into a set is done by the toolkit; this layer adds no filtering.
            return SdkHelpers.GetSpecialConfigSet(TranslateFunctions(functionId));
        }

        /// <summary>
        /// 特殊配置是否包含指定功能
        /// </summary>
        public bool SpecialConfigMapContains(Functions funcKey)
        {
            return SdkHelpers.SpecialConfigMapContains(TranslateFunctions(funcKey));
        }
        /// <summary>
        /// 翻译服务器传过来的资源ID到本地的key
        /// </summary>
        /// <param name="org">服务器定义的的key</param>
        public string GetSpecialResourceKey(string org)
        {
            return SdkHelpers.GetSpecialResourceKey(org);
        }
        /// <summary>
        /// 翻译服务器传过来的资源ID到本地的value
        /// </summary>
        /// <param name="org">服务器定义的再obj中的value</param>
        public string GetSpecialResourceValue(string org)
        {
            return SdkHelpers.GetSpecialResourceValue(org);
        }

        /// <summary>
        /// The toolkit's enum holds every member of this one under the same name.
        /// </summary>
        private SdkFunctions TranslateFunctions(Functions func)
        {
            return (SdkFunctions)System.Enum.Parse(typeof(SdkFunctions), func.ToString());
        }
    }
}
