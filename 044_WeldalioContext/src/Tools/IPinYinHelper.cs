/*
 * Converts Chinese text to pinyin: full spellings, first letters, candidate initials for one
 * character, and a string-to-string map built from a block name list. PinYinConvertMethod picks
 * first letters or the whole spelling.
 */
using System.Collections.Generic;

namespace Weldalio.Context.Tools
{
    public enum PinYinConvertMethod
    {
        First,
        Whole
    }

    public interface IPinYinHelper : IWeldalioInterface
    {
        List<string> GetTotalPingYin(string str, PinYinConvertMethod convertMethod);

        string ConvertToAllSpell(string strChinese);

        /// <summary>
        /// 获取汉字首拼音
        /// </summary>
        string GetFirstSpell(string strChinese);

        List<char> GetHeader(char targetString);

        Dictionary<string, string> GetFirstPinyinList(IEnumerable<string> TargetBlock);
    }
}
