using System.Collections.Generic;

namespace Weldalio.Core.Protocols
{
    public class DataPoolItem
    {
        private readonly Dictionary<string, Dictionary<Field, object>> _data = new();

        /// <summary>
        ///     根据证券代码 在 _data 字典中查询是否存在，如果存在就通过代码取得 字段和字段值所组成的 IDictionary 并返回
        /// </summary>
        /// <param name="Code"></param>
        /// <returns></returns>
        public Dictionary<Field, object> Find(string Code)
        {
            // An unknown code returns null, not an empty dictionary, so callers must check for
            // null.
            if (data.ContainsKey(Code)) return data[Code];
            return null;
        }

        /// <summary>
        ///     添加行
        /// </summary>
        /// <param name="Code"></param>
        /// <returns></returns>
        public Dictionary<Field, object> AddRow(string Code)
        {
            // Any existing row for the same code is replaced by this empty one, and its fields are
            // lost.
            var dd = new Dictionary<Field, object>();
            data[Code] = dd;
            return dd;
        }

        /// <summary>
        ///     代码-String，字段和字段值。
        /// </summary>
        public Dictionary<string, Dictionary<Field, object>> data => _data;
    }
}
