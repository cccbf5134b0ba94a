/*
 * Keeps two per-account maps from a code string to an integer index, one for number checks and one
 * for color checks. It persists them in an XML file under the application's users folder and keeps
 * them in step with a cloud copy through FileCloud tasks. Setters mark a map dirty, and Save
 * writes the file and uploads only the dirty maps along with the local version number. Downloads
 * are requested at construction and, when enabled, every five minutes. Each task result is posted
 * to the WPF dispatcher, where a differing cloud version is merged in, saved and announced through
 * UpdateFromCloudHandler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;
using Weldalio.Sdk.Util;

namespace Weldalio.Sdk
{
    internal sealed class FavoriteXml : Context<FavoriteXml>
    {
        System.Threading.Timer _timer;
        System.Timers.Timer TimedUpdatesTimer = null;
        /// <summary>
        /// Cloud storage path given to every task this class creates, for both uploads and
        /// downloads.
        /// </summary>
        string store_path = @"\check";

        /// <summary>
        /// Code-to-index map for number checks. Load and handle_file keep only parsed values of
        /// zero or more, and Save writes only entries of zero or more.
        /// </summary>
        Dictionary<string, int> m_number_check_self = new Dictionary<string, int>();
        /// <summary>
        /// Code-to-index map for color checks, of the same shape as the number map; Save writes
        /// only its entries of zero or more.
        /// </summary>
        Dictionary<string, int> m_color_check_self = new Dictionary<string, int>();
        /// <summary>
        /// Version of the data last agreed with the cloud. At 0 the local data counts as never
        /// synced, and Load then uploads instead of downloading. It is sent with every task and
        /// replaced by the cloud version when a result is applied.
        /// </summary>
        int version = 0;
        /// <summary>
        /// Dirty flags set by the Set and Delete methods. They let a non-forced Save write and
        /// upload, choose which maps are uploaded, and keep handle_file from clearing local edits
        /// before a merge. Save clears both.
        /// </summary>
        bool isNumberChanged = false;
        bool isColorChanged = false;
        /// <summary>
        /// Held as a typed delegate so Dispatcher.BeginInvoke can call it with the four result
        /// values as arguments.
        /// </summary>
        Action<List<CloudFile>, bool, bool, int> do_ui_action;

        public FavoriteXml()
        {
            do_ui_action = on_cloud_file_data_done_ui;
            // With a local file, Load decides whether to upload or to ask the cloud for a newer
            // version. Without one, the cloud is asked straight away. The five-minute refresh
            // starts in both cases.
            if (File.Exists(get_user_config_path()))
            {
                Load();
                RunTimer();
            }
            else
            {
                update_last_version();
                RunTimer();
            }
            _timer = new System.Threading.Timer(on_timer);
        }

        public void Save()
        {
            Save(false);
        }

        private void Save(bool force)
        {
            // The lock is re-entrant, so on_cloud_file_data_done_ui can call Save while it already
            // holds _sync.
            lock (_sync)
            {
                // Forced saves come from cloud merges and must write the new version even when
                // there are no local edits.
                if (!force && !isNumberChanged && !isColorChanged)
                {
                    return;
                }
                var doc = get_user_config_doc();
                if (doc != null)
                {
                    // This lookup expects the skeleton paths that create_config_doc builds,
                    // weldalio/favorite_info and its two children.
                    var favorite = doc.SelectSingleNode("/weldalio/favorite_info");
                    var attr = favorite.Attributes["version"];
                    if (attr != null)
                    {
                        attr.Value = this.version.ToString();
                    }
                    else
                    {
                        // get_user_config_doc returns notes_xml itself, so nodes created from
                        // notes_xml belong to doc and can be attached to it.
                        attr = notes_xml.CreateAttribute("version");
                        attr.Value = this.version.ToString();
                        favorite.Attributes.Append(attr);
                    }
                    var number = doc.SelectSingleNode("/weldalio/favorite_info/check_number");
                    if (number != null)
                    {
                        // The children are rebuilt from the map each time, so deleted codes
                        // disappear from the file. For example, the map {A:2, B:-1} writes a
                        // single item with name A and value 2.
                        number.RemoveAll();
                        foreach (var item in m_number_check_self)
                        {
                            if (item.Value >= 0)
                            {
                                var node = notes_xml.CreateElement("item");
                                number.AppendChild(node);
                                var name = notes_xml.CreateAttribute("name");
                                name.Value = item.Key;
                                node.Attributes.Append(name);
                                var value = notes_xml.CreateAttribute("value");
                                value.Value = item.Value.ToString();
                                node.Attributes.Append(value);
                            }
                        }
                    }

                    var color = doc.SelectSingleNode("/weldalio/favorite_info/check_color");
                    if (color != null)
                    {
                        color.RemoveAll();
                        foreach (var item in m_color_check_self)
                        {
                            if (item.Value >= 0)
                            {
                                var node = notes_xml.CreateElement("item");
                                color.AppendChild(node);
                                var name = notes_xml.CreateAttribute("name");
                                name.Value = item.Key;
                                node.Attributes.Append(name);
                                var value = notes_xml.CreateAttribute("value");
                                value.Value = item.Value.ToString();
                                node.Attributes.Append(value);
                            }
                        }
                    }

                    // The file is written before the upload is queued, so it holds the data
                    // whatever the task's outcome.
                    WeldalioFile.XmlSave(doc, get_user_config_path());
                    if (isColorChanged || isNumberChanged)
                    {
                        // The task carries the current version, and its result returns through
                        // on_cloud_file_data_handler. Only the maps flagged dirty are attached,
                        // each as the OuterXml of its element. handle_file later parses that
                        // element as the document root.
                        CoundFileTask task = new CoundFileTask(version);
                        task.StorePaht = store_path;
                        task.result_handler = new on_cloud_file_data_handler(on_cloud_file_data_handler);


                        if (number != null && isNumberChanged)
                        {
                            CloudFile file = new CloudFile();
                            file.file_name = "number";
                            file.file_content = number.OuterXml;
                            task.files.Add(file);
                        }

                        if (color != null && isColorChanged)
                        {
                            CloudFile file = new CloudFile();
                            file.file_name = "color";
                            file.file_content = color.OuterXml;
                            task.files.Add(file);
                        }

                        NewProtocol.FileCloud.AddTask(task);
                    }


                }

                // Reset inside the lock after writing, so edits made by other threads during the
                // save are not lost between the check and the reset.
                isNumberChanged = false;
                isColorChanged = false;
            }

        }

        private void Load()
        {
            lock (_sync)
            {
                var doc = get_user_config_doc();
                if (doc != null)
                {
                    // favorite_info must exist, but the version attribute is optional. A missing
                    // attribute leaves version at 0, and a failed TryParse also sets it to 0.
                    var ver = doc.SelectSingleNode("/weldalio/favorite_info").Attributes["version"];
                    if (ver != null)
                    {
                        int.TryParse(ver.Value, out version);
                    }

                    XmlNode number = doc.SelectSingleNode("/weldalio/favorite_info/check_number");
                    if (number != null)
                    {
                        foreach (XmlNode item in number.ChildNodes)
                        {
                            var key = item.Attributes["name"].Value;
                            var value = item.Attributes["value"].Value;
                            // When a name appears twice, the first entry with a valid value wins.
                            // Unparsable or negative values are skipped.
                            if (!m_number_check_self.ContainsKey(key))
                            {
                                int v = 0;
                                if (int.TryParse(value, out v) && v >= 0)
                                {
                                    m_number_check_self.Add(key, v);
                                }
                            }

                        }

                    }

                    XmlNode color = doc.SelectSingleNode("/weldalio/favorite_info/check_color");
                    if (color != null)
                    {
                        foreach (XmlNode item in color.ChildNodes)
                        {
                            var key = item.Attributes["name"].Value;
                            var value = item.Attributes["value"].Value;
                            if (!m_color_check_self.ContainsKey(key))
                            {
                                int v = 0;
                                if (int.TryParse(value, out v) && v >= 0)
                                {
                                    m_color_check_self.Add(key, v);
                                }
                            }
                        }
                    }

                    // Version 0 with data means the file was never synced, so the local maps are
                    // uploaded as the first cloud copy and no download is requested. Version 0
                    // with empty maps falls through to a download.
                    if (version == 0)
                    {
                        if (m_color_check_self.Count > 0 || m_number_check_self.Count > 0)
                        {
                            //发送至云端
                            CoundFileTask task = new CoundFileTask(version);
                            task.StorePaht = store_path;
                            task.result_handler = new on_cloud_file_data_handler(on_cloud_file_data_handler);
                            if (number != null)
                            {
                                CloudFile file = new CloudFile();
                                file.file_name = "number";
                                file.file_content = number.OuterXml;
                                task.files.Add(file);
                            }
                            if (color != null)
                            {
                                CloudFile file = new CloudFile();
                                file.file_name = "color";
                                file.file_content = color.OuterXml;
                                task.files.Add(file);
                            }
                            NewProtocol.FileCloud.AddTask(task);
                            return;
                        }
                      
                    }

                    // A file with a synced version, or with no data at all, asks the cloud for its
                    // latest copy.
                    update_last_version();
                }

            }

        }

        #region  Timered

        public static event Action UpdateFromCloudHandler;

        /// <summary>
        /// Runs only when the special config flag is on, and that flag defaults to true. The null
        /// check stops repeated calls from adding a second timer. The interval is 5 * 60 * 1000 =
        /// 300000 ms.
        /// </summary>
        private void RunTimer()
        {
            if (Helpers.GetSpecialConfig(Functions.Enable_Start_Sync_Self_Stock_Timer, true))
            {
                if (TimedUpdatesTimer == null)
                {
                    //设置定时器,五分钟更新一次
                    TimedUpdatesTimer = new System.Timers.Timer();
                    TimedUpdatesTimer.Interval = (5 * (60 * 1000));
                    TimedUpdatesTimer.Elapsed += new System.Timers.ElapsedEventHandler(HandleTimedUpdate);
                    TimedUpdatesTimer.Start();
                }
            }
        }

        /// <summary>
        /// Stopping and restarting around the request restarts the five-minute interval from the
        /// moment the download is queued.
        /// </summary>
        private void HandleTimedUpdate(object obj, EventArgs e)
        {
            TimedUpdatesTimer.Stop();

            update_last_version();

            TimedUpdatesTimer.Start();
        }
        #endregion
        /// <summary>
        /// A download request that carries the current version and no files. Its result arrives
        /// through on_cloud_file_data_handler like an upload result.
        /// </summary>
        private void update_last_version()
        {
            CoundFileTask new_task = new CoundFileTask(version);
            new_task.isUpload = false;
            new_task.StorePaht = store_path;
            new_task.result_handler = new on_cloud_file_data_handler(on_cloud_file_data_handler);

            NewProtocol.FileCloud.AddTask(new_task);
        }
        /// <summary>
        /// Posts the task result to the application dispatcher at Loaded priority.
        /// on_cloud_file_data_done_ui then merges it on the UI thread under _sync.
        /// </summary>
        private void on_cloud_file_data_handler(List<CloudFile> files, bool isConflict, bool isUpload, int cloud_version)
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, do_ui_action, files, isConflict, isUpload, cloud_version);
        }

        /// <summary>
        /// Merges one downloaded file into the map named by file_name, and ignores any other name.
        /// If that map has no unsaved edits, it is cleared first so the cloud copy replaces it.
        /// Otherwise cloud values overwrite matching keys and local-only keys remain. For example,
        /// local {A:1, B:2} and cloud {A:3} give {A:3} when clean and {A:3, B:2} when dirty.
        /// </summary>
        private void handle_file(CloudFile file)
        {
            if (file.file_name == "number")
            {
                if (!isNumberChanged)
                {
                    this.m_number_check_self.Clear();
                }

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(file.file_content);
                var number = doc.SelectSingleNode("/check_number");
                var xmlitems = number.ChildNodes;
                foreach (XmlNode item in xmlitems)
                {
                    var key = item.Attributes["name"].Value;
                    var value = item.Attributes["value"].Value;
                    int v = 0;
                    if (int.TryParse(value, out v) && v >= 0)
                    {
                        this.m_number_check_self[key] = v; ;
                    }

                }
            }
            else if (file.file_name == "color")
            {
                if (!isColorChanged)
                {
                    this.m_color_check_self.Clear();
                }

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(file.file_content);
                var color = doc.SelectSingleNode("/check_color");
                var xmlitems = color.ChildNodes;
                foreach (XmlNode item in xmlitems)
                {
                    var key = item.Attributes["name"].Value;
                    var value = item.Attributes["value"].Value;
                    int v = 0;
                    if (int.TryParse(value, out v))
                    {
                        this.m_color_check_self[key] = v;
                    }
                }
            }
        }

        /// <summary>
        /// When there is no conflict, a result whose version equals the local one is ignored.
        /// Otherwise the cloud version is adopted, and for a download the files are merged, saved
        /// and announced. For an upload, only the version is taken. On a conflict, any returned
        /// files are merged and the version adopted whatever it is.
        /// </summary>
        private void on_cloud_file_data_done_ui(List<CloudFile> files, bool isConflict, bool isUpload, int cloud_version)
        {
            lock (_sync)
            {
                if (!isConflict)
                {
                    //本次同步时没有和其他同时间的冲突时，需要和字段本次缓存的其他已解决的冲突的版本号进行比对，如果相同则无需更新
                    if (this.version != cloud_version)
                    {
                        this.version = cloud_version;
                        if (!isUpload)
                        {
                            files?.ForEach((file) =>
                            {
                                this.handle_file(file);
                            });
                            // The save is forced so the new version is written even without local
                            // edits. If a map still had local edits, this Save also uploads the
                            // merged result.
                            Save(true);
                            UpdateFromCloudHandler?.Invoke();
                        }
                    }

                }
                else
                {
                    if (files != null)
                    {
                        this.version = cloud_version;
                        files.ForEach((file) =>
                        {
                            this.handle_file(file);
                        });
                        Save(true);
                        UpdateFromCloudHandler?.Invoke();
                    }

                }
            }
        }

        private string file_path;
        private string dic;
        private string get_user_config_path()
        {
            lock (_sync)
            {
                if (file_path != null)
                {
                    return file_path;
                }
                else
                {
                    file_path = "";
                    var user_name = get_current_user_name();
                    var path = AppDomain.CurrentDomain.BaseDirectory;
                    dic = Path.Combine(path, "users");
                    file_path = Path.Combine(dic, user_name);
                    dic = Path.Combine(file_path, "favorite_info");
                    file_path = Path.Combine(dic, "favorite.xml");
                    return file_path;
                }
            }
        }
        public string get_current_user_name()
        {
            // The account of the current NewProtocol token names the per-user folder.
            return NewProtocol.CurrentToken.Info.Account;
        }
        /// <summary>
        /// Initialized with the other fields before the constructor body runs, so Load and the
        /// timers can already lock on it.
        /// </summary>
        private object _sync = new object();
        /// <summary>
        /// Null or empty codes are ignored. Any index is stored in memory, but Save writes only
        /// entries of zero or more.
        /// </summary>
        public void SetNumberCheck(string combine_code, int index)
        {
            if (string.IsNullOrEmpty(combine_code))
            {
                return;
            }
            lock (_sync)
            {
                if (!this.m_number_check_self.ContainsKey(combine_code))
                {
                    this.m_number_check_self.Add(combine_code, index);
                }
                else
                {
                    this.m_number_check_self[combine_code] = index;
                }
                isNumberChanged = true;
            }
        }
        /// <summary>
        /// Works like SetNumberCheck for the color map: when TryAdd fails the key already exists,
        /// so its value is overwritten.
        /// </summary>
        public void SetColorCheck(string combine_code, int index)
        {
            if (string.IsNullOrEmpty(combine_code))
            {
                return;
            }
            lock (_sync)
            {
                if (!this.m_color_check_self.TryAdd(combine_code, index))
                {
                    this.m_color_check_self[combine_code] = index;
                }
                isColorChanged = true;
            }
        }
        /// <summary>
        /// Marks the map dirty only when the code was present, so deleting an unknown code triggers
        /// no write or upload.
        /// </summary>
        public void DeleteNumberCheck(string combine_code)
        {
            lock (_sync)
            {
                if (m_number_check_self.Remove(combine_code))
                {
                    isNumberChanged = true;
                };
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
        /// Returns -1 when the code is null, empty or has no entry.
        /// </summary>
        public int GetNumberCheck(string combine_code)
        {
            lock (_sync)
            {
                int index;
                if (string.IsNullOrEmpty(combine_code) || !m_number_check_self.TryGetValue(combine_code, out index))
                {
                    return -1;
                }
                return index;
            }
        }

        public int GetColorCheck(string combine_code)
        {
            lock (_sync)
            {
                int index;
                if (string.IsNullOrEmpty(combine_code) || !m_color_check_self.TryGetValue(combine_code, out index))
                {
                    return -1;
                }
                return index;
            }
        }
        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while the live maps
        /// keep changing.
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
        /// Clears only the in-memory map and leaves the dirty flag unchanged.
        /// </summary>
        public void ClearNumberCheck()
        {
            lock (_sync)
            {
                m_number_check_self.Clear();
            }
        }
        public void ClearColorCheck()
        {
            lock (_sync)
            {
                m_color_check_self.Clear();
            }
        }


        private XmlDocument notes_xml;
        /// <summary>
        /// Loads the document once and caches it in notes_xml. A missing or unparsable file is
        /// replaced by the empty skeleton from create_config_doc. The path is resolved before that
        /// call, which also sets dic.
        /// </summary>
        private XmlDocument get_user_config_doc()
        {
            lock (_sync)
            {
                if (notes_xml == null)
                {
                    if (File.Exists(get_user_config_path()))
                    {
                        try
                        {
                            notes_xml = new XmlDocument();
                            notes_xml.Load(get_user_config_path());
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

                return notes_xml;
            }
        }

        /// <summary>
        /// Builds weldalio/favorite_info with empty check_number and check_color children, the
        /// paths Save and Load look up. It then tries to write the skeleton to disk. File errors
        /// are swallowed, so the in-memory document is returned either way.
        /// </summary>
        private XmlDocument create_config_doc()
        {
            lock (_sync)
            {
                if (notes_xml == null)
                {
                    notes_xml = new XmlDocument();
                    var node = notes_xml.CreateElement("weldalio");
                    notes_xml.AppendChild(node);
                    var alerts = notes_xml.CreateElement("favorite_info");
                    node.AppendChild(alerts);
                    var pattern_numbers = notes_xml.CreateElement("check_number");
                    alerts.AppendChild(pattern_numbers);
                    pattern_numbers = notes_xml.CreateElement("check_color");
                    alerts.AppendChild(pattern_numbers);
                    try
                    {
                        Directory.CreateDirectory(dic);
                        File.Create(get_user_config_path()).Close();
                        notes_xml.Save(get_user_config_path());
                    }
                    catch (Exception)
                    {
                    }
                    return notes_xml;
                }

                return notes_xml;
            }
        }

        /// <summary>
        /// Callback of _timer. It runs a non-forced Save, which writes and uploads only when a map
        /// is dirty.
        /// </summary>
        private void on_timer(object state)
        {
            Save();
        }

    }
}
