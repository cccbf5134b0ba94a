/*
 * Collects id-keyed IDDtos dictionaries and searches them in the order they were added. The first
 * dictionary that holds an id wins. AddQuickData resolves a type name, then appends the
 * dictionaries cached under that name.
 */
using Weldalio.Table.BaseModel;
using System.Collections.Generic;

namespace Weldalio.Sdk.HeadScheme
{
    internal class QuickQueryDefinition
    {
        List<Dictionary<int, IDDtos>> _quickDicList { get; set; } = new List<Dictionary<int, IDDtos>>();
        public QuickQueryDefinition AddData(Dictionary<int, IDDtos> dic)
        {
            _quickDicList.Add(dic);
            return this;
        }
        public void Merge(QuickQueryDefinition dst)
        {
            // Adds references to dst's dictionaries, so later changes to them show up here.
            _quickDicList.AddRange(dst._quickDicList);
        }
        public void AddQuickData(string type, Dictionary<string, QuickQueryDefinition> cache, Dictionary<string, string> map = null, GridBoardTypes defaultType = GridBoardTypes.hq_can_add)
        {
            if (map != null)
            {
                // With map {"a":"b"}, type "a" looks up "b", and "x" looks up "hq_can_add".
                // Without a map, type is used as is.
                if (!map.TryGetValue(type, out var newType))
                {
                    newType = defaultType.ToString();
                }
                type = newType.ToString();
            }

            // A type missing from the cache leaves this definition unchanged.
            if (cache.TryGetValue(type, out var dic))
            {
                Merge(dic);
            }
        }
        public bool TryGetValue(int id, out IDDtos def)
        {
            foreach (var dic in _quickDicList)
            {
                if (dic.TryGetValue(id, out def))
                {
                    return true;
                }
            }
            def = null;
            return false;
        }
    }
}
