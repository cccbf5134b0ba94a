/*
 * Converts Chinese text to pinyin forms for search and indexing: full spellings, initials, every
 * reading combination of polyphonic characters, and initial letters per item. All conversions rely
 * on ChineseChar from the PinYinConverter library, whose readings end in a tone digit. The methods
 * either strip that digit or take only the first letter. GetFirstSpell keeps a process-wide cache
 * of character-to-initial results. GetMixStringFirstPinYin feeds per-character initial lists into
 * the recursive CalulateSituation to build every combination.
 */
using Microsoft.International.Converters.PinYinConverter;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;

namespace Weldalio.Sdk.Util
{
    /// <summary>
    /// 汉字转换拼音
    /// </summary>
    public class PingYinHelpers
    {
        /// <summary>
        /// 汉字unicode编码开始
        /// </summary>
        const ushort chinese_char_begin = 0x4E00;
        /// <summary>
        /// 汉字unicode编码结束
        /// </summary>
        const ushort chinese_char_end = 0x9FCC;

        /// <summary>
        /// 数字unicode编码开始
        /// </summary>
        const ushort num_char_begin = 0x30;
        /// <summary>
        /// 数字unicode编码结束
        /// </summary>
        const ushort num_char_end = 0x39;
        /// <summary>
        /// 大写字母unicode编码开始
        /// </summary>
        const ushort num_upperChar_begin = 0x41;
        /// <summary>
        /// 大写字母unicode编码结束
        /// </summary>
        const ushort num_upperChar_end = 0x5A;
        /// <summary>
        /// 小写字母unicode编码开始
        /// </summary>
        const ushort num_lowerChar_begin = 0x61;
        /// <summary>
        /// 小写字母unicode编码结束
        /// </summary>
        const ushort num_lowerChar_end = 0x7A;


        /// <summary>
        /// 私用构造函数
        /// </summary>
        private PingYinHelpers()
        {
        }

        /// <summary>
        /// 获取所有多音字的拼音组合，只取第一个字母大写则为首拼，反之为全拼（向上兼容处理）
        /// </summary>
        /// <param name="str">string</param>
        /// <param name="convertMethod">转换method</param>
        /// <returns></returns>
        public static List<string> GetTotalPingYin(string str, ConvertMethod convertMethod)
        {
            // str must not be null. Each position contributes a list of distinct readings with
            // tone digits removed and letters lower-cased. Non-Chinese characters contribute
            // themselves, so ASCII digits vanish under the digit-stripping regex and whitespace is
            // filtered out. Positions left with no reading are left out of pinyinDic.
            char[] charArray = str.ToCharArray();
            var pinyinDic = new Dictionary<int, List<string>>();
            for (int i = 0; i < charArray.Length; i++)
            {
                var singleWordPinyinList = new List<string>();
                char value = charArray[i];
                if (ChineseChar.IsValidChar(value))
                {
                    var pnys = new ChineseChar(value);
                    singleWordPinyinList = pnys.Pinyins.Where(p => !string.IsNullOrWhiteSpace(p)).ToList();
                }
                else
                {
                    singleWordPinyinList.Add(value.ToString());
                }
                singleWordPinyinList = singleWordPinyinList.ConvertAll(p => Regex.Replace(p, @"\d", "").ToLower());
                singleWordPinyinList = singleWordPinyinList.Where(p => !string.IsNullOrWhiteSpace(p)).Distinct().ToList();
                if (singleWordPinyinList.Any())
                    pinyinDic[i] = singleWordPinyinList;
            }

            //生成所有拼音组合
            var result = new List<string>() { string.Empty };
            // Builds the product in place. For a position with k readings, every existing entry is
            // first repeated k times in a row, then reading j is appended to the j-th copy in each
            // group of k. Example: starting from [""], a character with readings A and B gives
            // ["A","B"], a next character with one reading C gives ["AC","BC"], and a third with
            // readings D and E gives ["ACD","ACE","BCD","BCE"].
            foreach (var kv in pinyinDic)
            {
                if (kv.Value.Count > 1)
                {
                    List<string> analysisResult = new List<string>();
                    foreach (var item in result)
                    {
                        for (int j = 0; j < kv.Value.Count; j++)
                        {
                            analysisResult.Add(item);
                        }
                    }
                    result = analysisResult;
                }

                // result.Count is always a multiple of k here, because entries were either
                // repeated k times or k is 1. So the i*k+j indices cover the list exactly.
                for (int i = 0; i < result.Count / kv.Value.Count; i++)
                {
                    for (int j = 0; j < kv.Value.Count; j++)
                    {

                        string word = kv.Value[j];
                        int index = i * kv.Value.Count + j;
                        if (word.Length > 0)
                        {
                            if (convertMethod == ConvertMethod.First)
                            {
                                // With First only the initial of each reading is appended,
                                // so different readings can produce duplicate entries, and those
                                // are not removed.
                                result[index] += word.Substring(0, 1).ToUpper();
                            }
                            else
                            {
                                result[index] += word.ToUpper();
                            }

                        }
                    }
                }
            }
            // An input with no usable characters returns a list holding one empty string.
            return result;
        }

