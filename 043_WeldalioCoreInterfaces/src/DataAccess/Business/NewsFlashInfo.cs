/*
 * INflashInfo-style read-only items: a news entry with an id, title, weight, content, URL, a time
 * that keeps its offset, and the related securities; a config entry has a name, a tag key and an
 * extend string.
 */
using System.Collections.Generic;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    public interface INewsFlashInfo
    {
        public string Id { get; }
        public string Titile { get; }
        public int NewsWeight { get; }
        public string Content { get; }
        public string Url { get; }
        public System.DateTimeOffset Time { get; }
        System.Collections.Generic.IReadOnlyList<SecurityInfo> SecurityInfoList { get; }

    }

    public interface INewsConfigInfo
    {
        public string Name { get; }
        public string TagKey { get; }
        public string Extend { get; }
    }
}
