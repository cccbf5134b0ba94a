/*
 * Converts Chinese text to uppercase pinyin, either each character's full spelling or only its
 * first letter, by passing each character through FetchPinYin, which wraps NPinyin. Any exception,
 * including one from a null input, is written to the console and makes the result an empty string.
 */
using System;
using System.Text;

namespace Weldalio.Util
{
    public class PingYinHelper
    {
        private static Encoding fontType = Encoding.GetEncoding("GB2312");
        
        public static string ConvertToAllSpell(string strChinese)
        {
            try
            {
                if (strChinese.Length == 0)
                {
                    return String.Empty;
                }

                StringBuilder spell = new StringBuilder();

                for (int i = 0; i < strChinese.Length; i++)
                {
                    var chinestChar = strChinese[i];
                    // Full spellings are joined with no separator, so multi-character input yields
                    // one unbroken run of letters.
                    spell.Append(FetchPinYin(chinestChar));
                }
                return spell.ToString().ToUpper();
            }
            catch (Exception exception)
            {
                Console.WriteLine(@"转换拼音出现异常 : " + exception.Message);
            }
            return String.Empty;
        }

        public static string GetFirstSpell(string strChinese)
        {
            try
            {
                if (strChinese.Length == 0)
                {
                    return String.Empty;
                }

                StringBuilder spell = new StringBuilder();

                for (int i = 0; i < strChinese.Length; i++)
                {
                    var chinestChar = strChinese[i];
                    // Only the first letter of each character's pinyin is kept; an empty pinyin
                    // would make this index throw, so the whole call would return empty.
                    spell.Append(FetchPinYin(chinestChar)[0]);
                }
                return spell.ToString().ToUpper();
            }
            catch (Exception exception)
            {
                Console.WriteLine(@"转换拼音首字母出现异常 : " + exception.Message);
            }
            return String.Empty;

        }

        private static string FetchPinYin(char chinese)
        {
            return NPinyin.Pinyin.GetPinyin(chinese, false);
        }

    }
}
