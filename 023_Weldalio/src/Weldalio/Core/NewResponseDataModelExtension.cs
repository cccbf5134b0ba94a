/*
 * Turns link lookups into grouped form: Merge folds one-to-one links into per-key lists, and
 * ValueToKey inverts such a map so each linked security points back to every key that listed it.
 */
namespace Weldalio.Core;

using System.Collections.Generic;

public static class NewResponseDataModelExtension
{
    /// <param name="dictA">主键</param>
    /// <param name="dictB">当健</param>
    public static void Merge(this Dictionary<Security, List<Security>> dictA, Dictionary<Security, Security> dictB)
    {
        // Each dictB entry adds one element to dictA, so calling Merge twice with the same map
        // puts the same value in a list twice.
        foreach (Security key in dictB.Keys)
        {
            //先取左键，在取右键valuess
            if (dictB[key] == null)
            {
                //发生两个核合在一起返回，都是Null。
                continue;
            }

            // If the key already has a list, the value is appended; otherwise a new one-element
            // list is created.
            if (dictA.ContainsKey(key))
            {
                dictA[key].Add(dictB[key]);
            }
            else
            {
                dictA[key] = new List<Security>()
                {
                    dictB[key]
                };
            }
        }
    }

    /// <summary>
    /// Worked inversion: {A:[X,Y], B:[X]} gives {X:[A,B], Y:[A]}, where list order follows the
    /// order in which dictA is enumerated.
    /// </summary>
    public static Dictionary<Security, List<Security>> ValueToKey(this Dictionary<Security, List<Security>> dictA)
    {
        Dictionary<Security, List<Security>> dictres = new Dictionary<Security, List<Security>>();
        //先取測试键
        foreach (Security key in dictA.Keys)
        {
            //测试值
            if (dictA[key] == null)
            {
                // A null list contributes nothing, so its key appears in no result list.
                continue;
            }

            //选出好值
            //有相个值，添加到相应的键中
            foreach (Security value in dictA[key])
            {
                if (value.Market.IsBad)
                {
                    // Values whose market is flagged bad are dropped, so they never become result
                    // keys.
                    continue;
                }

                //相应的键出现键
                if (dictres.ContainsKey(value))
                {
                    //检测值是否为空
                    if (dictres[value] == null)
                    {
                        dictres[value] = new List<Security>();
                        dictres[value].Add(key);
                    }
                    else
                    {
                        dictres[value].Add(key);
                    }
                }
                else
                {
                    dictres[value] = new List<Security>();
                    dictres[value].Add(key);
                }
            }
        }

        return dictres;
    }
}
