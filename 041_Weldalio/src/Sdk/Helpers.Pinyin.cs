using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    public static partial class Helpers
    {
        /// <summary>
        /// The initials of the blocks' names (PingYinHelpers.GetFirstPinyinList), in the form the
        /// block menus call it.
        /// </summary>
        public static Dictionary<string, string> GetFristPinyinList(this Dictionary<string, Block> blocks) => Util.PingYinHelpers.GetFirstPinyinList(blocks.Keys);

        /// <summary>
        /// Whether the typed initials stand in the block name's initials (each reading of a
        /// polyphonic character counts, PingYinHelpers.GetMixStringFirstPinYin), case aside, as
        /// the block searches match a name's text.
        /// </summary>
        public static bool SearchBlockNameByPinyin(string pinyin_headers, string all_block_chinese_names)
        {
            if (string.IsNullOrEmpty(pinyin_headers) || string.IsNullOrEmpty(all_block_chinese_names))
            {
                return false;
            }
            return Util.PingYinHelpers.GetMixStringFirstPinYin(all_block_chinese_names)
                .Any(initials => initials.IndexOf(pinyin_headers, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
