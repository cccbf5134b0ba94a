using System.Collections.Generic;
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
    }
}
