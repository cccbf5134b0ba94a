/*
 * Dictionary helpers for the security link graph: Merge folds one-to-one links into a one-to-many
 * map, and ValueToKey inverts such a map so each linked security points back to every key that
 * lists it.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    public static class NewResponseDataModelExtension
    {

        /// <param name="dictA"></param>
        /// <param name="dictB"></param>
        public static void Merge(this Dictionary<Security, List<Security>> dictA, Dictionary<Security, Security> dictB)
        {
            // Null values in dictB are skipped; a key already in dictA gets the value appended,
            // with no duplicate check.
            foreach (var key in dictB.Keys)
            {
                if (dictB[key] == null)
                {
                    continue;
                }

                // 类型为A 字典中是否存在key
                if (dictA.ContainsKey(key))
                {
                    // 存在则+=（列表只有添加操作）
                    dictA[key].Add(dictB[key]);
                }
                else
                {
                    // 不存在 则创建.
                    dictA[key] = new List<Security>() { dictB[key] };
                }
            }
        }

        /// <param name="dictA"></param>
        /// <returns></returns>
        public static Dictionary<Security, List<Security>> ValueToKey(this Dictionary<Security, List<Security>> dictA)
        {
            // Example: {A: [X, Y], B: [X]} gives {X: [A, B], Y: [A]}; null lists are skipped.
            Dictionary<Security, List<Security>> dict = new Dictionary<Security, List<Security>>();

            foreach (var item in dictA.Keys)
            {
                if (dictA[item] == null)
                {
                    continue;
                }
                foreach (var key in dictA[item])
                {
                    // Linked securities whose Market.IsBad is true get no entry in the inverse.
                    if (key.Market.IsBad)
                    {
                        continue;
                    }
                    if (dict.ContainsKey(key))
                    {
                        if (dict[key] == null)
                        {
                            dict[key] = new List<Security>();
                            dict[key].Add(item);
                        }
                        else
                        {
                            dict[key].Add(item);
                        }
                    }
                    else
                    {
                        dict[key] = new List<Security>();
                        dict[key].Add(item);
                    }

                }
            }

            return dict;
        }

    }
}
