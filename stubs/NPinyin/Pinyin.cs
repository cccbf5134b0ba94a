// Stand-in for NPinyin: the pinyin of a character (its most common reading, in small letters),
// handed on to the ChnCharInfo stand-in's table. A character without a reading is returned as it is.
using Microsoft.International.Converters.PinYinConverter;

namespace NPinyin
{
    public static class Pinyin
    {
        /// <summary>The reading of <paramref name="ch"/>, with its tone digit when <paramref name="withTone"/> is set.</summary>
        public static string GetPinyin(char ch, bool withTone)
        {
            var readings = new ChineseChar(ch).Pinyins;
            if (readings.Count == 0)
            {
                return ch.ToString();
            }
            string reading = readings[0].ToLowerInvariant();
            return withTone ? reading : reading.Substring(0, reading.Length - 1);
        }
    }
}
