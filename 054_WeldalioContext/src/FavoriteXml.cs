/*
 * Keeps two per-user maps from security codes to mark indexes, a number set and a color set, in an
 * XML file under the application folder, and syncs each set with cloud storage as a separate file.
 * Setters change the in-memory maps and raise dirty flags under one lock. Save writes the XML and,
 * for each dirty set, queues an upload tagged with the known version. Downloads come from the
 * constructor, Load and a five-minute poll; their results are posted to the WPF dispatcher, merged
 * into the maps, written back and announced through UpdateFromCloudHandler. The XML document and
 * its path are built once and cached.
 */
using Weldalio.UI;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using System.Xml;

namespace Weldalio.Context
{
    internal sealed class FavoriteXml
    {
        private static FavoriteXml instance;
        /// <summary>
        /// Creates the single instance on first call. The constructor then reads the file or queues
        /// a cloud request and may start polling, so the first call does I/O.
        /// </summary>
        public static FavoriteXml Instance()
        {
            if (instance == null)
            {
                instance = new FavoriteXml();
            }
            return instance;
        }

        /// <summary>
        /// Cloud folder set as StorePath on every upload and download task, so both sets share one
        /// remote location and one version counter.
        /// </summary>
        private string store_path = @"\check";
        /// <summary>
        /// Last version taken from the file or reported by the cloud, and sent with every task.
        /// Load treats 0 with entries present as a cue to upload both sets instead of downloading.
        /// </summary>
        private int version = 0;
        /// <summary>
        /// Security code to mark index. A negative index can be held here, but Save skips it and
        /// Load rejects it.
        /// </summary>
        private Dictionary<string, int> m_number_check_self = new Dictionary<string, int>();
        /// <summary>
        /// Same layout for color marks. Save skips negative values here too.
        /// </summary>
        private Dictionary<string, int> m_color_check_self = new Dictionary<string, int>();

        /// <summary>
        /// Set by the Set, Delete and Clear methods and reset at the end of every Save that gets
        /// past its early return. Save(false) returns early while both are false. handle_file uses
        /// them to choose between replacing a set and merging into it.
        /// </summary>
        private bool isNumberChanged = false;
        private bool isColorChanged = false;

        /// <summary>
        /// Guards the maps, flags, version and cached document. Methods that hold it call
        /// get_user_config_doc and get_user_config_path, which lock it again; C# lock is re-entrant
        /// on the same thread, so this nesting does not deadlock.
        /// </summary>
        private object _sync = new object();

        /// <summary>
        /// Stays null unless RunTimer finds sync enabled.
        /// </summary>
        private System.Timers.Timer TimedUpdatesTimer;
        /// <summary>
        /// Passed to Dispatcher.BeginInvoke, which takes a Delegate plus its arguments.
        /// </summary>
        private Action<List<CloudFile>, bool, bool, int> do_ui_action;
        /// <summary>
        /// Raised on the dispatcher thread after cloud data has been merged and saved; MarkManager
        /// relays it as AllMarkChanged.
        /// </summary>
        public static event Action UpdateFromCloudHandler;

        private FavoriteXml()
        {
            // Assigned before any cloud task is queued, so a result handler never finds it null.
            do_ui_action = on_cloud_file_data_done_ui;

            // With no local file there is nothing to upload, so only the cloud version is fetched;
            // periodic polling starts either way.
            if (File.Exists(get_user_config_path()) == false)
            {
                UpdateLastVersion();
            }
            else
            {
                Load();
            }
            RunTimer();

            _timer = new System.Threading.Timer(on_timer);
        }

        System.Threading.Timer _timer;
        /// <summary>
        /// Callback of _timer: a plain Save, which does nothing unless a set is dirty.
        /// </summary>
        private void on_timer(object state)
        {
            Save();
        }

        /// <summary>
        /// Writes and uploads only when a set has changed since the last Save.
        /// </summary>
        public void Save()
        {
            Save(false);
        }

