/*
 * A singleton that exposes the Chinese-to-pinyin conversions of Weldalio.Sdk.Util.PingYinHelpers
 * through IPinYinHelper. It passes each argument on unchanged except the conversion method, which
 * it casts to the SDK's enum.
 */
using Weldalio.Util;
using System.Collections.Generic;

namespace Weldalio.Context.Tools
{
    using Weldalio.Sdk;
    /// <summary>
    /// 将功能还原到系统sdk中
    /// </summary>
    class PinYinHelper : Singleton<PinYinHelper>,IPinYinHelper
    {

        /// <summary> 
        /// 汉字转化为拼音和首字母组合 
        /// </summary> 
        /// <param name="strChinese">待转换字符串</param> 
        /// <returns>全拼+首字母</returns> 
        public string ConvertToAllSpell(string strChinese)
        {
            return Weldalio.Sdk.Util.PingYinHelpers.ConvertToAllSpell(strChinese); 
        }

        /// <summary> 
        /// 为输入产生拼音表格 
        /// </summary> 
        /// <param name="TargetBlock"></param> 
        /// <returns></returns> 
        public Dictionary<string, string> GetFirstPinyinList(IEnumerable<string> TargetBlock)
        {
            return Weldalio.Sdk.Util.PingYinHelpers.GetFirstPinyinList(TargetBlock);            
        }

        /// <summary> 
        /// 汉字转化为拼音首字母 
        /// </summary> 
        /// <param name="strChinese">待转换字符串</param> 
        /// <returns>转换后的结果</returns> 
        public string GetFirstSpell(string strChinese)
        {
            return Weldalio.Sdk.Util.PingYinHelpers.GetFirstSpell(strChinese);
        }

        /// <summary>
        /// 获取单个汉字带声调的拼音首字母
        /// </summary>
        /// <param name="targetString">被查询汉字</param>
        /// <returns></returns>
        public List<char> GetHeader(char targetString)
        {
            return Weldalio.Sdk.Util.PingYinHelpers.GetHeader(targetString);
        }


        /// <summary>
        /// 获取单个汉字带声调的拼音
        /// </summary>
        /// <param name="str">汉字</param>
        /// <param name="convertMethod">转换方法</param>
        /// <returns>The pingyin.</returns>
        public List<string> GetTotalPingYin(string str, PinYinConvertMethod convertMethod)
        {
            // An enum-to-enum cast maps by underlying number, not by member name. Matching members
            // of PinYinConvertMethod and Weldalio.Sdk.ConvertMethod must keep the same values, or
            // a member reaches the SDK as a different or undefined ConvertMethod.
            return Weldalio.Sdk.Util.PingYinHelpers.GetTotalPingYin(str, (Weldalio.Sdk.ConvertMethod)convertMethod);
        }
    }
}
