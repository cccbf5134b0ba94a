using System;
using System.Collections.Generic;
using System.Linq;
using Jalsavan.Sdk;
using Weldalio.Context.Misc;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Edits the user's web apps (WebAppsData.appList) and keeps them in the configuration store
    /// (WebAppListConfig.json), so the discovery page shows them again at the next start. An app
    /// is known by its id; a new app without one gets a new id. Each app's index is its place in
    /// the list.
    /// </summary>
    public class WebAppManager : IWebAppManager
    {
        public static readonly WebAppManager instance = new WebAppManager();

        private readonly object sync = new object();

        /// <summary>
        /// The saved list (null until one is saved: then the system apps marked default are the
        /// user's first list).
        /// </summary>
        public class WebAppListConfig
        {
            public List<WebAppItem> Apps { get; set; }
        }

        public void InitWebItems()
        {
            lock (sync)
            {
                var saved = AppService.ConfigAccessor.Get<WebAppListConfig>().Apps;
                var apps = saved ?? WebAppsData.sysAppList.Where(it => it.IsDefault).ToList();
                WebAppsData.appList = apps.OrderBy(it => it.index < 0 ? int.MaxValue : it.index).ToList();
                SetIndexes();
            }
        }

        public bool Add(WebAppItem item)
        {
            if (item == null)
                return false;
            lock (sync)
            {
                if (item.id == Guid.Empty)
                    item.id = Guid.NewGuid();
                if (WebAppsData.appList.Any(it => it.id == item.id))
                    return false;
                WebAppsData.appList.Add(item);
                item.index = WebAppsData.appList.Count - 1;
                return Save();
            }
        }

        public bool Update(WebAppItem item)
        {
            if (item == null)
                return false;
            lock (sync)
            {
                int at = WebAppsData.appList.FindIndex(it => it.id == item.id);
                if (at < 0)
                    return false;
                WebAppsData.appList[at] = item;
                item.index = at;
                return Save();
            }
        }

        public bool BatchUpdate(List<WebAppItem> list)
        {
            if (list == null)
                return false;
            lock (sync)
            {
                WebAppsData.appList = list.ToList();
                SetIndexes();
                return Save();
            }
        }

        public bool Remove(WebAppItem item)
        {
            if (item == null)
                return false;
            lock (sync)
            {
                if (WebAppsData.appList.RemoveAll(it => it.id == item.id) == 0)
                    return false;
                SetIndexes();
                return Save();
            }
        }

        public void RefreshIndex()
        {
            lock (sync)
            {
                SetIndexes();
                Save();
            }
        }

        private static void SetIndexes()
        {
            for (int i = 0; i < WebAppsData.appList.Count; i++)
                WebAppsData.appList[i].index = i;
        }

        private static bool Save()
        {
            return AppService.ConfigAccessor.Set(new WebAppListConfig { Apps = WebAppsData.appList.ToList() });
        }
    }
}
