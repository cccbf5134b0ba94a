/*
 * Keeps each account's sticky notes for securities in one XML document, mirrored to a local
 * notes.xml and synced with cloud storage, and provides the WPF control that shows a single note.
 * Most members assume notes_xml is set, and load_xml is what sets it: it starts a five-minute
 * timer, loads or creates the document, and queues either a full upload or a version check. Edits
 * from save_notes and DeleteNoteSecuritySpareTitle mark a securities node with isChanged, write
 * the file and queue an upload of that node's XML. Cloud results come back through
 * on_cloud_file_data_handler, which hands them to the dispatcher, where on_cloud_file_data_done_ui
 * adopts the cloud version, clears flags or merges nodes, saves and raises self_stock_changed. The
 * document has the shape weldalio/notes[@user, @version]/securities[@security, @Title,
 * @SpareTitle, @isChanged]/item[@tag, @content], and queries are keyed by the current account
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Reflection;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.Sdk;
using Jalsavan.Sdk;

namespace Weldalio.CompositeControl
{
    using Weldalio.UI.Controls;

    /// <summary>
    /// All state is static, so every caller shares one document, one version number and one queue
    /// of pending files; only create_notes_node needs an instance.
    /// </summary>
    public class StickyHelper
    {

        /// <summary>
        /// Null until load_xml runs; after a failed parse it holds an empty document rather than
        /// null.
        /// </summary>
        public static XmlDocument notes_xml = null;
        // cache cloud files before login, files need update to cloud after login
        private static List<CloudFile> wait_files = new List<CloudFile>();
        /// <summary>
        /// Set only after the local file parsed; while false, load_xml reparses the file on every
        /// call whenever it exists, replacing notes_xml.
        /// </summary>
        private static bool isHasLoaded = false;
        /// <summary>
        /// While true, every save to notes.xml is skipped, so the unreadable file on disk is kept
        /// as it is.
        /// </summary>
        private static bool isLoadFailed = false;
        /// <summary>
        /// Version of the current user's notes as last agreed with the cloud; each CloudFileTask is
        /// built with it, and set_nodes_version and check_nodes_version_after_load change it.
        /// </summary>
        private static int node_version = 0;
        /// <summary>
        /// One shared instance: each cloud result clears its codes list and handle_file adds every
        /// downloaded security name, so handlers of self_stock_changed see that result's codes only
        /// until the next result arrives.
        /// </summary>
        private static SelfStockManegerChangedEventArgs args = new SelfStockManegerChangedEventArgs("number");
        /// <summary>
        /// Raised with a null sender after a cloud result has been applied and saved.
        /// </summary>
        public static EventHandler self_stock_changed = null;
        /// <summary>
        /// Cloud store path given to every task built in this class.
        /// </summary>
        protected static string node_storepath = "\\StickyNotes";

        /// <summary>
        /// Ensures the weldalio root exists and appends a new notes element with no user or version
        /// attribute, so queries by user never match it.
        /// </summary>
        private XmlNode create_notes_node()
        {
            XmlNode root_node = notes_xml.SelectSingleNode("/weldalio");
            if (root_node == null)
            {
                root_node = notes_xml.CreateElement("weldalio");
                notes_xml.AppendChild(root_node);
            }

            XmlElement notes_node = notes_xml.CreateElement("notes");
            root_node.AppendChild(notes_node);
            return notes_node;
        }

        /// <summary>
        /// Finds or creates the user's notes node (a new one gets version 0) and returns the
        /// securities node for the security; a node it creates has no attributes, and get_user_node
        /// adds them.
        /// </summary>
        private static XmlNode create_securities_node(string user_name, Weldalio.Core.Security security)
        {
            String notes_query = String.Format("/weldalio/notes[@user='{0}']", user_name);
            XmlNode root_node = notes_xml.SelectSingleNode("/weldalio");
            if (root_node == null)
            {
                root_node = notes_xml.CreateElement("weldalio");
                notes_xml.AppendChild(root_node);
            }

            XmlNode notes_node = notes_xml.SelectSingleNode(notes_query);
            // create the notes node of the user if not exist
            if (notes_node == null)
            {
                notes_node = notes_xml.CreateElement("notes");
                // add user name attribute
                XmlAttribute user_atr = notes_xml.CreateAttribute("user");
                user_atr.Value = user_name;
                notes_node.Attributes.Append(user_atr);

                // add to root node
                root_node.AppendChild(notes_node);

                // add version attribute
                XmlAttribute version_atr = notes_xml.CreateAttribute("version");
                version_atr.Value = "0";
                notes_node.Attributes.Append(version_atr);
            }
            string security_query = String.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}']", user_name, security.ToString());
            XmlNode security_node = notes_xml.SelectSingleNode(security_query);
            // create securities node if not exist for the notes node
            if (security_node == null)
            {
                security_node = notes_xml.CreateElement("securities");
                notes_node.AppendChild(security_node);
            }
            return security_node;
        }

        // get note by security, tag
        public static XmlNode get_note_by_tag(string user_name, string tag, Weldalio.Core.Security security)
        {
            // Returns null when the user, security or tag has no match; with duplicate tags only
            // the first item in document order comes back.
            string note_query = String.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}']/item[@tag='{2}']",
                user_name,
                security.ToString(),
                tag);
            return notes_xml.SelectSingleNode(note_query);
        }

        /// <summary>
        /// Never returns null: a missing securities node is created with an empty Title and
        /// SpareTitle "true", in memory only; nothing here saves the file or marks the node
        /// changed.
        /// </summary>
        public static XmlNode get_user_node(string user_name, Weldalio.Core.Security security)
        {
            string query = String.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}']", user_name, security.ToString());
            XmlNode security_node = notes_xml.SelectSingleNode(query);
            if (security_node == null)
            {
                security_node = create_securities_node(user_name, security);

                // add attributes about security
                XmlAttribute security_atr = notes_xml.CreateAttribute("security");
                security_atr.Value = security.ToString();

                XmlAttribute security_title = notes_xml.CreateAttribute("Title");
                security_title.Value = string.Empty;

                XmlAttribute SpareTitleAtr = notes_xml.CreateAttribute("SpareTitle");
                SpareTitleAtr.Value = "true";
                security_node.Attributes.Append(security_atr);
                security_node.Attributes.Append(security_title);
                security_node.Attributes.Append(SpareTitleAtr);
            }
            return security_node;
        }

        /// <summary>
        /// Reports whether a securities node exists, loading the document first if needed; any
        /// exception, including one from load_xml, yields false. Because get_user_node creates
        /// nodes, a call to GetSecurityContents can make this return true without any note having
        /// been written.
        /// </summary>
        public static bool IsWriteContent(string user_name, Weldalio.Core.Security security)
        {
            try
            {
                if (notes_xml == null)
                {
                    load_xml();
                }
                string query = String.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}']", user_name, security.ToString());
                XmlNode securityNode = notes_xml.SelectSingleNode(query);
                return securityNode != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sets SpareTitle to false, so TryGetTitleAndRecordCount stops reporting the title and
        /// items, then saves and sends or queues the node for upload. With isUpdate false the file
        /// waits in wait_files until update_wait_files runs.
        /// </summary>
        public static void DeleteNoteSecuritySpareTitle(Weldalio.Core.Security security, bool isUpdate = true)
        {
            XmlNode security_node = get_user_node(NewProtocol.CurrentToken.Info.Account, security);
            security_node.Attributes["SpareTitle"].Value = "false";
            try
            {
                // The save happens before isChanged is set below, so the flag reaches disk only
                // with the next save.
                if (!isLoadFailed) notes_xml.Save(get_notes_xml_path());
            }
            catch (Exception) { }
            // Content is taken from OuterXml before isChanged is set, so the uploaded XML carries
            // the node's earlier isChanged value, or none.
            CloudFile file = new CloudFile() { FileName = security_node.Attributes["security"].Value, FileContent = security_node.OuterXml };
            XmlAttribute fileAtr = security_node.Attributes["isChanged"];
            if (fileAtr == null)
            {
                fileAtr = notes_xml.CreateAttribute("isChanged");
                security_node.Attributes.Append(fileAtr);
            }
            // Marks the node as locally edited; handle_file then merges downloaded content into it
            // instead of replacing it, until an upload result sets the flag back to false.
            fileAtr.Value = "true";
            if (isUpdate)
            {
                CloudFileTask task = new CloudFileTask(node_version, CloudStorageUtil.StorageType.Notes) { StorePath = node_storepath, ResultHandler = on_cloud_file_data_handler };
                task.CloudFiles.Add(file);
                NewProtocol.FileCloud.AddTask(task);
            }
            else
            {
                // Held in memory only, with no copy on disk.
                wait_files.Add(file);
            }
        }

        // update wait folders after login
        public static void update_wait_files()
        {
            // One task carries every waiting file; the list is cleared right after, and a task is
            // queued even when the list was empty.
            CloudFileTask task = new CloudFileTask(node_version, CloudStorageUtil.StorageType.Notes) { StorePath = node_storepath, ResultHandler = on_cloud_file_data_handler };
            task.CloudFiles.AddRange(wait_files);
            wait_files.Clear();
            NewProtocol.FileCloud.AddTask(task);
        }

        /// <summary>
        /// The file sits under the entry assembly's folder and is shared by all accounts; accounts
        /// are told apart only by the user attribute inside.
        /// </summary>
        private static string get_notes_xml_path()
        {
            FileInfo info = new FileInfo(Assembly.GetEntryAssembly().Location);
            return Path.Combine(info.DirectoryName, "users\\public\\notes.xml");
        }

        /// <summary>
        /// Created once by RunTimer.
        /// </summary>
        public static System.Timers.Timer TimedUpdatesTimer = null;
        /// <summary>
        /// Callers invoke this before reading; after a successful load, later calls only repeat the
        /// timer and delegate checks.
        /// </summary>
        public static void load_xml()
        {
            // 载入XML后，开发一个计时器，相隔一段时间进行云端更新。
            RunTimer();

            // Set only when null, so an action assigned earlier stays in use.
            if (do_ui_action == null)
            {
                do_ui_action = on_cloud_file_data_done_ui;
            }
            if (File.Exists(get_notes_xml_path()))
            {
                // A document created earlier because the file was missing is replaced here once
                // the file exists and parses.
                if (!isHasLoaded)
                {
                    StickyHelper.notes_xml = new XmlDocument { XmlResolver = null };
                    try { StickyHelper.notes_xml.Load(get_notes_xml_path()); }
                    catch (Exception)//解析有异常
                    {
                        // isHasLoaded stays false and notes_xml stays an empty document, so a
                        // later load_xml parses the file again. Until then nothing saves this
                        // document over the file.
                        isLoadFailed = true;
                        // The cloud result for this request then fills the empty document in
                        // memory.
                        update_latest_version();
                        return;
                    }

                    isLoadFailed = false;
                    // Runs before isHasLoaded is set; it reads the stored version and queues
                    // either a full upload or a version check.
                    StickyHelper.check_nodes_version_after_load();
                    isHasLoaded = true;
                }
            }
            else if (StickyHelper.notes_xml == null)
            {
                // With no local file, a fresh empty document is created once and a download is
                // requested; if notes_xml already exists, nothing is done.
                StickyHelper.notes_xml = new XmlDocument { XmlResolver = null };
                update_latest_version();
            }
        }

        /// <summary>
        /// Stores the version both in node_version and on the current user's notes node, creating
        /// the root and the notes node when missing; a new notes node gets only the user and
        /// version attributes.
        /// </summary>
        protected static void set_nodes_version(int version)
        {
            string userName = NewProtocol.CurrentToken.Info.Account;
            node_version = version;
            string query = String.Format("/weldalio/notes[@user='{0}']", userName);
            XmlNode root_node = notes_xml.SelectSingleNode("/weldalio");
            if (root_node == null)
            {
                root_node = notes_xml.CreateElement("weldalio");
                notes_xml.AppendChild(root_node);
            }

            XmlNode nodes_node = notes_xml.SelectSingleNode(query);

            if (nodes_node != null)
            {
                XmlAttribute version_node = nodes_node.Attributes["version"];
                if (version_node != null)
                {
                    version_node.Value = version.ToString();
                }
                else
                {
                    XmlAttribute version_atr = notes_xml.CreateAttribute("version");
                    version_atr.Value = version.ToString();
                    nodes_node.Attributes.Append(version_atr);
                }
            }
            else
            {
                if (nodes_node == null)
                {
                    nodes_node = notes_xml.CreateElement("notes");

                    // add user name attribute
                    XmlAttribute attribute = notes_xml.CreateAttribute("user");
                    attribute.Value = userName;
                    nodes_node.Attributes.Append(attribute);

                    // add to root node
                    root_node.AppendChild(nodes_node);

                    // add version attribute
                    XmlAttribute version_atr = notes_xml.CreateAttribute("version");
                    version_atr.Value = node_version.ToString();
                    nodes_node.Attributes.Append(version_atr);
                }
            }

        }

        /// <summary>
        /// Invoked on the dispatcher with the result of every cloud task; load_xml points it at
        /// on_cloud_file_data_done_ui.
        /// </summary>
        protected static Action<List<CloudFile>, bool, bool, int> do_ui_action;
        /// <summary>
        /// Applies one cloud result. Without a conflict it acts only when cloud_version differs
        /// from node_version: an upload result clears isChanged on the sent nodes, and a download
        /// result merges each file through handle_file. With a conflict it merges the returned
        /// files whatever the versions are. Either way it adopts cloud_version, saves unless the
        /// load failed, and raises self_stock_changed; a conflict with null files changes nothing.
        /// </summary>
        protected static void on_cloud_file_data_done_ui(List<CloudFile> files, bool isConflict, bool isUpload, int cloud_version)
        {
            string userName = NewProtocol.CurrentToken.Info.Account;
            // Cleared before the early return, so a result that changes nothing still empties the
            // previous result's codes.
            args.codes.Clear();
            // Example: node_version 3 and cloud_version 3 with no conflict returns here; with
            // cloud_version 5 it goes on and sets node_version to 5.
            if (!isConflict && node_version == cloud_version) return;

            if (!isConflict)
            {
                if (node_version != cloud_version)
                {
                    set_nodes_version(cloud_version);

                    if (isUpload)
                    {
                        // set to old
                        if (files != null)
                        {
                            foreach (CloudFile file in files)
                            {
                                // A CloudFile name is the node's security attribute value, which
                                // is how a file is matched back to its node; names with no node
                                // are skipped.
                                string query = String.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}']", userName, file.FileName);
                                XmlNode security_node = notes_xml.SelectSingleNode(query);
                                if (security_node != null)
                                {
                                    XmlAttribute fileAtr = security_node.Attributes["isChanged"];
                                    if (fileAtr != null)
                                    {
                                        // Only an existing flag is reset; a node that never had
                                        // isChanged keeps none.
                                        fileAtr.Value = "false";
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (files != null)
                        {
                            foreach (var file in files)
                            {
                                // Each downloaded file name is added to args.codes inside
                                // handle_file.
                                handle_file(file);
                            }
                        }
                    }
                    // Saved once, after all files are applied; write errors are ignored and leave
                    // only the in-memory document updated.
                    try { if (!isLoadFailed) notes_xml.Save(get_notes_xml_path()); }
                    catch (Exception) { }

                    // notify self stock changed
                    if (self_stock_changed != null)
                    {
                        self_stock_changed(null, args);
                    }
                }
            }
            else
            {
                if (files != null)
                {
                    // The cloud version is adopted before merging, so tasks built afterwards carry
                    // it.
                    set_nodes_version(cloud_version);
                    foreach (var file in files)
                    {
                        handle_file(file);
                    }
                    try { if (!isLoadFailed) notes_xml.Save(get_notes_xml_path()); }
                    catch (Exception) { }

                    // notify self stock changed
                    if (self_stock_changed != null)
                    {
                        self_stock_changed(null, args);
                    }
                }
            }
        }

        /// <summary>
        /// Applies one downloaded securities XML to the current user's node for file.FileName,
        /// creating that node first if needed. A node not marked isChanged is replaced wholesale. A
        /// node marked isChanged keeps its local items, gains only server items with tags it lacks,
        /// and takes server values only for attributes it already has. Any exception is swallowed,
        /// leaving whatever was changed so far.
        /// </summary>
        private static void handle_file(CloudFile file)
        {
            try
            {
                bool isNeedMerge = false;
                string userName = NewProtocol.CurrentToken.Info.Account;
                string query;

                query = String.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}']", userName, file.FileName);
                // Added before parsing, so the name is reported even when the content turns out
                // unusable.
                args.codes.Add(file.FileName);

                // get_user_node creates a missing node, so the null check below passes and a
                // download for an unknown security creates that node locally.
                XmlNode security_node = get_user_node(userName, Weldalio.Core.Security.FromString(file.FileName));
                if (security_node != null)
                {
                    XmlAttribute fileAtr = security_node.Attributes["isChanged"];
                    if (fileAtr != null)
                    {
                        if (fileAtr.Value == "true")
                        {
                            isNeedMerge = true;
                        }
                    }

                    if (!isNeedMerge)
                    {
                        // add node and attributes
                        XmlDocument xml = new XmlDocument { XmlResolver = null };
                        // LoadXml throws on malformed content; the outer catch then ends the work
                        // for this file.
                        xml.LoadXml(file.FileContent);

                        XmlNode nw_security_node = xml.SelectSingleNode("/securities");
                        if (nw_security_node == null)
                        {
                            // A root other than securities leaves the node as get_user_node
                            // returned it.
                            return;
                        }

                        // remove all attributes and nodes
                        security_node.RemoveAll();
                        // attributes
                        foreach (XmlAttribute attribute in nw_security_node.Attributes)
                        {
                            // RemoveAll has dropped the local attributes, so the node ends up with
                            // exactly the set the server file carries, including any isChanged
                            // value that was in the uploaded XML.
                            XmlAttribute atr = notes_xml.CreateAttribute(attribute.Name);
                            atr.Value = attribute.Value;
                            security_node.Attributes.Append(atr);
                        }
                        // nodes
                        foreach (XmlNode child in nw_security_node.ChildNodes)
                        {
                            // Each child becomes an item element built from its tag and content
                            // attributes, whatever its own element name; a child missing either
                            // attribute throws and stops the copy partway.
                            XmlElement item_node = notes_xml.CreateElement("item");
                            XmlAttribute tag_attr = notes_xml.CreateAttribute("tag");
                            tag_attr.Value = child.Attributes["tag"].Value;
                            XmlAttribute content_attr = notes_xml.CreateAttribute("content");
                            content_attr.Value = child.Attributes["content"].Value;
                            item_node.Attributes.Append(tag_attr);
                            item_node.Attributes.Append(content_attr);
                            security_node.AppendChild(item_node);
                        }
                    }
                    else
                    {
                        XmlDocument serverXml = new XmlDocument { XmlResolver = null };
                        serverXml.LoadXml(file.FileContent);
                        XmlNode server_security_node = serverXml.SelectSingleNode("/securities");
                        if (server_security_node == null)
                        {
                            return;
                        }
                        // attributes
                        foreach (XmlAttribute attribute in server_security_node.Attributes)
                        {
                            // Attributes the local node lacks are ignored, so this branch never
                            // adds an attribute.
                            XmlAttribute tmp = security_node.Attributes[attribute.Name];
                            if (tmp != null)
                            {
                                tmp.Value = attribute.Value;
                            }
                        }
                        // notes
                        foreach (XmlNode child in server_security_node.ChildNodes)
                        {
                            XmlAttribute atr = child.Attributes["tag"];
                            if (atr != null)
                            {
                                query = String.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}']/item[@tag='{2}']", userName, file.FileName, atr.Value);
                                // Local items win: an item whose tag already exists is kept even
                                // if the server content differs. Example: local tags A and B with
                                // server tags B and C leave A, the local B, and C from the server.
                                if (notes_xml.SelectSingleNode(query) == null)
                                {
                                    XmlElement node = notes_xml.CreateElement("item");
                                    XmlAttribute tmp_atr = notes_xml.CreateAttribute("tag");
                                    tmp_atr.Value = atr.Value;
                                    XmlAttribute additon_atr = notes_xml.CreateAttribute("content");
                                    additon_atr.Value = child.Attributes["content"].Value;
                                    node.Attributes.Append(tmp_atr);
                                    node.Attributes.Append(additon_atr);
                                    security_node.AppendChild(node);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Reads the stored version for the current user; a missing notes node or attribute leaves
        /// node_version as it was, and a value that fails to parse sets it to 0.
        /// </summary>
        protected static void check_nodes_version_after_load()
        {
            string userName = NewProtocol.CurrentToken.Info.Account;
            string query = String.Format("/weldalio/notes[@user='{0}']", userName);
            XmlNode nodes_node = notes_xml.SelectSingleNode(query);
            if (nodes_node != null)
            {
                XmlAttribute node_attribute = nodes_node.Attributes["version"];
                if (node_attribute != null)
                {
                    Int32.TryParse(node_attribute.Value, out node_version);
                }
            }
            // A version of 0 or less means the local notes were never synced. If the user has
            // securities nodes, they all go up in one task; otherwise, and also with a positive
            // version, only a download is requested.
            if (node_version <= 0)
            {
                query = String.Format("/weldalio/notes[@user='{0}']/securities", userName);
                XmlNodeList security_nodes = notes_xml.SelectNodes(query);
                if (security_nodes.Count > 0)
                {
                    //上传所有节点
                    CloudFileTask task = new CloudFileTask(node_version, CloudStorageUtil.StorageType.Notes) { StorePath = node_storepath, ResultHandler = on_cloud_file_data_handler };
                    foreach (XmlNode node in security_nodes)
                    {
                        // Nodes without a security attribute have no file name and are skipped.
                        if (node.Attributes["security"] != null)
                        {
                            // As in the other upload paths, the snapshot is taken before isChanged
                            // is set.
                            CloudFile file = new CloudFile() { FileName = node.Attributes["security"].Value, FileContent = node.OuterXml };
                            task.CloudFiles.Add(file);
                            XmlAttribute fileAtr = node.Attributes["isChanged"];
                            if (fileAtr == null)
                            {
                                fileAtr = notes_xml.CreateAttribute("isChanged");
                                node.Attributes.Append(fileAtr);
                            }
                            // Flagged so that a download arriving before the upload result merges
                            // into these nodes instead of overwriting them.
                            fileAtr.Value = "true";
                        }
                    }
                    NewProtocol.FileCloud.AddTask(task);
                }
                else
                {
                    update_latest_version();
                }
            }
            else
            {
                update_latest_version();
            }
        }

        /// <summary>
        /// Drops strorePath and posts the other four values to do_ui_action on the application
        /// dispatcher at Loaded priority, so the document is changed on the UI thread; it returns
        /// before the action runs.
        /// </summary>
        protected static void on_cloud_file_data_handler(List<CloudFile> files, bool isConflict, bool isUpload, int cloud_version, string strorePath)
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, do_ui_action, files, isConflict, isUpload, cloud_version);
        }

        /// <summary>
        /// Queues a download-only task carrying the current node_version; its result comes back
        /// through on_cloud_file_data_handler like an upload's.
        /// </summary>
        protected static void update_latest_version()
        {
            CloudFileTask task = new CloudFileTask(node_version, CloudStorageUtil.StorageType.Notes) { IsUpload = false };
            task.StorePath = node_storepath;
            task.ResultHandler = on_cloud_file_data_handler;
            NewProtocol.FileCloud.AddTask(task);
        }

        /// <summary>
        /// Creates and starts the timer only once; later calls do nothing. System.Timers.Timer
        /// raises Elapsed on a thread-pool thread.
        /// </summary>
        public static void RunTimer()
        {
            if (TimedUpdatesTimer == null)
            {
                TimedUpdatesTimer = new System.Timers.Timer();
                // Hook up the Elapsed event for the timer.
                TimedUpdatesTimer.Interval = 300000;//5分钟一次检查
                TimedUpdatesTimer.Elapsed += new System.Timers.ElapsedEventHandler(HandleTimedUpdate);
                TimedUpdatesTimer.Start();
            }
        }
        /// <summary>
        /// 检查更新并停止，重新计时。
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private static void HandleTimedUpdate(object obj, EventArgs e)
        {
            // Stopping and restarting around the request restarts the interval, so the next check
            // comes a full interval after this one; only the task queue and node_version are used
            // on this thread, not notes_xml.
            TimedUpdatesTimer.Stop();

            update_latest_version();

            TimedUpdatesTimer.Start();

        }

        /// <summary>
        /// Loads the document, then reports the Title and item count only for a securities node
        /// whose SpareTitle is "true". Example: a node with three items and SpareTitle "false"
        /// yields an empty title and 0. If the Title attribute is missing, the exception is ignored
        /// and titile keeps the value passed in.
        /// </summary>
        public static int TryGetTitleAndRecordCount(Weldalio.Core.Security security, ref string titile)
        {
            string userName = NewProtocol.CurrentToken.Info.Account;
            load_xml();
            string query = String.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}'][@SpareTitle='true']/item",
                                     userName,
                                     security.ToString());
            string titleNodeQuery = String.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}'][@SpareTitle='true']", userName, security.ToString());
            XmlNode noteTitleNode = notes_xml.SelectSingleNode(titleNodeQuery);
            if (noteTitleNode != null)
            {
                try
                {
                    titile = noteTitleNode.Attributes["Title"].InnerText.ToString();
                }
                catch
                {
                }
            }
            else
            {
                titile = string.Empty;
            }
            XmlNodeList notes_node = notes_xml.SelectNodes(query);
            if (notes_node != null)
            {
                return notes_node.Count;
            }
            return 0;
        }

        /// <summary>The count of the security's notes (TryGetTitleAndRecordCount without its title).</summary>
        public static int TryGetRecordCount(Weldalio.Core.Security security)
        {
            string title = string.Empty;
            return TryGetTitleAndRecordCount(security, ref title);
        }

        // load already right now sticky notes
        public static void load_notes(Weldalio.Core.Security security, DockPanel group_panel, WaterMarkTextBox TxtDescription)
        {
            string userName = NewProtocol.CurrentToken.Info.Account;
            load_xml();

            // The blank note for new text is tagged with the current local time, formatted as
            // shown; save_notes stores that text as the item's tag.
            sticky_note new_sticky = new sticky_note(userName, DateTime.Now.ToString("yyyy年MM月dd日 tt HH:mm:ss"));
            // The blank note offers no delete button.
            new_sticky.delete_button.Visibility = Visibility.Hidden;
            new_sticky.note_box.Focus();
            new_sticky.MinHeight = 180;

            String query = String.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}']/item",
                                 userName,
                                 security.ToString());
            string titleNodeQuery = String.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}']", userName, security.ToString());
            XmlNode noteTitleNode = notes_xml.SelectSingleNode(titleNodeQuery);
            // The Title is shown whatever SpareTitle holds, unlike in TryGetTitleAndRecordCount; a
            // missing attribute is ignored.
            if (noteTitleNode != null)
            {
                try
                {
                    TxtDescription.Text = noteTitleNode.Attributes["Title"].InnerText.ToString();
                }
                catch
                {
                }
            }
            XmlNodeList notes_node = notes_xml.SelectNodes(query);

            // Stored items become disabled notes, which save_notes does not append again. Each
            // note docked to the bottom sits above the ones docked before it, so later items
            // appear higher. An item missing tag or content throws out of this method.
            foreach (XmlNode node in notes_node)
            {
                sticky_note new_note = new sticky_note(userName, node.Attributes["tag"].Value);
                new_note.note_box.IsEnabled = false;
                new_note.note_box.Text = node.Attributes["content"].Value;

                group_panel.Children.Add(new_note);
                DockPanel.SetDock(new_note, Dock.Bottom);
            }

            new_sticky.note_box.Focusable = true;//打开时写便签默认获取焦点
            // Added last and docked at the top, so the editable note sits above the stored ones.
            group_panel.Children.Add(new_sticky);
            DockPanel.SetDock(new_sticky, Dock.Top);
        }

        /// <summary>
        /// Returns the title, the SpareTitle value, and the last item's tag and content; an empty
        /// item comes back when notes_xml is null. get_user_node creates the securities node in
        /// memory if it is absent. Any exception leaves only the fields read so far.
        /// </summary>
        public static StickyNoteItem GetSecurityContents(string UserName, Weldalio.Core.Security _security)
        {
            StickyNoteItem CurNoteItem = new StickyNoteItem();
            try
            {
                if (notes_xml != null)
                {
                    var node = get_user_node(UserName, _security);
                    CurNoteItem.Title = node.Attributes["Title"].InnerText.ToString();
                    CurNoteItem.SpareTitle = node.Attributes["SpareTitle"].InnerText.ToString();
                    if (node.HasChildNodes)
                    {
                        // The last child is the one save_notes appended most recently.
                        CurNoteItem.DateTime = node.ChildNodes[node.ChildNodes.Count - 1].Attributes["tag"].InnerText.ToString();
                        CurNoteItem.Content = node.ChildNodes[node.ChildNodes.Count - 1].Attributes["content"].InnerText.ToString();
                    }
                }
            }
            catch
            {
            }
            return CurNoteItem;
        }
        // save notes which already right now
        public static void save_notes(Weldalio.Core.Security security, string TxtDescription, DockPanel group_panel)
        {
            string userName = NewProtocol.CurrentToken.Info.Account;
            XmlNode security_node = get_user_node(userName, security);
            security_node.Attributes["Title"].Value = TxtDescription;
            security_node.Attributes["SpareTitle"].Value = "true";
            // update or add
            foreach (sticky_note note in group_panel.Children)
            {
                if (note.Visibility == Visibility.Visible)
                {
                    // Enabled, non-empty notes are always appended as new items; no existing item
                    // with the same tag is looked up first.
                    if (note.note_box.IsEnabled && note.note_box.Text != "")
                    {
                        XmlElement item_node = notes_xml.CreateElement("item");

                        XmlAttribute tag_atr = notes_xml.CreateAttribute("tag");
                        tag_atr.Value = note.m_tag_string;
                        XmlAttribute content_atr = notes_xml.CreateAttribute("content");
                        content_atr.Value = note.note_box.Text;

                        item_node.Attributes.Append(tag_atr);
                        item_node.Attributes.Append(content_atr);

                        security_node.AppendChild(item_node);
                    }
                }
                else
                {
                    // Only the first item with that tag is removed; a collapsed note with no
                    // stored item changes nothing.
                    XmlNode node = get_note_by_tag(userName, note.m_tag_string, security);

                    if (node != null)
                    {
                        security_node.RemoveChild(node);
                    }
                }
            }

            CloudFileTask task = new CloudFileTask(node_version, CloudStorageUtil.StorageType.Notes) { StorePath = node_storepath, ResultHandler = on_cloud_file_data_handler };
            // The snapshot is taken before isChanged is set below.
            CloudFile file = new CloudFile() { FileName = security_node.Attributes["security"].Value, FileContent = security_node.OuterXml };
            task.CloudFiles.Add(file);
            XmlAttribute fileAtr = security_node.Attributes["isChanged"];
            if (fileAtr == null)
            {
                fileAtr = notes_xml.CreateAttribute("isChanged");
                security_node.Attributes.Append(fileAtr);
            }
            fileAtr.Value = "true";
            NewProtocol.FileCloud.AddTask(task);
            try
            {
                // Skipped while isLoadFailed is set; write errors are ignored, and the upload is
                // already queued either way.
                if (!isLoadFailed) notes_xml.Save(get_notes_xml_path());
            }
            catch (Exception)
            {
            }
        }


    }
    /// <summary>
    /// One note control: a header row with the tag text and a delete icon, above a wrapping text
    /// box. m_tag_string is both the header text and the item tag used by save_notes.
    /// </summary>
    public class sticky_note : UserControl
    {
        public string m_user_name;
        public string m_tag_string;
        public Label delete_button = new Label { Width = 18.0, Height = 18.0 };
        public TextBlock title_label = new TextBlock();
        public TextBox note_box = new TextBox();
        WeldalioIcon deleimage = new WeldalioIcon("DrawingGroup.Delete");
        public sticky_note(string user_name, string tag_string)
        {
            Margin = new Thickness(1.0);
            m_user_name = user_name;
            m_tag_string = tag_string;

            // With LastChildFill, title_label, added after the delete button, takes the width the
            // button leaves.
            DockPanel tag_panel = new DockPanel { LastChildFill = true };

            tag_panel.Children.Add(delete_button);
            tag_panel.Children.Add(title_label);

            DockPanel.SetDock(title_label, Dock.Left);
            DockPanel.SetDock(delete_button, Dock.Right);

            delete_button.Background = System.Windows.Media.Brushes.Transparent;
            delete_button.Content = deleimage;
            delete_button.MouseDown += new MouseButtonEventHandler(on_delete_button);

            title_label.Text = m_tag_string;
            title_label.Padding = new Thickness(8, 4, 8, 0);

            note_box.AcceptsReturn = true;
            note_box.TextWrapping = TextWrapping.Wrap;
            note_box.SetBackgroundKey(UI.BrushKeys.F1);
            note_box.SetForegroundKey(UI.BrushKeys.Gray8);
            note_box.BorderThickness = ThickNessHelper.zero;
            note_box.Padding = new Thickness(8.0, 4.0, 8.0, 8.0);

            DockPanel dock_panel = new DockPanel();

            dock_panel.Children.Add(tag_panel);
            // As the last child with LastChildFill, note_box fills the remaining height despite
            // its Top dock.
            dock_panel.Children.Add(note_box);
            dock_panel.LastChildFill = true;

            DockPanel.SetDock(tag_panel, Dock.Top);
            DockPanel.SetDock(note_box, Dock.Top);

            // sticky note's content
            Content = dock_panel;

            this.SetBackgroundKey(UI.BrushKeys.F1);

        }

        /// <summary>
        /// Only collapses the control; save_notes later treats a non-visible note as deleted and
        /// removes its stored item.
        /// </summary>
        private void on_delete_button(Object sender, MouseButtonEventArgs e)
        {
            Visibility = Visibility.Collapsed;

        }
    }
}
