/*
 * Keeps the set of enabled pages of type T in a single list. A page counts as enabled while the
 * list contains it, and callers change the set by adding, removing or clearing entries.
 */
using System.Collections.Generic;
using Weldalio.Util;

namespace Weldalio.NanoApps.LegacyPages
{
    public class SubPageConfigContainer<T>
    {
        public bool IsPageEnabled(T page)
        {
            return EnabledPageList.Contains(page);
        }

        public void AddRange(List<T> pages)
        {
            EnabledPageList.TryAddWithoutDuplicates(pages);
        }

        public void Clear()
        {
            EnabledPageList.Clear();
        }

        public void Remove(T page)
        {
            EnabledPageList.Remove(page);
        }

        public void RemoveRange(List<T> pages)
        {
            // Drops every entry that appears in pages, including repeated ones.
            EnabledPageList.RemoveAll(page => pages.Contains(page));
        }

        List<T> EnabledPageList { get; set; } = new List<T>();
    }
}
