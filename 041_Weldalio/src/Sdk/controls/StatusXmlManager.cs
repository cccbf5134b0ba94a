/*
 * Keeps the quote bar's index configuration in one lazily created instance that merges a per-user
 * XML file with a shared default XML file, and writes the user copy back when the main window
 * closes if IsChange is set. The constructor deserializes both files. It then either reconciles
 * the user's local list against the default list, or, for a user with no local list, starts from
 * the defaults and folds in an older IndexConfig.xml once. Editors work on
 * cacheDataModelCollection, which starts from the user lists; SaveCollection pushes it back and
 * ResetCacheCollection refills it from the defaults. RequestFullName fills FullName from a
 * realtime data request.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;

namespace Weldalio.Sdk.Controls
{
    public class StatusXmlManager
    {
        /// <summary>
        /// Created by the Instance getter on first access; the private constructor does all the
        /// file loading and merging.
        /// </summary>
        private static StatusXmlManager _Instance;
        /// <summary>
        /// Index value marking an item that is not placed in the bar; default items with no user
        /// entry get it, and user-only local items carrying it are not moved to NetWorkModels.
        /// </summary>
        public const int UnSelectedIndex = 999;
        /// <summary>
        /// Default value stamped on items that did not come from the default list, such as migrated
        /// old entries or user-only entries.
        /// </summary>
        public const int NetWorkDefault = -1;
        /// <summary>
        /// Backing field for the editing copy; it stays null until cacheDataModelCollection is
        /// first read.
        /// </summary>
        DataModelCollection _cacheDataModelCollection;

        /// <summary>
        /// Set by the constructor whenever reconciliation or migration altered the user data; the
        /// main window Closing handler writes the file only while this is true.
        /// </summary>
        public bool IsChange { get; set; }

        /// <summary>
        /// Becomes true only after a reply that has data, so an empty reply leaves it false and the
        /// next call asks again.
        /// </summary>
        public bool IsRequestFullName { get; private set; }
        public async Task RequestFullName()
        {
            if (!Instance.IsRequestFullName)
            {
                // Only the user's local securities are requested; system models get a name only
                // where they share a Market and Code with one of them.
                List<Security> securities = new List<Security>();
                foreach (var item in Instance.UserDataModelCollection.LocalModels)
                {
                    securities.Add(new Security(item.Market, item.Code));
                }
                var result = new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(securities, new List<QuoteField>() { QuoteFields.security_name }, ""));
                var data = result.Data;
                if (data != null && data.Count > 0)
                {
                    // Both lists are updated from the same reply, looked up by a Security built
                    // from each model's Market and Code.
                    UpdeteFullName(UserDataModelCollection.LocalModels, data);
                    UpdeteFullName(SystemDataModelCollection.LocalModels, data);
                    Instance.IsRequestFullName = true;
                }
                else
                {
                    Logger.Error("底部指数栏设置窗请求全称空包", true);
                }
            }
        }

        /// <summary>
        /// Copies security_name into FullName for each model found in the reply; models without an
        /// entry or without that field keep their old FullName, and a null list or reply does
        /// nothing.
        /// </summary>
        private void UpdeteFullName(List<QuoteBarDataModel> models,
            Dictionary<Security, Dictionary<Field, object>> data)
        {
            if (models != null && data != null)
            {
                foreach (var item in models)
                {
                    Security security = new Security(item.Market, item.Code);
                    Dictionary<Field, object> one;
                    if (data.TryGetValue(security, out one))
                    {
                        if (one.ContainsKey(QuoteFields.security_name))
                        {
                            item.FullName = one[QuoteFields.security_name].ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shared defaults live under the application folder, while per-user files live under
        /// users/&lt;current user name&gt;.
        /// </summary>
        private readonly string defaultFilePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/public/NewIndexConfig.xml");
        private readonly string userFilePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName(), "NewIndexConfig.xml");
        /// <summary>
        /// Older format file; it is read during migration and deleted after a successful parse.
        /// </summary>
        private readonly string oldUserFilePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName(), "IndexConfig.xml");

        private DataModelCollection UserDataModelCollection { get; set; }
        private DataModelCollection SystemDataModelCollection { get; set; }

        public static StatusXmlManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new StatusXmlManager();

                    // The Closing hookup is queued on the UI dispatcher instead of being done
                    // inside the getter; on Closing, the user collection is written only if
                    // IsChange is set.
                    Application.Current.Dispatcher.InvokeAsync(new Action(() =>
                    {
                        Application.Current.MainWindow.Closing += (sender, args) =>
                        {
                            if (_Instance.IsChange)
                            {
                                _Instance.Write();
                            }
                        };
                    }));
                }
                return _Instance;
            }
        }

        public DataModelCollection cacheDataModelCollection
        {
            get
            {
                // Built on first read from Clone results of the user's lists, so edits go to this
                // collection and reach the user data only through SaveCollection.
                if (_cacheDataModelCollection == null)
                {
                    _cacheDataModelCollection = new DataModelCollection();
                    _cacheDataModelCollection.LocalModels = UserDataModelCollection.LocalModels.Clone();
                    _cacheDataModelCollection.NetWorkModels = UserDataModelCollection.NetWorkModels.Clone();
                }
                return _cacheDataModelCollection;
            }

            set
            {
                _cacheDataModelCollection = value;
            }
        }

        private StatusXmlManager()
        {
            // 加载xml
            this.UserDataModelCollection = this.Desrialize<DataModelCollection>(userFilePath);
            // Desrialize returns null for a missing or unreadable file; the checks below replace
            // either null with empty lists so later code can use LocalModels and NetWorkModels
            // directly.
            this.SystemDataModelCollection = this.Desrialize<DataModelCollection>(defaultFilePath);

            // 容错
            if(this.UserDataModelCollection == null)
                this.UserDataModelCollection = new DataModelCollection();

            if(this.SystemDataModelCollection == null)
                this.SystemDataModelCollection = new DataModelCollection();

            // 用户有这个UI布局
            if (UserDataModelCollection.LocalModels.Count > 0)
            {
                // With a saved user layout, the default list becomes the new local list. Each
                // entry takes its Index from the user's local entry with the same Market and Code,
                // else from a matching NetWorkModels entry (which is then removed), else
                // UnSelectedIndex. Example: defaults A,B; user local A(2), C(5); user network
                // B(3); result: local A(2), B(3) and network C(5).
                var normalList = SystemDataModelCollection.LocalModels.Clone().ToList();
                foreach (var item in normalList)
                {
                    var result = UserDataModelCollection.LocalModels.FirstOrDefault(it => it.Market.Equals(item.Market) && it.Code.Equals(item.Code));

                    if(result != null)
                    {
                        item.Index = result.Index;
                    }
                    else
                    {
                        IsChange = true;
                        result = UserDataModelCollection.NetWorkModels.FirstOrDefault(it => it.Market.Equals(item.Market) && it.Code.Equals(item.Code));
                        if (result != null)
                        {
                            item.Index = result.Index;
                            UserDataModelCollection.NetWorkModels.Remove(result);
                        }
                        else
                        {
                            item.Index = UnSelectedIndex;
                        }
                    }
                }

                // User local entries absent from the defaults are marked NetWorkDefault; those
                // with a real Index move to NetWorkModels, and those at UnSelectedIndex are
                // dropped when the local list is replaced below.
                foreach (var it in UserDataModelCollection.LocalModels.Where(
                   it => !normalList.Any(item => it.Market.Equals(item.Market) && it.Code.Equals(item.Code))))
                {
                    it.Default = NetWorkDefault;
                    if (it.Index != UnSelectedIndex)
                    {
                        UserDataModelCollection.NetWorkModels.Add(it);
                    }
                    this.IsChange = true;
                }
                UserDataModelCollection.LocalModels = normalList;

                return;
            }
            else
            {
                IsChange = true;
                // No saved user layout: start from the defaults, and IsChange makes sure the new
                // user file is written on close.
                this.UserDataModelCollection.LocalModels.AddRange(SystemDataModelCollection.LocalModels.Clone());

                // 用户没有这个UI布局，但是有旧的UI布局
                // 把旧的UI布局 加入到 新布局的networkModel
                if (System.IO.File.Exists(oldUserFilePath))
                {
                    List<QuoteBarDataModel> oldUserConfig = LoadedOldConfig();
                    if (oldUserConfig.Any())
                    {
                        // Migration: all defaults start unselected, then each old entry gives its
                        // position to the matching default or, without a match, is added to
                        // NetWorkModels.
                        UserDataModelCollection.LocalModels.ForEach(it => it.Index = UnSelectedIndex);
                        foreach (var oldItem in oldUserConfig)
                        {
                            var result = UserDataModelCollection.LocalModels.FirstOrDefault(it => it.Market.Equals(oldItem.Market) && it.Code.Equals(oldItem.Code));
                            if(result != null)
                            {
                                result.Index = oldItem.Index;
                            }
                            else
                            {
                                UserDataModelCollection.NetWorkModels.Add(oldItem);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 加载旧的xml
        /// </summary>
        /// <returns></returns>
        private List<QuoteBarDataModel> LoadedOldConfig()
        {
            List<QuoteBarDataModel> models = new List<QuoteBarDataModel>();
            try
            {
                XmlDocument configDoc = new XmlDocument();
                configDoc.Load(oldUserFilePath);
                // Element A carries the entry count in attribute acount, and elements A1 to An
                // each carry market, code and name; element Ai yields an item with Index i.
                string acount = configDoc.GetElementsByTagName("A")[0].Attributes["acount"].Value;

                //解析出索引指数指数的配置项
                for (int i = 1; i <= Convert.ToInt16(acount); i++)
                {
                    XmlNodeList aCodes = configDoc.GetElementsByTagName("A" + i.ToString());
                    string market = aCodes[0].Attributes["market"].Value;
                    string code = aCodes[0].Attributes["code"].Value;
                    string name = aCodes[0].Attributes["name"].Value;
                    models.Add(new QuoteBarDataModel { Name = name, Code = code, Market = market, Default = NetWorkDefault, Index = i, FullName = "" });
                }
                // The file is deleted only after every entry parsed, so a failure leaves it in
                // place for the next start.
                System.IO.File.Delete(oldUserFilePath);
            }
            catch (Exception e)
            {
                // Any failure, including a missing element or attribute, discards entries already
                // read and returns an empty list, which the constructor treats as nothing to
                // migrate.
                models = new List<QuoteBarDataModel>();
                Logger.Error(nameof(LoadedOldConfig) + " Error " + e.ToString(), true);
                TraceIDControl.Instance.AddTraceID(nameof(StatusXmlManager), 10000699, "LoadedOldConfig",
                    "IndexConfig.xml load failed", e.Message.ToString());
            }
            return models;
        }

        public void Write()
        {
            // Writes the user collection, not the editing cache, so SaveCollection must run first
            // for edits to be saved.
            this.Serializer<DataModelCollection>(this.UserDataModelCollection);
        }
        private T Desrialize<T>(string filePath) where T : class
        {
            // Yields null for an empty path, a missing file, or any deserialization error, which
            // is logged.
            if (string.IsNullOrEmpty(filePath) || !System.IO.File.Exists(filePath)) return default(T);
            try
            {
                using (XmlReader reader = XmlReader.Create(filePath))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    return serializer.Deserialize(reader) as T;
                };
            }
            catch (Exception e)
            {
                Logger.Error(nameof(Desrialize) + " Error " + e.ToString(), true);
                return default(T);
            }
        }

        /// <summary>
        /// Clears both cache lists and refills LocalModels from the defaults; if the cache field is
        /// still null, the catch leaves a new empty collection instead.
        /// </summary>
        public void ResetCacheCollection()
        {
            try
            {
                _cacheDataModelCollection.NetWorkModels.Clear();
                _cacheDataModelCollection.LocalModels.Clear();
                _cacheDataModelCollection.LocalModels.AddRange(SystemDataModelCollection.LocalModels.Clone());
            }
            catch
            {
                _cacheDataModelCollection = new DataModelCollection();
            }
        }
        /// <summary>
        /// Commits the editing copy by assigning Clone results of its lists to the user collection;
        /// Write or the close handler then persists them.
        /// </summary>
        public void SaveCollection()
        {
            UserDataModelCollection.LocalModels = cacheDataModelCollection.LocalModels.Clone();
            UserDataModelCollection.NetWorkModels = cacheDataModelCollection.NetWorkModels.Clone();
        }

        private void Serializer<T>(T obj)
        {

            try
            {
                // Always writes to userFilePath whatever T is; StreamWriter creates or overwrites
                // the file.
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(userFilePath))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    serializer.Serialize(sw, obj);
                }
            }
            catch (Exception ex)
            {
                Weldalio.Core.Protocols.Logger.Error("StatusXmlManager:" + ex.Message + " " + ex.StackTrace, true);
                // On failure the user file is deleted, so the next start finds no user file and
                // rebuilds from the defaults.
                WeldalioFileHelper.Delete(userFilePath);
            }
        }
    }

    /// <summary>
    /// Root object for both XML files; element names come from the XmlArray attributes.
    /// </summary>
    public class DataModelCollection
    {
        [XmlArray("LocalQuoteBarData")]
        public List<QuoteBarDataModel> LocalModels { get; set; }
        [XmlArray("NetWorkQuoteBarData")]
        public List<QuoteBarDataModel> NetWorkModels { get; set; }

        /// <summary>
        /// Lists start empty, so a file lacking either array still gives non-null lists after
        /// deserialization.
        /// </summary>
        public DataModelCollection()
        {
            LocalModels = new List<QuoteBarDataModel>();
            NetWorkModels = new List<QuoteBarDataModel>();
        }
    }
}
