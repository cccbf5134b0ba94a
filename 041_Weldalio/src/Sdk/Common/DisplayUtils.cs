/*
 * Extension method that turns a stored index name into display text by replacing every "_nn_"
 * marker with a single space.
 */
using System;

namespace Weldalio.Sdk.Common
{
    /// <summary>
    /// 显示工具类
    /// </summary>
    public static class DisplayUtils
    {
        /// <summary>
        /// 处理指数名称用于界面显示，将_nn_转换为空格
        /// </summary>
        /// <param name="indexName">原始指数名称</param>
        /// <returns>处理后的显示名称</returns>
        public static string ProcessIndexNameForDisplay(this string indexName)
        {
            // Null or empty input is returned as it is, which avoids a null call to Replace.
            if (string.IsNullOrEmpty(indexName))
                return indexName;
            
            // Example: "A_nn_B" becomes "A B".
            return indexName.Replace("_nn_", " ");
        }
    }
}