        /// <summary>
        /// force is used after a cloud merge, where the maps have changed but the dirty flags may
        /// be false, so the file is rewritten anyway. The upload step still depends on the flags,
        /// so a forced save uploads only sets that also had local edits.
        /// </summary>
        private void Save(bool force)
        {
            lock (_sync)
            {
                if (force == false && isNumberChanged == false && isColorChanged == false)
                {
                    return;
                }

                // doc is the cached notes_xml, which is why new nodes below are created with
                // notes_xml: an XmlDocument only accepts nodes it created itself.
                var doc = get_user_config_doc();
                if (doc != null)
                {
                    var favorite_attribute = doc.SelectSingleNode("/weldalio/favorite_info");
                    // Writes the current version onto favorite_info, adding the attribute when the
                    // file lacks it.
                    var version_att = favorite_attribute.Attributes["version"];
                    if (version_att != null)
                    {
                        version_att.Value = version.ToString();
                    }
                    else
                    {
                        version_att = notes_xml.CreateAttribute("version");
                        version_att.Value = version.ToString();
                        favorite_attribute.Attributes.Append(version_att);
                    }

                    XmlNode check_number = doc.SelectSingleNode("/weldalio/favorite_info/check_number");
                    if (check_number != null)
                    {
                        // RemoveAll drops every child and attribute, so the node is rebuilt from
                        // the map with one <item name="code" value="index"/> per entry. For
                        // example, {"X": 2, "Y": -1} writes only the X item.
                        check_number.RemoveAll();
                        foreach (var item in m_number_check_self)
                        {
                            if (item.Value < 0)
                            {
                                continue;
                            }

                            XmlElement element = notes_xml.CreateElement("item");
                            check_number.AppendChild(element);
                            XmlAttribute attr = notes_xml.CreateAttribute("name");
                            attr.Value = item.Key;
                            element.Attributes.Append(attr);
                            attr = notes_xml.CreateAttribute("value");
                            attr.Value = item.Value.ToString();
                            element.Attributes.Append(attr);
                        }
                    }

                    XmlNode check_color = doc.SelectSingleNode("/weldalio/favorite_info/check_color");
                    if (check_color != null)
                    {
                        check_color.RemoveAll();
                        foreach (var item in m_color_check_self)
                        {
                            if (item.Value < 0)
                            {
                                continue;
                            }

                            XmlElement element = notes_xml.CreateElement("item");
                            check_color.AppendChild(element);
                            XmlAttribute attr = notes_xml.CreateAttribute("name");
                            attr.Value = item.Key;
                            element.Attributes.Append(attr);
                            attr = notes_xml.CreateAttribute("value");
                            attr.Value = item.Value.ToString();
                            element.Attributes.Append(attr);
                        }
                    }

                    // Written before any upload is queued, so the local copy is current whatever
                    // the cloud task does.
                    WeldalioFileHelper.XmlSave(doc, get_user_config_path());

                    // Each dirty set is uploaded as its own file named "number" or "color",
                    // carrying the OuterXml of its node, e.g. <check_number><item name="X"
                    // value="2" /></check_number>; handle_file parses this same form. The outcome
                    // arrives in on_cloud_file_data_handler.
                    if (isColorChanged || isNumberChanged)
                    {
                        CloudFileTask cft = new CloudFileTask(version);
                        cft.StorePath = store_path;
                        cft.ResultHandler = on_cloud_file_data_handler;

                        if (check_number != null && isNumberChanged)
                        {
                            CloudFile file = new CloudFile();
                            file.FileName = "number";
                            file.FileContent = check_number.OuterXml;
                            cft.Files.Add(file);
                        }

                        if (check_color != null && isColorChanged)
                        {
                            CloudFile file = new CloudFile();
                            file.FileName = "color";
                            file.FileContent = check_color.OuterXml;
                            cft.Files.Add(file);
                        }

                        // When CloudStorage is null nothing is queued, yet the flags below are
                        // still reset.
                        UserGeneratedContentHelper.CloudStorage?.AddTask(cft);
                    }
                }

                isNumberChanged = false;
                isColorChanged = false;
            }
        }

