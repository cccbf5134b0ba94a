using System.Text;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// The pinyin initials by which names are searched (the keyboard elf, the security name list):
    /// one upper-case letter per Chinese character, other characters kept upper-cased, so that
    /// "自选股" gives "ZXG" and "A股" gives "AG".
    /// </summary>
    public static class Pinyin
    {
        public static string GetFirstLetters(string text)
        {
            var initials = new StringBuilder();
            foreach (char ch in text ?? string.Empty)
            {
                string reading = NPinyin.Pinyin.GetPinyin(ch, false);
                if (reading.Length > 0)
                {
                    initials.Append(char.ToUpperInvariant(reading[0]));
                }
            }
            return initials.ToString();
        }
    }
}