        /// <summary>
        /// 汉字转换成全拼拼音
        /// </summary>
        /// <param name="strChinese">要转换的文字</param>
        /// <returns></returns>
        public static string ConvertToAllSpell(string strChinese)
        {
            try
            {
                // A null argument throws inside the try and, like any other error, ends in an
                // empty string after the console message.
                if (strChinese.Length == 0)
                {
                    return string.Empty;
                }
                StringBuilder result = new StringBuilder();
                for (int i = 0; i < strChinese.Length; i++)
                {
                    var c = strChinese[i];
                    // Characters that have no reading are skipped, so non-Chinese characters are
                    // dropped, not kept.
                    if (ChineseChar.IsValidChar(c))
                        result.Append(GetSpell(c));
                }
                return result.ToString().ToUpper();
            }
            catch (Exception ex)
            {
                Console.WriteLine("全拼转化出错！" + ex.Message);
            }
            return string.Empty;
        }
        /// <summary>
        /// 缓存汉字对应的首字母
        /// </summary>
        private static ConcurrentDictionary<char, char> PyinConverCache = new ConcurrentDictionary<char, char>();

        /// <summary>
        /// 汉字转换成拼音首字母
        /// </summary>
        /// <param name="strChinese">中文汉字</param>
        /// <returns>首字母</returns>
        public static string GetFirstSpell(string strChinese)
        {
            try
            {
                // Null input throws and is caught, and empty input skips the loop; both return an
                // empty string.
                if (strChinese.Length > 0)
                {
                    StringBuilder result = new StringBuilder();
                    for (int i = 0; i < strChinese.Length; i++)
                    {
                        var c = strChinese[i];
                        if (char.IsWhiteSpace(c))//去除空格
                        {
                            continue;
                        }
                        // Full-width forms U+FF01 to U+FF5E are shifted down by 0xFEE0 to their
                        // ASCII counterparts before lookup, so full-width "Ａ" (65313) becomes "A"
                        // (65).
                        if (c > 65280 && c < 65375)
                        {
                            c = (char)(c - 65248);
                        }

                        // The cache maps every character seen, Chinese or not, to the character to
                        // append. Non-Chinese characters map to themselves, so punctuation and
                        // letters pass through and are only upper-cased at the end.
                        if (PyinConverCache.ContainsKey(c))
                        {
                            result.Append(PyinConverCache[c]);
                            continue;
                        }
                        else if (!ChineseChar.IsValidChar(c))
                        {
                            PyinConverCache[c] = c;
                            result.Append(c);
                            continue;
                        }
                        else
                        {
                            var firstSpell = GetSpell(c)[0];
                            PyinConverCache[c] = firstSpell;
                            result.Append(firstSpell);
                            continue;
                        }
                    }
                    return result.ToString().ToUpper();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("首字母转化出错！" + ex.Message);
            }
            return string.Empty;
        }


        /// <summary>
        /// 获取字符串（数字+字母+汉字）的所有前缀
        /// </summary>
        /// <param name="inPutText"></param>
        internal static List<string> GetMixStringFirstPinYin(string inPutText)
        {
            List<List<string>> pin = new List<List<string>>();
            string curStr = inPutText;

            //可以循环组拼的list
            List<string> totalSituations;

            // Each character falls into one of three cases. An ASCII digit or letter becomes a
            // one-item list of itself, with its case kept. A character in 0x4E00..0x9FCC becomes
            // the upper-cased initials of all its non-null readings, possibly repeated. Any other
            // character is dropped without adding a list.
            for (int i = 0; i < curStr.Length; i++)
            {
                List<string> chars = new List<string>();
                var c = curStr[i];
                if ((c >= 0x30 && c <= 0x39) || (c >= 0x41 && c <= 0x5a) || (c >= 0x61 && c <= 0x7a))
                {
                    chars.Add(c.ToString());
                    pin.Add(chars);
                }
                else if (c >= 0x4e00 && c <= 0x9fcc)
                {
                    var cc = new ChineseChar(c);
                    foreach (var pyin in cc.Pinyins)
                    {
                        if (pyin != null)
                        {
                            chars.Add(pyin.Substring(0, 1).ToUpper());
                        }
                    }
                    pin.Add(chars);
                }
            }
            totalSituations = new List<string>();
            // Example: "a" followed by a character whose readings start with X and Y gives the
            // lists [a] and [X,Y], and the combinations "aX" and "aY". The count multiplies with
            // each character, and Distinct then removes repeats from readings that share an
            // initial. Empty input yields an empty list.
            CalulateSituation(pin, ref totalSituations);
            return totalSituations.Distinct().ToList(); ;
        }



        /// <summary>
        /// 获取字符串字段中每个字的完整拼音列表
        /// </summary>
        /// <param name="targetString">需要获取的字</param>
        /// <returns></returns>
        public static List<char> GetHeader(char targetString)
        {
            List<char> Header = new List<char>();

            // A character outside the 0x4E00..0x9FCC range is returned as a one-item list of
            // itself.
            if (targetString < 0x4e00 || targetString > 0x9fcc)
            {
                Header.Add(targetString);
                return Header;
            }
            var results = new ChineseChar(targetString).Pinyins.Distinct().ToList();

            // Keeps the first letter of each distinct reading once, in the library's reading
            // order, without changing its case.
            foreach (var item in results)
            {
                if (item != null && !Header.Contains(item[0]))
                    Header.Add(item[0]);
            }

            return Header;
        }

        /// <summary>
        /// 使用目标List中的数据生成一个数字、字母、汉字list
        /// </summary>
        /// <param name="TargetBlock"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetFirstPinyinList(IEnumerable<string> TargetBlock)
        {
            var result = new Dictionary<string, string>();
            foreach (var item in TargetBlock)
            {
                if (string.IsNullOrEmpty(item))
                    continue;

                // Only the first character of each item decides its entry. An ASCII digit or
                // letter maps the item to that character. A Chinese character maps it to the
                // upper-cased initial of its first non-null reading. Items starting with anything
                // else get no entry. Null or empty items are skipped, and a repeated item simply
                // overwrites its identical entry.
                if (item[0] >= num_char_begin && item[0] <= num_char_end || item[0] >= num_upperChar_begin && item[0] <= num_upperChar_end
                    || item[0] >= num_lowerChar_begin && item[0] <= num_lowerChar_end)
                {
                    result[item] = item[0].ToString();
                    continue;
                }

                if (item[0] >= chinese_char_begin && item[0] <= chinese_char_end)
                {
                    var cc = new ChineseChar(item[0]);
                    foreach (var pyin in cc.Pinyins)
                    {
                        if (pyin != null)
                        {
                            result[item] = pyin.Substring(0, 1).ToUpper();
                            break;
                        }
                    }
                }
            }
            return result;

        }

        /// <summary>
        /// 获取拼音
        /// </summary>
        /// <param name="chr"></param>
        /// <returns></returns>
        static string GetSpell(char chr)
        {
            ChineseChar cc = new ChineseChar(chr);
            // Uses only the first reading and drops its last character, the tone digit. A
            // character without readings yields an empty string.
            if (cc.Pinyins.Count > 0 && cc.Pinyins[0].Length > 0)
            {
                string r = cc.Pinyins[0].ToString();
                return r.Substring(0, r.Length - 1);
            }
            return string.Empty;
        }


        #region 递归生成每一种可能
        /// <summary>
        /// 获取所有的组成可能性 即一个字母的情况中有几十种可能，如果搜了两个字符串，就会有百万种可能，在此都过滤出来
        /// </summary>
        /// <param name="targetList"></param>
        /// <param name="result"></param>
        /// <param name="layer"></param>
        /// <param name="curstring"></param>
        private static void CalulateSituation(List<List<string>> targetList, ref List<string> result, int layer = 0, string curstring = "")
        {
            //从0开始不是末层的时候递归获送
            if (layer < targetList.Count - 1)
            {
                //当前层内所有的List
                var nextLayerList = targetList[layer];

                //强制识别空值的情况
                if (nextLayerList.Count == 0)
                {
                    // An empty layer contributes nothing, and the walk moves on with the prefix
                    // unchanged.
                    CalulateSituation(targetList, ref result, layer + 1, curstring);
                    return;
                }

                // Each item of a middle layer starts its own branch, so the total number of
                // results is the product of the non-empty layer sizes.
                foreach (var item in nextLayerList)
                {
                    StringBuilder outputStringBuilder = new StringBuilder();
                    outputStringBuilder.Append(curstring);
                    outputStringBuilder.Append(item);
                    CalulateSituation(targetList, ref result, layer + 1, outputStringBuilder.ToString());
                }

            }
            else if (layer == targetList.Count - 1)
            {
                var nextLayerList = targetList[layer];

                // The last layer appends each of its items to the prefix; when it is empty, the
                // prefix itself is added once. With no layers at all, neither branch runs and
                // result stays empty.
                if (nextLayerList.Count == 0)
                {
                    result.Add(curstring);
                    return;
                }

                foreach (var item in nextLayerList)
                    result.Add(curstring + item);
            }
        }

        #endregion
    }
}