        /// <summary>
        /// Fills the maps from the file without overwriting keys already present, so the first item
        /// for a repeated name wins; non-numeric or negative values are dropped. It then either
        /// uploads both sets or asks the cloud for its version.
        /// </summary>
        private void Load()
        {
            lock (_sync)
            {
                var doc = get_user_config_doc();
                if (doc != null)
                {
                    // An unparsable value sets version to 0, because TryParse writes 0 to its out
                    // argument on failure. A missing attribute leaves version unchanged.
                    var version_att = doc.SelectSingleNode("/weldalio/favorite_info").Attributes["version"];
                    if (version_att != null)
                    {
                        int.TryParse(version_att.Value, out version);
                    }

                    XmlNode check_number = doc.SelectSingleNode("/weldalio/favorite_info/check_number");
                    if (check_number != null)
                    {
                        foreach (XmlNode node in check_number.ChildNodes)
                        {
                            string name = node.Attributes["name"].Value;
                            string value = node.Attributes["value"].Value;
                            if (!m_number_check_self.ContainsKey(name))
                            {
                                int num = 0;
                                if (int.TryParse(value, out num) && num >= 0)
                                {
                                    m_number_check_self.Add(name, num);
                                }
                            }
                        }
                    }

                    XmlNode check_color = doc.SelectSingleNode("/weldalio/favorite_info/check_color");
                    if (check_color != null)
                    {
                        foreach (XmlNode node in check_color.ChildNodes)
                        {
                            string name = node.Attributes["name"].Value;
                            string value = node.Attributes["value"].Value;
                            if (!m_color_check_self.ContainsKey(name))
                            {
                                int num = 0;
                                if (int.TryParse(value, out num) && num >= 0)
                                {
                                    m_color_check_self.Add(name, num);
                                }
                            }
                        }
                    }

                    // Version 0 with entries present pushes both local sets instead of
                    // downloading. An empty file, or any nonzero version, only requests the cloud
                    // version.
                    if (version == 0)
                    {
                        if (m_color_check_self.Count > 0 || m_number_check_self.Count > 0)
                        {
                            CloudFileTask cft = new CloudFileTask(version);
                            cft.StorePath = store_path;
                            cft.ResultHandler = on_cloud_file_data_handler;
                            
                            // Both nodes are sent whenever they exist, so a file with only color
                            // entries still uploads an empty check_number node.
                            if (check_number != null)
                            {
                                CloudFile file = new CloudFile();
                                file.FileName = "number";
                                file.FileContent = check_number.OuterXml;
                                cft.Files.Add(file);
                            }
                            
                            if (check_color != null)
                            {
                                CloudFile file = new CloudFile();
                                file.FileName = "color";
                                file.FileContent = check_color.OuterXml;
                                cft.Files.Add(file);
                            }

                            UserGeneratedContentHelper.CloudStorage?.AddTask(cft);
                        }
                        else
                        {
                            UpdateLastVersion();
                        }
                    }
                    else
                    {
                        UpdateLastVersion();
                    }
                }
            }
        }

        /// <summary>
        /// Starts the five-minute poll (5 * 60 * 1000 = 300000 ms) only when the mark manager
        /// reports sync enabled. A null context, a missing interface or a false setting leaves
        /// polling off, and the null check on the timer keeps a second call from creating another
        /// timer.
        /// </summary>
        private void RunTimer()
        {
            bool? sync = UserGeneratedContentHelper.WeldalioContext?.GetInterface<IMarkManager>()?.SyncEnabled;
            if (sync != null && sync.Value && TimedUpdatesTimer == null)
            {
                TimedUpdatesTimer = new System.Timers.Timer();
                TimedUpdatesTimer.Interval = 5 * 60 * 1000;
                TimedUpdatesTimer.Elapsed += HandleTimedUpdate;
                TimedUpdatesTimer.Start();
            }
        }

        /// <summary>
        /// Elapsed runs on a thread-pool thread. Stopping first keeps ticks from overlapping while
        /// the request is queued, and restarting makes the next tick come five minutes after this
        /// one.
        /// </summary>
        private void HandleTimedUpdate(object obj, EventArgs e)
        {
            TimedUpdatesTimer.Stop();
            UpdateLastVersion();
            TimedUpdatesTimer.Start();
        }

        /// <summary>
        /// Queues a download (IsUpload = false) that sends the known version. The result reaches
        /// on_cloud_file_data_done_ui, which applies the files only when the cloud version differs.
        /// </summary>
        private void UpdateLastVersion()
        {
            CloudFileTask cft = new CloudFileTask(version);
            cft.IsUpload = false;
            cft.StorePath = store_path;
            cft.ResultHandler = on_cloud_file_data_handler;
            UserGeneratedContentHelper.CloudStorage?.AddTask(cft);
        }

