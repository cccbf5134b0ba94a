/*
 * Keeps each user's indicator combinations for each chart page in one shared instance. The data is
 * loaded from an XML file when the instance is first built and rewritten after changes. Every page
 * lookup goes through GetPageIndexCombinations, which builds three preset combinations for a page
 * seen for the first time. The methods that change data edit the page under the static _sync lock
 * and then call SaveToLocal, which writes the whole data set on a background task under the same
 * lock. Two events let other code react to a request to open a combination's details and to a
 * deletion.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Sdk
{
    public class IndexCombinationManager
    {
        /// <summary>
        /// _sync guards instance creation, every edit of CombinationData and the background file
        /// write; Monitor locks are reentrant, so methods holding it can still call
        /// GetPageIndexCombinations, which takes it again.
        /// </summary>
        public static readonly object _sync = new object();

        public const int MainMaxCount = 5;
        public const int DeputyMaxCount = 10;
        public static IndexCombinationManager Instance
        {
            get
            {
                // Double-checked creation: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both passed the outer test from
                // building two managers.
                if (_instance == null)
                {
                    lock (_sync)
                    {
                        if (_instance == null)
                        {
                            _instance = new IndexCombinationManager();
                        }
                    }
                }

                return _instance;
            }
        }

        public IndexCombinationManager()
        {
            // Reading LocalPath here means a logged-in token must exist before the manager is
            // first used. If the load yields nothing or another type, the as cast gives null and
            // an empty data set is used, so CombinationData is never null.
            CombinationData = Utility.DeserializeWithXML(typeof(IndexCombinationData), LocalPath) as IndexCombinationData;
            if (CombinationData == null)
            {
                CombinationData = new IndexCombinationData();
            }
        }

        private static IndexCombinationManager _instance;
        private string _localPath;

        public string LocalPath
        {
            get
            {
                if (string.IsNullOrEmpty(_localPath))
                {
                    var user = NewProtocol.CurrentToken.Info.Account;
                    var directory = AppDomain.CurrentDomain.BaseDirectory + $"users\\{user}\\index_setting\\IndexCombination";
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                    _localPath = Path.Combine(directory, "IndexCombination.xml");
                }
                return _localPath;
            }
        }

        public IndexCombinationData CombinationData { get; }

        public IndexCombinationPageData GetPageIndexCombinations(string pagename)
        {
            lock (_sync)
            {
                // A page not yet stored gets the presets and is added at once, so this never
                // returns null and later edits act on the stored object.
                var data = CombinationData.GetPageData(pagename);
                if (data == null)
                {
                    data = CreateNormalCombination(pagename);
                    CombinationData.AddPageData(data);
                }
                return data;
            }
        }

        public bool IsNameRepeat(string pagename, IndicatorCombinationDataItem data)
        {
            // The candidate's own entry is skipped by ID, so keeping a combination's current name
            // is not a repeat; names compare with exact, case-sensitive equality.
            var pageData = GetPageIndexCombinations(pagename);
            foreach (var item in pageData.Combinations)
            {
                if (item.ID != data.ID)
                {
                    if (item.Name == data.Name)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void SaveCombinationDatas(string pagename, IndicatorCombinationDataItem[] datas)
        {
            lock (_sync)
            {
                var pageData = GetPageIndexCombinations(pagename);
                // The page's list is replaced by the given array in its order, with null entries
                // dropped; the array itself must not be null.
                pageData.Combinations.Clear();
                pageData.Combinations.AddRange(datas.Where(it => it != null));
            }
            SaveToLocal();
        }

        public void SetPageSelected(string pagename, Guid guid)
        {
            lock (_sync)
            {
                var pageData = GetPageIndexCombinations(pagename);
                pageData.SelectedItemId = guid;
                // Choosing a saved combination clears the page's own indicator lists; Guid.Empty
                // only clears the selection and keeps them.
                if (guid != Guid.Empty)
                {
                    pageData.MainIndicatorList.Clear();
                    pageData.DeputyIndicatorList.Clear();
                }
            }
            SaveToLocal();
        }

        public void SetPageIndicators(string pagename, System.Collections.Generic.List<string> mainIndicatorList, System.Collections.Generic.List<string> deputyIndicatorList)
        {
            lock (_sync)
            {
                var pageData = GetPageIndexCombinations(pagename);
                // The reverse of SetPageSelected: explicit lists drop any combination selection,
                // and a null argument leaves its list empty.
                pageData.SelectedItemId = Guid.Empty;
                pageData.MainIndicatorList.Clear();
                pageData.DeputyIndicatorList.Clear();
                if (mainIndicatorList != null)
                {
                    pageData.MainIndicatorList.AddRange(mainIndicatorList);
                }
                if (deputyIndicatorList != null)
                {
                    pageData.DeputyIndicatorList.AddRange(deputyIndicatorList);
                }
            }
            SaveToLocal();
        }

        public string GetNewIndexCombinationName(string pagename)
        {
            var data = GetPageIndexCombinations(pagename);
            // Counting starts one past the number of combinations and climbs until the name is
            // free. Example: with three combinations numbered 1, 2 and 4, the first try is 4,
            // which is taken, so 5 is used.
            int count = 1;
            if (data != null)
            {
                count = data.Combinations.Count + 1;
            }

            var name = $"组合指标{count}";
            while (data?.Combinations != null)
            {
                if (data.Combinations.Any(it => it.Name == name))
                {
                    name = $"组合指标{++count}";
                }
                else
                {
                    break;
                }
            }
            return name;
        }

        public void SavePageIndexCombination(string pagename, IndicatorCombinationDataItem item)
        {
            lock (_sync)
            {
                var pageData = GetPageIndexCombinations(pagename);
                // Lookup is by ID. An unknown item goes to the top of the list. A known one keeps
                // its position, ID and IsLocked flag, and takes the new name and the item's list
                // objects by reference.
                var combin = pageData.GetCombinationData(item.ID);
                if (combin == null)
                {
                    pageData.InsertCombinationData(0, item);
                }
                else
                {
                    combin.Name = item.Name;
                    combin.MainIndicatorList = item.MainIndicatorList;
                    combin.DeputyIndicatorList = item.DeputyIndicatorList;
                }
            }
            SaveToLocal();
        }

        private void SaveToLocal()
        {
            // Each call queues a full rewrite of the file. The lock keeps a write from overlapping
            // another write or an edit, and each write stores the state current when it runs.
            Task.Run(() =>
            {
                lock (_sync)
                {
                    Utility.SerializeWithXML(typeof(IndexCombinationData), CombinationData, LocalPath);
                }
            });
        }

        private IndexCombinationPageData CreateNormalCombination(string pagename)
        {
            // Three presets are built; the first is locked and selected, which is the state a new
            // page starts in.
            var data = new IndexCombinationPageData(pagename);
            var item = new IndicatorCombinationDataItem
            {
                Name = "基础组合",
                IsLocked = true,
                DeputyIndicatorList = new System.Collections.Generic.List<string>() { indictorskeys.candle_volume_pack, indictorskeys.CandleMacdPack, indictorskeys.CandleKdjPack },
                MainIndicatorList = new System.Collections.Generic.List<string>() { indictorskeys.CandleMaPack },
            };

            var mainForceItem = new IndicatorCombinationDataItem
            {
                Name = "主力操盘",
                DeputyIndicatorList = new System.Collections.Generic.List<string>() { indictorskeys.candle_volume_pack, indictorskeys.CandleMainCapitalPack, indictorskeys.CandleMainPack, },
                MainIndicatorList = new System.Collections.Generic.List<string>() { indictorskeys.CandleMaPack},
            };

            var volumePriceItem = new IndicatorCombinationDataItem
            {
                Name = "量价寻龙",
                DeputyIndicatorList = new System.Collections.Generic.List<string>() {indictorskeys.candle_volume_pack, indictorskeys.CandleDmiPack, indictorskeys.CandleCciPack },
                MainIndicatorList = new System.Collections.Generic.List<string>() { indictorskeys.CandleBollPack },
            };

            data.AddCombinationData(item);
            data.AddCombinationData(mainForceItem);
            data.AddCombinationData(volumePriceItem);
            data.SelectedItemId = item.ID;

            return data;
        }

        public event Action<IndicatorCombinationDataItem> GotoDetailsPageEvent;
        


        public event Action DeleteCombinationEvent;

        public void GotoDetailsPage(IndicatorCombinationDataItem item)
        {
            GotoDetailsPageEvent?.Invoke(item);
        }


        /// <summary>
        /// Removes the preset and saves the change to disk.
        /// </summary>
        public void DeleteIndexCombination(string pagename, IndicatorCombinationDataItem item)
        {
            lock (_sync)
            {
                var pageData = GetPageIndexCombinations(pagename);
                pageData.RemoveCombinationData(item);
            }
            SaveToLocal();
            
            // Subscribers are told after the write is queued, not after the file is written.
            DeleteCombinationEvent?.Invoke();
        }

        public void ResetPageCombination(string pagename)
        {
           
            lock (_sync)
            {
                var pageData = GetPageIndexCombinations(pagename);
                // Only the in-memory entry is removed; the next lookup for this page creates the
                // presets again.
                CombinationData.PageDatas.Remove(pageData);
            }
           
        }

        public void DeleteIndicator(string packkey)
        {
            var modify = false;
            lock (_sync)
            {
                // Only the first occurrence of packkey is removed from each list, and when a main
                // list holds it the matching deputy list is not checked. The file is written only
                // if something was removed.
                foreach (var page in CombinationData.PageDatas)
                {
                    if (page.MainIndicatorList.Contains(packkey))
                    {
                        page.MainIndicatorList.Remove(packkey);
                        modify = true;
                    }
                    else if (page.DeputyIndicatorList.Contains(packkey))
                    {
                        page.DeputyIndicatorList.Remove(packkey);
                        modify = true;
                    }

                    foreach (var item in page.Combinations)
                    {
                        if (item.MainIndicatorList.Contains(packkey))
                        {
                            item.MainIndicatorList.Remove(packkey);
                            modify = true;
                        }
                        else if (item.DeputyIndicatorList.Contains(packkey))
                        {
                            item.DeputyIndicatorList.Remove(packkey);
                            modify = true;
                        }
                    }
                }
            }
           
            if (modify)
            {
                SaveToLocal();
            }
        }
    }
}
