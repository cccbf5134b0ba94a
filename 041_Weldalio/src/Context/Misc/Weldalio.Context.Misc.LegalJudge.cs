/*
 * Forwards generic dictionary lookups to the SDK LegalJudge. The bool return reports whether the
 * field gave a legal double or string, and the value comes back through the out parameter.
 */
using Weldalio.Sdk.Datas;
using Weldalio.Util;
using System.Collections.Generic;

namespace Weldalio.Context.Misc
{
    [WeldalioInterface(typeof(ILegalJudge))]
    class LegalJudge : Singleton<LegalJudge>, ILegalJudge
    {
        public bool GetLegalDouble<TKey, TValue>(IDictionary<TKey, TValue> dictionaryData, TKey field, out double legalDoubleNumber)
        {
            return Weldalio.Sdk.Datas.LegalJudge.GetLegalDouble<TKey, TValue>(dictionaryData, field, out legalDoubleNumber);
        }

        /// <summary>
        /// The type arguments are passed explicitly, matching this method's own TKey and TValue.
        /// </summary>
        public bool GetLegalString<TKey, TValue>(IDictionary<TKey, TValue> dictionaryData, TKey field, out string legalStringstr)
        {
            return Weldalio.Sdk.Datas.LegalJudge.GetLegalString<TKey, TValue>(dictionaryData, field, out legalStringstr);
        }
    }
}
