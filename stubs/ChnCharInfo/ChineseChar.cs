// Stand-in for ChnCharInfo (Microsoft.International.Converters.PinYinConverter): the readings of a
// Chinese character, most common first, each in capitals with its tone digit (1-5, 5 neutral; V
// for ü), looked up in the embedded table pinyin.txt.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;

namespace Microsoft.International.Converters.PinYinConverter
{
    public class ChineseChar
    {
        private static readonly Lazy<Dictionary<char, string[]>> Table = new Lazy<Dictionary<char, string[]>>(Load);

        public ChineseChar(char ch)
        {
            Pinyins = new ReadOnlyCollection<string>(Table.Value.TryGetValue(ch, out var readings) ? readings : new string[0]);
        }

        public ReadOnlyCollection<string> Pinyins { get; }

        /// <summary>Whether the table holds readings for the character.</summary>
        public static bool IsValidChar(char ch) => Table.Value.ContainsKey(ch);

        private static Dictionary<char, string[]> Load()
        {
            var table = new Dictionary<char, string[]>();
            using (var stream = typeof(ChineseChar).Assembly.GetManifestResourceStream("ChnCharInfo.pinyin.txt"))
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length > 1 && line[0] != '#')
                    {
                        table[line[0]] = line.Substring(1).Split(',');
                    }
                }
            }
            return table;
        }
    }
}

// A namespace that the project imports without using any of its types.
namespace ChnCharInfo { internal static class NamespaceMarker { } }
