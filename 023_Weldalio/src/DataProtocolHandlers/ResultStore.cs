/*
 * Keeps result objects in named sections, each a dictionary keyed by uint. Callers look a section
 * up and create it when it is absent.
 */
using System.Collections.Generic;

namespace DataProtocolHandlers
{
    /// <summary>
    /// 按名称分组保存结果数据
    /// </summary>
    internal class ResultStore
    {
        public Dictionary<string, Dictionary<uint, object>> Sections { get; } = new Dictionary<string, Dictionary<uint, object>>();

        public Dictionary<uint, object> GetSection(string name)
        {
            if (this.Sections.ContainsKey(name))
            {
                return this.Sections[name];
            }
            return null;
        }

        public Dictionary<uint, object> AddSection(string name)
        {
            var section = new Dictionary<uint, object>();
            // Assigning through the indexer replaces any section already stored under the name and
            // discards its contents.
            this.Sections[name] = section;
            return section;
        }
    }
}
