/*
 * Keeps per-user sticky notes for securities in a lazily loaded XML document and keeps it in step
 * with cloud storage. The document is saved as users\public\notes.xml beside the entry assembly.
 * The tree runs weldalio, then notes per user with a version, then securities per security with
 * title attributes and an isChanged flag, then item elements holding tag and content. Edits save
 * locally and queue a snapshot of the changed securities element for UpdateWaitFiles to upload.
 * Cloud results are marshalled to the WPF dispatcher and applied by on_cloud_file_data_done_ui,
 * which stores the cloud version and then clears flags or merges content.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Timers;
using System.Windows;
using System.Xml;
using Weldalio.Core;
using Weldalio.Util;

#endregion

namespace Weldalio.Context
{
    internal class StickyNotesXml
    {
        /// <summary>
        /// Snapshots of securities elements queued by the setters; UpdateWaitFiles moves them all
        /// into one cloud task and empties the list.
        /// </summary>
        private static List<CloudFile> wait_files = new List<CloudFile>();

        private static XmlDocument _notes_xml;
        /// <summary>
        /// Set only after notes.xml parses, so the file is parsed at most once. After a failed
        /// parse it stays false, and the next load_xml starts over with a fresh document.
        /// </summary>
        private static bool isHasLoaded = false;
        /// <summary>
        /// While true, every local save is skipped, so a notes.xml that failed to parse is not
        /// overwritten by the empty in-memory document.
        /// </summary>
        private static bool isLoadFailed = false;

        /// <summary>
        /// Version of the current account's notes as last known locally. It is sent with every
        /// cloud task and compared with the version each result reports.
        /// </summary>
        private static int node_version = 0;
        protected static string node_storepath = "\\StickyNotes";

        /// <summary>
        /// Raised with the names of the securities whose content was replaced or merged from the
        /// cloud.
        /// </summary>
        public static event Action<List<string>> SecurityNoteChanged;

        private static XmlDocument notes_xml
        {
            get
            {
                // The first access loads or creates the document; load_xml assigns _notes_xml on
                // every path that returns normally.
                if (_notes_xml == null)
                {
                    load_xml();
                }

                return _notes_xml;
            }
        }

        /// <summary>
        /// Makes sure the weldalio root and this user's notes element exist, giving a new user node
        /// version "0". A newly made securities element has no security attribute; get_user_node
        /// adds it.
        /// </summary>
        private static XmlNode create_securities_node(string userName, string security)
        {
            string user_name_node_path = string.Format("/weldalio/notes[@user='{0}']", userName);
            XmlNode weldalio_node = notes_xml.SelectSingleNode("/weldalio");
            if (weldalio_node == null)
            {
                weldalio_node = notes_xml.CreateElement("weldalio");
                notes_xml.AppendChild(weldalio_node);
            }

            XmlNode user = notes_xml.SelectSingleNode(user_name_node_path);
            if (user == null)
            {
                user = notes_xml.CreateElement("notes");
                XmlAttribute userAttr = notes_xml.CreateAttribute("user");
                userAttr.Value = userName;
                user.Attributes.Append(userAttr);
                weldalio_node.AppendChild(user);

                XmlAttribute versionAttr = notes_xml.CreateAttribute("version");
                versionAttr.Value = "0";
                user.Attributes.Append(versionAttr);

            }

            string secutity_name_node_path = string.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}']",
                                                           userName,
                                                           security.ToString());
            XmlNode securities = notes_xml.SelectSingleNode(secutity_name_node_path);
            if (securities == null)
            {
                securities = notes_xml.CreateElement("securities");
                user.AppendChild(securities);
            }

            return securities;
        }

        /// <summary>
        /// Returns the first item with this tag under the user's securities element, or null when
        /// either is missing; SetStickyNote uses it for deletions.
        /// </summary>
        private static XmlNode get_note_by_tag(string userName, string tag, string security)
        {
            string nodePath = string.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}']/item[@tag='{2}']",
                                            userName,
                                            security.ToString(),
                                            tag);
            return notes_xml.SelectSingleNode(nodePath);
        }

        /// <summary>
        /// Returns the user's securities element, creating it with default title attributes when
        /// absent. Existing elements get an empty TitleColor when they lack one, so callers can
        /// index Attributes["TitleColor"] without a null check.
        /// </summary>
        private static XmlNode get_user_node(string userName, string security)
        {
            string nodePath = string.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}']",
                                            userName,
                                            security.ToString());
            var node = notes_xml.SelectSingleNode(nodePath);
            if (node == null)
            {
                node = create_securities_node(userName, security);
                // Defaults are an empty Title and TitleColor and SpareTitle "true", which
                // QuerySecurityContents reads as a visible title.
                XmlAttribute sAttr = notes_xml.CreateAttribute("security");
                sAttr.Value = security.ToString();
                XmlAttribute tAttr = notes_xml.CreateAttribute("Title");
                tAttr.Value = string.Empty;
                XmlAttribute colAttr = notes_xml.CreateAttribute("TitleColor");
                colAttr.Value = string.Empty;
                XmlAttribute sTAttr = notes_xml.CreateAttribute("SpareTitle");
                sTAttr.Value = "true";
                node.Attributes.Append(sAttr);
                node.Attributes.Append(tAttr);
                node.Attributes.Append(colAttr);
                node.Attributes.Append(sTAttr);
            }

            if (node.Attributes.GetNamedItem("TitleColor") == null)
            {
                XmlAttribute colAttr = notes_xml.CreateAttribute("TitleColor");
                colAttr.Value = string.Empty;
                node.Attributes.Append(colAttr);
            }

            return node;
        }

        /// <summary>
        /// Checks only that the securities element exists; any exception reports false.
        /// </summary>
        public static bool IsNotesExist(string userName, string security)
        {
            try
            {
                string nodePath = string.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}']",
                                                userName,
                                                security.ToString());
                return notes_xml.SelectSingleNode(nodePath) != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Updates the title attributes of one security, creating its element if needed, then saves
        /// locally and queues an upload snapshot. TitleColor is kept when the argument is empty.
        /// Every exception is swallowed.
        /// </summary>
        public static void SetStickyNoteTitle(string userName, string security, string title, bool titleVisible, string titleColor="")
        {
            try
            {
                // Unlike reading notes_xml, this runs load_xml on every call, which re-checks the
                // sync timer; once the file has loaded it is not parsed again.
                load_xml();
                var user_node = get_user_node(userName, security);
                user_node.Attributes["Title"].Value = title;
                user_node.Attributes["SpareTitle"].Value = titleVisible ? "true" : "false";

                if (!string.IsNullOrEmpty(titleColor))
                {
                    user_node.Attributes["TitleColor"].Value = titleColor;
                }

                // The save happens before isChanged is set below, so that flag reaches disk only
                // with a later save.
                if (!isLoadFailed) notes_xml.Save(get_notes_xml_path());

                CloudFile file = new CloudFile();
                file.FileName = user_node.Attributes["security"].Value;
                // The snapshot is taken before isChanged is marked, so the uploaded XML carries
                // the flag only if it was already present.
                file.FileContent = user_node.OuterXml;

                XmlAttribute updateAttr = user_node.Attributes["isChanged"];
                if (updateAttr == null)
                {
                    updateAttr = notes_xml.CreateAttribute("isChanged");
                    user_node.Attributes.Append(updateAttr);
                }

                // Marks local edits not yet confirmed by the cloud. handle_file treats such a node
                // as a conflict, and on_cloud_file_data_done_ui resets the flag to "false" after
                // an upload.
                updateAttr.Value = "true";

                wait_files.Add(file);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Sends every queued snapshot as one task tagged with the current node_version; results
        /// come back through on_cloud_file_data_handler.
        /// </summary>
        public  static void UpdateWaitFiles()
        { 
            CloudFileTask task = new CloudFileTask(node_version);
            task.StorePath = node_storepath;
            task.ResultHandler = on_cloud_file_data_handler;

            task.Files.AddRange(wait_files);
            wait_files.Clear();

            Weldalio.Context.UserGeneratedContentHelper.CloudStorage?.AddTask(task);
        }

        /// <summary>
        /// Upserts notes by tag, then deletes by tag, for one security, then queues a snapshot,
        /// flags the node and saves. Example: two notes tagged "t1" in toAdd append one item for
        /// the first, and the second overwrites its content, so the last one wins. A tag in both
        /// lists ends up deleted, because deletions run after additions.
        /// </summary>
        public static void SetStickyNote(string userName, string security, IReadOnlyList<StickyNote> toAdd, IReadOnlyList<string> toDelete)
        {
            if (_notes_xml == null)
            {
                load_xml();
            }

            // Everything up to the local save runs outside any try, so exceptions from the edits
            // reach the caller.
            XmlNode securityNode = get_user_node(userName, security);
            foreach (var sticky in toAdd)
            {
                var timestamp = sticky.TimeStamp;

                bool isUpdated = false;

                // Scans element children named item and matches tag against the note's TimeStamp;
                // the first match is updated and the scan stops.
                foreach (var child in securityNode.ChildNodes)
                {
                    if (((XmlNode) child).NodeType == XmlNodeType.Element && ((XmlNode) child).Name == "item")
                    {
                        XmlAttribute timestampAttr = ((XmlNode) child).Attributes["tag"];
                        if (timestampAttr != null && timestampAttr.Value == timestamp)
                        {
                            XmlAttribute contentAttr = ((XmlNode) child).Attributes["content"];
                            if (contentAttr != null)
                            {
                                contentAttr.Value = sticky.Content;
                            }
                            else
                            {
                                XmlAttribute newAttr = notes_xml.CreateAttribute("content");
                                newAttr.Value = sticky.Content;
                                ((XmlNode) child).Attributes.Append(newAttr);
                            }

                            isUpdated = true;
                            break;
                        }
                    }
                }

                if (!isUpdated)
                {
                    // With no matching tag, a new item is appended.
                    XmlElement element = notes_xml.CreateElement("item");
                    XmlAttribute timestampAttr = notes_xml.CreateAttribute("tag");
                    timestampAttr.Value = timestamp;
                    XmlAttribute contentAttr = notes_xml.CreateAttribute("content");
                    contentAttr.Value = sticky.Content;
                    element.Attributes.Append(timestampAttr);
                    element.Attributes.Append(contentAttr);
                    securityNode.AppendChild(element);
                }
            }

            foreach (var deletedTimestamp in toDelete)
            {
                // Only items under this user's securities element are found; unknown tags are
                // ignored.
                XmlNode item = get_note_by_tag(userName, deletedTimestamp, security);
                if (item != null)
                {
                    securityNode.RemoveChild(item);
                }
            }

            // FileName is the security attribute, which on_cloud_file_data_done_ui and handle_file
            // use to find the element again. The snapshot is taken before isChanged is set.
            CloudFile file = new CloudFile();
            file.FileName = securityNode.Attributes["security"].Value;
            file.FileContent = securityNode.OuterXml;

            wait_files.Add(file);

            XmlAttribute changeAttr = securityNode.Attributes["isChanged"];
            if (changeAttr == null)
            {
                changeAttr = notes_xml.CreateAttribute("isChanged");
                securityNode.Attributes.Append(changeAttr);
            }

            changeAttr.Value = "true";

            try
            {
                //save file to local
                if (!isLoadFailed) notes_xml.Save(get_notes_xml_path());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Both paths are fixed relative to the entry assembly's folder; users are told apart only
        /// by the notes element's user attribute.
        /// </summary>
        private static string get_notes_directory_path()
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "users\\public");
        }

        private static string get_notes_xml_path()
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "users\\public\\notes.xml");
        }

        /// <summary>
        /// Starts the sync timer if enabled and wires the dispatcher callback. It then ensures the
        /// folder exists and either parses notes.xml once or, with no file, starts from an empty
        /// document. A failed parse or a missing file requests the latest cloud content; a
        /// successful parse hands over to check_nodes_version_after_load.
        /// </summary>
        private static void load_xml()
        {
            RunTimer();
            // This must be set before any cloud task is queued below, because
            // on_cloud_file_data_handler passes it to the dispatcher.
            if (do_ui_action == null)
            {
                do_ui_action = on_cloud_file_data_done_ui;
            }

            string path = get_notes_directory_path();
            if (!System.IO.Directory.Exists(path))
            {
                WeldalioDirectory.CreateDirectory(path);
            }

            if (System.IO.File.Exists(get_notes_xml_path()))
            {
                if (!isHasLoaded)
                {
                    _notes_xml = new XmlDocument();
                    try
                    {
                        _notes_xml.Load(get_notes_xml_path());
                    }
                    catch (Exception ex)
                    {
                        // The document stays empty and local saves are disabled; the cloud copy is
                        // requested so its results can fill the document.
                        isLoadFailed = true;
                        update_latest_version();
                        return;
                    }

                    isLoadFailed = false;
                    check_nodes_version_after_load();

                    isHasLoaded = true;
                }
            }
            else
            {
                // With no file on disk, the empty document is created only once; the file first
                // appears when something saves it.
                if (_notes_xml == null)
                {
                    _notes_xml = new XmlDocument();
                    update_latest_version();
                }
            }
        }

        #region cloud file process function

        /// <summary>
        /// Dispatcher target for cloud results; the first load_xml sets it to
        /// on_cloud_file_data_done_ui.
        /// </summary>
        protected static Action<List<CloudFile>, bool, bool, int> do_ui_action;

        /// <summary>
        /// Records a version both in node_version and on the notes element, creating the weldalio
        /// root or the notes element when absent. It uses UserGeneratedContentHelper.UserAccount
        /// rather than an argument, so versions land on the signed-in account.
        /// </summary>
        protected static void set_nodes_version(int version)
        {
            string userName = UserGeneratedContentHelper.UserAccount;
            node_version = version;

            string user_name_node_path = string.Format("/weldalio/notes[@user='{0}']", userName);
            XmlNode weldalio_node = notes_xml.SelectSingleNode("/weldalio");
            if (weldalio_node == null)
            {
                weldalio_node = notes_xml.CreateElement("weldalio");
                notes_xml.AppendChild(weldalio_node);
            }

            XmlNode user_node = notes_xml.SelectSingleNode(user_name_node_path);
            if (user_node != null)
            {
                XmlAttribute versionAttr = user_node.Attributes["version"];
                if (versionAttr != null)
                {
                    versionAttr.Value = version.ToString();
                    return;
                }
                else
                {
                    versionAttr = notes_xml.CreateAttribute("version");
                    versionAttr.Value = version.ToString();
                    user_node.Attributes.Append(versionAttr);
                    return;
                }
            }
            else
            {
                if (user_node == null)
                {
                    user_node = notes_xml.CreateElement("notes");
                    XmlAttribute userAttr = notes_xml.CreateAttribute("user");
                    userAttr.Value = userName;
                    user_node.Attributes.Append(userAttr);
                    weldalio_node.AppendChild(user_node);

                    XmlAttribute versionAttr = notes_xml.CreateAttribute("version");
                    versionAttr.Value = node_version.ToString();
                    user_node.Attributes.Append(versionAttr);

                }

            }

        }

        /// <summary>
        /// Applies a cloud result on the UI thread. Without a conflict, nothing happens unless
        /// cloud_version differs from node_version. Then an upload clears isChanged on each
        /// uploaded security, while a download merges each file through handle_file and notifies. A
        /// conflict merges the files regardless of version. Example: local version 3 and a download
        /// reporting 5 with file A stores 5, replaces A unless A is flagged, saves and raises
        /// SecurityNoteChanged with A.
        /// </summary>
        protected static void on_cloud_file_data_done_ui(
            List<CloudFile> files,
            bool isConflict,
            bool isUpload,
            int cloud_version)
        {
            string userName = UserGeneratedContentHelper.UserAccount;
            if (!isConflict)
            {
                // Equal versions leave the document, the isChanged flags and the file on disk
                // untouched.
                if (node_version != cloud_version)
                {
                    set_nodes_version(cloud_version);
                    if (isUpload)
                    {
                        if (files != null)
                        {
                            foreach (CloudFile file in files)
                            {
                                string nodePath = string.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}']",
                                                                userName,
                                                                file.FileName);
                                var node = notes_xml.SelectSingleNode(nodePath);
                                if (node != null)
                                {
                                    XmlAttribute attribute = node.Attributes["isChanged"];
                                    if (attribute != null)
                                    {
                                        // With the flag cleared, later downloads replace this node
                                        // instead of merging into it.
                                        attribute.Value = "false";
                                    }
                                }
                            }
                        }


                    }
                    else
                    {
                        if (files != null && files.Count > 0)
                        {
                            files.ForEach(file => handle_file(file));
                            SecurityNoteChanged?.Invoke(files.Select(file => file.FileName).ToList());
                        }

                    }
                    // Saved through WeldalioFileHelper.XmlSave here, unlike the direct Save in the
                    // setters; this save is still skipped after a failed parse.
                    if (!isLoadFailed) WeldalioFileHelper.XmlSave(notes_xml, get_notes_xml_path());
                }
            }
            else
            {
                if (files != null)
                {
                    set_nodes_version(cloud_version);
                    foreach (CloudFile file in files)
                    {
                        handle_file(file);
                    }

                    if (!isLoadFailed) WeldalioFileHelper.XmlSave(notes_xml, get_notes_xml_path());
                    // This event is raised even when files is empty, unlike the non-conflict
                    // download branch, which needs at least one file.
                    SecurityNoteChanged?.Invoke(files.Select(file => file.FileName).ToList());
                }
            }
        }

        /// <summary>
        /// Applies one cloud snapshot to the current account's securities element of that name. A
        /// node whose isChanged is "true" is merged so local edits survive; any other node is
        /// rebuilt from the cloud copy. Every exception, including one from unparsable content, is
        /// swallowed.
        /// </summary>
        private static void handle_file(CloudFile file)
        {
            try
            {
                bool conflict = false;

                string userName = UserGeneratedContentHelper.UserAccount;
                string nodePath = string.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}']",
                                                userName,
                                                file.FileName);
                // get_user_node creates a missing element, so node is never null here, and a
                // first-seen security is added with default attributes before being overwritten.
                var node = get_user_node(userName, file.FileName);
                if (node != null)
                {
                    XmlAttribute isChanged = node.Attributes["isChanged"];
                    if (isChanged != null && isChanged.Value == "true")
                    {
                        conflict = true;
                    }

                    if (!conflict)
                    {
                        XmlDocument doc = new XmlDocument();
                        // A null XmlResolver keeps the parser from resolving external resources
                        // referenced by the downloaded content.
                        doc.XmlResolver = null;
                        doc.LoadXml(file.FileContent);
                        XmlNode securities = doc.SelectSingleNode("/securities");
                        if (securities == null)
                        {
                            // Content without a root securities element leaves the node as it is.
                            return;
                        }

                        // RemoveAll drops both attributes and children, so the node ends with
                        // exactly the cloud copy's attributes, including any isChanged it carried,
                        // and its items.
                        node.RemoveAll();

                        foreach (var attr in securities.Attributes)
                        {
                            XmlAttribute attribute = (attr as XmlAttribute);
                            XmlAttribute newAttr = notes_xml.CreateAttribute(attribute.Name);
                            newAttr.Value = attribute.Value;
                            node.Attributes.Append(newAttr);
                        }

                        // Each child is copied from its tag and content attributes; a child
                        // lacking either throws, and the outer catch swallows it.
                        foreach (XmlNode item in securities.ChildNodes)
                        {
                            XmlElement element = notes_xml.CreateElement("item");
                            XmlAttribute timestampAttr = notes_xml.CreateAttribute("tag");
                            timestampAttr.Value = item.Attributes["tag"].Value;
                            XmlAttribute contentAttr = notes_xml.CreateAttribute("content");
                            contentAttr.Value = item.Attributes["content"].Value;
                            element.Attributes.Append(timestampAttr);
                            element.Attributes.Append(contentAttr);
                            node.AppendChild(element);
                        }

                        return;
                    }
                    else
                    {

                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.LoadXml(file.FileContent);
                        XmlNode securities = doc.SelectSingleNode("/securities");
                        if (securities == null)
                        {
                            return;
                        }

                        // Conflict merge: only attributes that already exist locally take the
                        // cloud values; attributes present only in the cloud copy are not added.
                        foreach (var attr in securities.Attributes)
                        {
                            XmlAttribute attribute = (attr as XmlAttribute);
                            XmlAttribute oriAttr = node.Attributes[attribute.Name];
                            if (oriAttr != null)
                            {
                                oriAttr.Value = attribute.Value;
                            }
                        }

                        // Cloud items whose tag is absent locally are appended, while existing and
                        // local-only items keep their content. Example: local tags a and b with
                        // cloud tags b and c give a, b with its local content, and c.
                        foreach (var item in securities.ChildNodes)
                        {
                            XmlAttribute timestampAttr = (item as XmlNode).Attributes["tag"];
                            if (timestampAttr != null)
                            {
                                nodePath = string.Format(
                                                         "/weldalio/notes[@user='{0}']/securities[@security='{1}']/item[@tag='{2}']",
                                                         userName,
                                                         file.FileName,
                                                         timestampAttr.Value);

                                if (notes_xml.SelectSingleNode(nodePath) == null)
                                {
                                    XmlElement element = notes_xml.CreateElement("item");
                                    XmlAttribute newTimestampAttr = notes_xml.CreateAttribute("tag");
                                    newTimestampAttr.Value = timestampAttr.Value;
                                    XmlAttribute contentAttr = notes_xml.CreateAttribute("content");
                                    contentAttr.Value = (item as XmlNode).Attributes["content"].Value;
                                    element.Attributes.Append(newTimestampAttr);
                                    element.Attributes.Append(contentAttr);
                                    node.AppendChild(element);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Reads the stored version for the current account after a parse, where an unparsable
        /// value reads as 0. When the version is not positive and securities elements exist, each
        /// one with a security attribute is queued for upload and flagged isChanged. Otherwise the
        /// latest cloud content is requested.
        /// </summary>
        protected static void check_nodes_version_after_load()
        {
            string userName =  UserGeneratedContentHelper.UserAccount;
            string nodePath = string.Format("/weldalio/notes[@user='{0}']", userName);
            XmlNode node = notes_xml.SelectSingleNode(nodePath);
            if (node != null)
            {
                XmlAttribute versionAttr = node.Attributes["version"];
                if (versionAttr != null)
                {
                    int.TryParse(versionAttr.Value, out node_version);
                }
            }

            if (node_version <= 0)
            {
                nodePath = string.Format("/weldalio/notes[@user='{0}']/securities", userName);
                XmlNodeList nodes = notes_xml.SelectNodes(nodePath);

                if (nodes.Count > 0)
                {
                    CloudFileTask task = new CloudFileTask(node_version);
                    task.StorePath = node_storepath;
                    task.ResultHandler = on_cloud_file_data_handler;

                    foreach (var item in nodes)
                    {
                        if ((item as XmlNode).Attributes["security"] != null)
                        {
                            CloudFile file = new CloudFile();
                            file.FileName = (item as XmlNode).Attributes["security"].Value;
                            file.FileContent = (item as XmlNode).OuterXml;
                            task.Files.Add(file);

                            XmlAttribute isUpdateAttr = (item as XmlNode).Attributes["isChanged"];
                            if (isUpdateAttr == null)
                            {
                                isUpdateAttr = notes_xml.CreateAttribute("isChanged");
                                (item as XmlNode).Attributes.Append(isUpdateAttr);
                            }

                            // While flagged, the node is merged rather than replaced by
                            // handle_file, until an upload result clears the flag.
                            isUpdateAttr.Value = "true";
                        }
                    }

                    Weldalio.Context.UserGeneratedContentHelper.CloudStorage?.AddTask(task);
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
        /// Callback given to every CloudFileTask. It only posts the result to the WPF application's
        /// dispatcher with BeginInvoke at Loaded priority, so do_ui_action runs later on the UI
        /// thread.
        /// </summary>
        protected static void on_cloud_file_data_handler(
            List<CloudFile> files,
            bool isConflict,
            bool isUpload,
            int cloud_version)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
                                                                      System.Windows.Threading.DispatcherPriority
                                                                  .Loaded,
                                                                      do_ui_action,
                                                                      files,
                                                                      isConflict,
                                                                      isUpload,
                                                                      cloud_version);
        }

        /// <summary>
        /// Queues a download request (IsUpload false) tagged with node_version; its reply goes
        /// through the same handler.
        /// </summary>
        protected static void update_latest_version()
        {
            CloudFileTask task = new CloudFileTask(node_version);
            task.IsUpload = false;
            task.StorePath = node_storepath;
            task.ResultHandler = on_cloud_file_data_handler;
            Context.UserGeneratedContentHelper.CloudStorage?.AddTask(task);
        }
        #endregion

        private static System.Timers.Timer TimedUpdatesTimer = null;

        private static void RunTimer()
        {
            // The timer starts only when the sticky note manager reports sync enabled; because
            // load_xml calls this, a load after sync is enabled can still start it.
            if (UserGeneratedContentHelper.WeldalioContext?.GetInterface<IStickyNoteManager>()?.SyncEnabled == true)
            {
                if (TimedUpdatesTimer == null)
                {
                    TimedUpdatesTimer = new System.Timers.Timer();
                    // 300000 ms is five minutes between download requests.
                    TimedUpdatesTimer.Interval = 300000;
                    TimedUpdatesTimer.Elapsed += new ElapsedEventHandler(HandleTimedUpdate);
                    TimedUpdatesTimer.Start();
                }
            }
        }

        /// <summary>
        /// Elapsed is raised on a thread-pool thread; stopping and restarting around the request
        /// measures the next five minutes from this point.
        /// </summary>
        private static void HandleTimedUpdate(object obj, EventArgs e)
        {
            TimedUpdatesTimer.Stop();
            update_latest_version();
            TimedUpdatesTimer.Start();
        }

        /// <summary>
        /// Builds the notes of one security; a missing element gives an empty result.
        /// Security.FromString runs before the try, so its exceptions reach the caller, while later
        /// ones are swallowed and the result holds what was filled so far.
        /// </summary>
        public static SecurityStickyNote QuerySecurityContents(string userName, string security)
        {
            SecurityStickyNote node = new SecurityStickyNote(Weldalio.Core.Security.FromString(security));
            try
            {
                string nodePath = string.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}']", userName,
                                                security);
                XmlNode secuNode = notes_xml.SelectSingleNode(nodePath);
                if (secuNode == null)
                {
                    return node;
                }

                node.Title = secuNode.Attributes["Title"]?.InnerText.ToString();
                node.TitleColor = secuNode.Attributes["TitleColor"]?.InnerText.ToString();

                // The title counts as visible unless SpareTitle is exactly "false", so a missing
                // attribute means visible.
                node.TitleVisible = secuNode.Attributes["SpareTitle"]?.InnerText.ToString() != "false";
                // Every child node becomes a note; a missing tag or content gives a null field.
                foreach (var item in secuNode.ChildNodes.OfType<XmlNode>())
                {
                    StickyNote note = new StickyNote();
                    note.TimeStamp = item.Attributes["tag"]?.InnerText.ToString();
                    note.Content = item.Attributes["content"]?.InnerText.ToString();
                    node.StickyNotes.Add(note);
                }
            }
            catch
            {
            }

            return node;
        }

        /// <summary>
        /// Applies the same mapping to every securities element of the user. Elements without a
        /// security attribute are skipped, and an exception stops the scan but keeps the notes
        /// gathered before it.
        /// </summary>
        public static IReadOnlyList<SecurityStickyNote> QuerySecurityContents(string userName)
        {
            List<SecurityStickyNote> nodes = new List<SecurityStickyNote>();
            try
            {
                string nodePath = string.Format("/weldalio/notes[@user='{0}']/securities", userName);
                XmlNodeList securities = notes_xml.SelectNodes(nodePath);
                if (securities == null)
                {
                    return nodes;
                }

                try
                {
                    foreach (var node in securities.OfType<XmlNode>())
                    {
                        string security = node.Attributes["security"]?.InnerText.ToString();
                        if (string.IsNullOrEmpty(security))
                        {
                            continue;
                        }

                        SecurityStickyNote secuNode = new SecurityStickyNote(Weldalio.Core.Security.FromString(security));
                        secuNode.Title = node.Attributes["Title"]?.InnerText.ToString();
                        secuNode.TitleColor = node.Attributes["TitleColor"]?.InnerText.ToString();
                        secuNode.TitleVisible = node.Attributes["SpareTitle"]?.InnerText.ToString() != "false";
                        foreach (var item in node.ChildNodes.OfType<XmlNode>())
                        {
                            StickyNote note = new StickyNote();
                            note.TimeStamp = item.Attributes["tag"]?.InnerText.ToString();
                            note.Content = item.Attributes["content"]?.InnerText.ToString();
                            secuNode.StickyNotes.Add(note);
                        }

                        nodes.Add(secuNode);
                    }
                }
                catch
                {
                }
            }
            catch
            {
            }

            return nodes;
        }
    }
}
