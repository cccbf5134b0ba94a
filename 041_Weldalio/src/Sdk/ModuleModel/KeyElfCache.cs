/*
 * Rebuilds a shared list that pairs short search strings with market blocks. Under a lock it
 * empties the list, then appends entries from four block lists in a fixed order: index, Idea,
 * Industry, then region. Each block adds one pair for every string the helper returns for its
 * name. So one block can appear several times, and a block present in two lists is added twice.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Util;

namespace Weldalio.Sdk.ModuleModel
{
    public static class KeyElfCache
    {
        //锁的对象
        private static object _locker = new object();
       //搜索词，包括拼音和真实对象
        public static List<KeyValuePair<string, Block>> index_key_list = new List<KeyValuePair<string, Block>>();

        /// <summary>
        /// 初始化指数缓存.快捷键精灵使用的索引
        /// </summary>
        public static void init_index_short_key()
        {
            lock (_locker)
            {
                // Clearing first keeps a repeated call from piling up entries; an empty block list
                // adds nothing.
                index_key_list.Clear();
                AddToIndexKeyList(Blocks.index_stocks_list);
                AddToIndexKeyList(Blocks.Idea_stocks_list);
                AddToIndexKeyList(Blocks.Industry_stocks_list);
                AddToIndexKeyList(Blocks.region_stocks_list);
            }
        }

        private static void AddToIndexKeyList(List<Block> blocks)
        {
            foreach (var item in blocks)
            {
                //往指数搜索集合里添加板块信息
                PingYinHelpers.GetMixStringFirstPinYin(item.name).ForEach(szm => index_key_list.Add(new KeyValuePair<string, Block>(szm, item)));
            }
        }
    }
}
