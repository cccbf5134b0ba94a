using System.Collections.Generic;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 非法判断器
    /// </summary>
    public interface ILegalJudge : IWeldalioInterface
    {
        /// <summary>
        /// 尝试获取合法的Double数值
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="dictionaryData"></param>
        /// <param name="field"></param>
        /// <param name="legalDoubleNumber"></param>
        /// <returns></returns>
        bool GetLegalDouble<TKey, TValue>(IDictionary<TKey, TValue> dictionaryData, TKey field, out double legalDoubleNumber);

        /// <summary>
        /// 尝试获取合法的字符串
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="dictionaryData"></param>
        /// <param name="field"></param>
        /// <param name="legalStringstr"></param>
        /// <returns></returns>
        bool GetLegalString<TKey, TValue>(IDictionary<TKey, TValue> dictionaryData, TKey field, out string legalStringstr);
    }
}