        /// <summary>
        /// Result callback for every task. It posts the work to the WPF application dispatcher at
        /// Loaded priority and returns at once, so merging, saving and UpdateFromCloudHandler run
        /// on the UI thread.
        /// </summary>
        private void on_cloud_file_data_handler(List<CloudFile> files, bool isConflict, bool isUpload, int cloud_version)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, do_ui_action, files, isConflict, isUpload, cloud_version);
        }

        /// <summary>
        /// Applies one downloaded file to its map. A set with no local edits is cleared and becomes
        /// the cloud copy; a dirty set takes cloud values for matching keys and keeps its
        /// local-only keys. Example: local {A:1, C:4} that is dirty, plus cloud {A:2, B:3}, gives
        /// {A:2, B:3, C:4}; the same local set when not dirty gives {A:2, B:3}. Files with other
        /// names are ignored.
        /// </summary>
        private void handle_file(CloudFile file)
        {
            if (file.FileName == "number")
            {
                if (!isNumberChanged)
                {
                    m_number_check_self.Clear();
                }
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(file.FileContent);
                foreach (XmlNode node in xmlDocument.SelectSingleNode("/check_number").ChildNodes)
                {
                    string key = node.Attributes["name"].Value;
                    int num;
                    if (int.TryParse(node.Attributes["value"].Value, out num) && num >= 0)
                    {
                        m_number_check_self[key] = num;
                    }
                }
            }
            else if (file.FileName == "color")
            {
                if (!isColorChanged)
                {
                    m_color_check_self.Clear();
                }

                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(file.FileContent);
                foreach (XmlNode node in xmlDocument.SelectSingleNode("/check_color").ChildNodes)
                {
                    string key = node.Attributes["name"].Value;
                    int num;
                    if (int.TryParse(node.Attributes["value"].Value, out num))
                    {
                        m_color_check_self[key] = num;
                    }
                }
            }
        }

        /// <summary>
        /// On a conflict with files, the cloud version and files are taken, merged, saved and
        /// announced; a conflict without files changes nothing. Otherwise only a differing version
        /// is adopted. After a download its files are merged, saved and announced. After an upload
        /// the new version is only recorded in memory and written by the next Save that gets past
        /// its early return.
        /// </summary>
        private void on_cloud_file_data_done_ui(List<CloudFile> files, bool isConflict, bool isUpload, int cloud_version)
        {
            lock (_sync)
            {
                if (isConflict)
                {
                    if (files != null)
                    {
                        version = cloud_version;
                        files.ForEach(file =>
                        {
                            handle_file(file);
                        });
                        // Forced because the flags may be false after a plain replace, yet the
                        // file must be rewritten. Any set that was dirty is uploaded again in its
                        // merged form.
                        Save(true);
                        UpdateFromCloudHandler?.Invoke();
                    }
                }
                else
                {
                    if (version != cloud_version)
                    {
                        version = cloud_version;
                        if (isUpload == false)
                        {
                            files?.ForEach(file =>
                            {
                                handle_file(file);
                            });
                            Save(true);
                            UpdateFromCloudHandler?.Invoke();
                        }
                    }
                }
            }
        }

        private string file_path = null;
        private string dic = null;
        private string get_user_config_path()
        {
            lock (_sync)
            {
                if (file_path != null)
                {
                    return file_path;
                }

                var session = UserGeneratedContentHelper.UserAccount;

                var d = System.AppDomain.CurrentDomain.BaseDirectory;

                dic = Path.Combine(d, "users");
                file_path = Path.Combine(dic, session);
                dic = Path.Combine(file_path, "favorite_info");
                file_path = Path.Combine(dic, "favorite.xml");
                return file_path;
            }
        }

        /// <summary>
        /// Adds or overwrites the index for a code and marks the number set dirty, even when the
        /// value is unchanged. A null or empty code is ignored, and nothing is written until Save.
        /// </summary>
        public void SetNumberCheck(string combine_code, int index)
        {
            if (string.IsNullOrEmpty(combine_code))
            {
                return;
            }

            lock (_sync)
            {
                if (!m_number_check_self.ContainsKey(combine_code))
                {
                    m_number_check_self.Add(combine_code, index);
                }
                else
                {
                    m_number_check_self[combine_code] = index;
                }

                isNumberChanged = true;
            }
        }

        /// <summary>
        /// Same effect as SetNumberCheck; the indexer adds or overwrites in one step.
        /// </summary>
        public void SetColorCheck(string combine_code, int index)
        {
            if (string.IsNullOrEmpty(combine_code))
            {
                return;
            }

            lock (_sync)
            {
                m_color_check_self[combine_code] = index;

                isColorChanged = true;
            }
        }

        /// <summary>
        /// Marks the set dirty only when the code was present, so deleting an unknown code causes
        /// no write or upload. A null code makes Dictionary.Remove throw ArgumentNullException.
        /// </summary>
        public void DeleteNumberCheck(string combine_code)
        {
            lock (_sync)
            {
                if (m_number_check_self.Remove(combine_code))
                {
                    isNumberChanged = true;
                }
            }
        }

        public void DeleteColorCheck(string combine_code)
        {
            lock (_sync)
            {
                if (m_color_check_self.Remove(combine_code))
                {
                    isColorChanged = true;
                }
            }
        }

        /// <summary>
        /// Returns -1 for a null, empty or unknown code, so callers can tell "no mark" from index
        /// 0.
        /// </summary>
        public int GetNumberCheck(string combine_code)
        {
            lock (_sync)
            {
                int index;
                return
                    !string.IsNullOrEmpty(combine_code) &&
                    m_number_check_self.TryGetValue(combine_code, out index) ? index : -1;
            }
        }

        public int GetColorCheck(string combine_code)
        {
            lock (_sync)
            {
                int index;
                return
                    !string.IsNullOrEmpty(combine_code) &&
                    m_color_check_self.TryGetValue(combine_code, out index) ? index : -1;
            }
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while other threads
        /// change the map.
        /// </summary>
        public IReadOnlyDictionary<string, int> GetStocksWithNumberCheck()
        {
            lock (_sync)
            {
                return new Dictionary<string, int>(m_number_check_self);
            }
        }

        public IReadOnlyDictionary<string, int> GetStocksWithColorCheck()
        {
            lock (_sync)
            {
                return new Dictionary<string, int>(m_color_check_self);
            }
        }

        /// <summary>
        /// Clearing sets the changed flag, so Save persists and uploads the cleared state.
        /// </summary>
        public void ClearNumberCheck()
        {
            lock (_sync)
            {
                m_number_check_self.Clear();
                isNumberChanged = true;
            }
        }

        /// <summary>
        /// Same as ClearNumberCheck, for the color set.
        /// </summary>
        public void ClearColorCheck()
        {
            lock (_sync)
            {
                m_color_check_self.Clear();
                isColorChanged = true;
            }
        }

        private XmlDocument notes_xml;
        /// <summary>
        /// Loads the file once and caches the document. If the file is missing or fails to parse, a
        /// fresh skeleton from create_config_doc is returned, and it is written over the unreadable
        /// file.
        /// </summary>
        private XmlDocument get_user_config_doc()
        {
            lock (_sync)
            {
                if (notes_xml != null)
                {
                    return notes_xml;
                }

                if (File.Exists(get_user_config_path()))
                {
                    try
                    {
                        notes_xml = new XmlDocument();
                        notes_xml.Load(get_user_config_path());
                        return notes_xml;
                    }
                    catch (Exception)
                    {
                        notes_xml = null;
                        return create_config_doc();
                    }
                }
                else
                {
                    return create_config_doc();
                }
            }
        }

        /// <summary>
        /// Builds
        /// &lt;weldalio&gt;&lt;favorite_info&gt;&lt;check_number/&gt;&lt;check_color/&gt;&lt;/favorite_info&gt;&lt;/weldalio&gt;,
        /// creates the folder and saves the document. If writing fails, the error is swallowed and
        /// the in-memory document is still cached and returned. An already cached document is
        /// returned unchanged.
        /// </summary>
        private XmlDocument create_config_doc()
        {
            lock (_sync)
            {
                if (notes_xml == null)
                {
                    notes_xml = new XmlDocument();
                    XmlElement root = notes_xml.CreateElement("weldalio");
                    notes_xml.AppendChild(root);
                    XmlElement userCnf = notes_xml.CreateElement("favorite_info");
                    root.AppendChild(userCnf);

                    XmlElement item = notes_xml.CreateElement("check_number");
                    userCnf.AppendChild(item);
                    item = notes_xml.CreateElement("check_color");
                    userCnf.AppendChild(item);

                    try
                    {
                        Directory.CreateDirectory(dic);
                        // File.Create truncates any existing file, and its handle is closed at
                        // once so XmlDocument.Save can open the path.
                        File.Create(get_user_config_path()).Close();
                        notes_xml.Save(get_user_config_path());
                        return notes_xml;
                    }
                    catch (Exception)
                    {
                    }
                }
                return notes_xml;
            }
        }
    }
}
