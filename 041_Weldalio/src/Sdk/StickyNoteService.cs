/*
 * Keeps per-user sticky notes for securities in one static XML document, mirrored to
 * users\public\notes.xml beside the entry assembly, and syncs them with a cloud file store. A
 * local edit rewrites a securities element, marks it isChanged and queues its XML in wait_files.
 * update_wait_files then sends that queue as a CoundFileTask stamped with node_version. Cloud
 * results come back through on_cloud_file_data_handler onto the WPF dispatcher. There
 * on_cloud_file_data_done_ui adopts the cloud version, and either clears isChanged after uploads
 * or merges downloaded elements via handle_file. load_xml runs lazily before first use and can
 * also start a five-minute poll for the latest version.
 */
namespace Weldalio.Sdk
{
	using Weldalio.Core;
	using Weldalio.Sdk.Util;
	using static Weldalio.Sdk.NewProtocol;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Timers;
	using System.Windows;
	using System.Xml;
	using Weldalio.Sdk.Apm;

	/// <summary>
	/// Public members act on the account returned by UserName. The document, queue and version are
	/// static, so every instance shares the same state.
	/// </summary>
	public class StickyNoteService : Context<StickyNoteService>
	{
		/// <summary>
		/// Raised with the securities parsed from the codes of each SelfStockChangedArgs that
		/// passes through StickyNoteChangedEvent.
		/// </summary>
		public event Action<IReadOnlyList<Security>> StickyNoteChanged;
		/// <summary>
		/// Static relay fired after local edits and cloud merges. Every constructed instance adds
		/// its own handler to it, which forwards to that instance's StickyNoteChanged.
		/// </summary>
		public static EventHandler StickyNoteChangedEvent = null;
		private static XmlDocument notes_xml = null;
		/// <summary>
		/// Snapshots of edited securities elements waiting for update_wait_files. Each file_name is
		/// the security string and each file_content is the element's OuterXml.
		/// </summary>
		private static List<CloudFile> wait_files = new List<CloudFile>();
		/// <summary>
		/// Set after the first successful parse, so later load_xml calls keep the in-memory
		/// document instead of rereading the file.
		/// </summary>
		private static bool isHasLoaded = false;
		/// <summary>
		/// True when the file could not be parsed. Every save in this class is skipped while it is
		/// set, so the file on disk is not replaced by the empty fallback document.
		/// </summary>
		private static bool isLoadFailed = false;
		/// <summary>
		/// Last known version of the current user's notes. It is sent with every cloud task and
		/// compared with the version each result reports.
		/// </summary>
		private static int node_version = 0;
		/// <summary>
		/// Shared argument object for cloud merges: on_cloud_file_data_done_ui clears its codes,
		/// and handle_file appends each merged security.
		/// </summary>
		private static SelfStockChangedArgs args = new SelfStockChangedArgs("number");

		public StickyNoteService()
		{
			// Each instance created adds another handler to the static event, and none is removed
			// here.
			StickyNoteChangedEvent += (e, args) =>
			{
				var it = args as SelfStockChangedArgs;
				if (it != null)
				{
					StickyNoteChanged?.Invoke(it.codes.Select(p => Security.FromString(p)).ToList());
				}
			};
		}

		/// <summary>
		/// Appends a new notes element with no user attribute on every call, creating the weldalio
		/// root first if it is absent.
		/// </summary>
		private XmlNode create_notes_node()
		{
			XmlNode node = notes_xml.SelectSingleNode("/weldalio");
			if (node == null)
			{
				node = notes_xml.CreateElement("weldalio");
				notes_xml.AppendChild(node);
			}
			XmlElement cNode = notes_xml.CreateElement("notes");
			node.AppendChild(cNode);
			return cNode;

		}

		/// <summary>
		/// Ensures the chain of root, the user's notes element and the securities element for the
		/// security, then returns the securities element. A newly created notes element starts at
		/// version 0. A newly created securities element has no attributes; get_user_node adds
		/// them.
		/// </summary>
		private static XmlNode create_securities_node(string user_name, Security security)
		{
			string node_path = string.Format("/weldalio/notes[@user='{0}']", user_name);
			XmlNode node = notes_xml.SelectSingleNode("/weldalio");
			if (node == null)
			{
				node = notes_xml.CreateElement("weldalio");
				notes_xml.AppendChild(node);
			}
			XmlNode notesNode = notes_xml.SelectSingleNode(node_path);
			if (notesNode == null)
			{
				notesNode = notes_xml.CreateElement("notes");
				XmlAttribute attri = notes_xml.CreateAttribute("user");
				attri.Value = user_name;
				notesNode.Attributes.Append(attri);
				node.AppendChild(notesNode);
				XmlAttribute versionAttr = notes_xml.CreateAttribute("version");
				versionAttr.Value = "0";
				notesNode.Attributes.Append(versionAttr);
			}
			string item_path = string.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}']", user_name, security.ToString());
			XmlNode node2 = notes_xml.SelectSingleNode(item_path);
			if (node2 == null)
			{
				node2 = notes_xml.CreateElement("securities");
				notesNode.AppendChild(node2);
			}
			return node2;
		}

		/// <summary>
		/// Returns the first item under the user's securities element whose tag equals the given
		/// tag, or null.
		/// </summary>
		private static XmlNode get_note_by_tag(string user_name, string tag, Security security)
		{

			//有安全代码，那么就先检查是否有指定的代码的备注；
			string node_path = string.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}']/item[@tag='{2}']", user_name, security.ToString(), tag);
			XmlNode noteChild = notes_xml.SelectSingleNode(node_path);
			return noteChild;
		}

		/// <summary>
		/// Finds or creates the user's securities element. A new one gets security set to the
		/// security string, an empty Title and SpareTitle true, so QuerySecurityContents reports
		/// its title as visible.
		/// </summary>
		private static XmlNode get_user_node(string user_name, Security security)
		{
			string node_path = string.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}']", user_name, security.ToString());
			XmlNode node = notes_xml.SelectSingleNode(node_path);
			if (node == null)
			{
				node = create_securities_node(user_name, security);
				XmlAttribute attr = notes_xml.CreateAttribute("security");
				attr.Value = security.ToString();
				XmlAttribute name = notes_xml.CreateAttribute("Title");
				name.Value = string.Empty;
				XmlAttribute spareTitle = notes_xml.CreateAttribute("SpareTitle");
				spareTitle.Value = "true";

				node.Attributes.Append(attr);
				node.Attributes.Append(name);
				node.Attributes.Append(spareTitle);
			}
			return node;
		}

		/// <summary>
		/// True once a securities element exists for the user and security, even if it has no
		/// items, for example after only a title was set. Any exception during loading or lookup
		/// yields false.
		/// </summary>
		private static bool IsWriteContent(string user_name, Security security)
		{
			try
			{
				if (notes_xml == null)
				{
					load_xml();
				}
				string node_path = string.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}']", user_name, security.ToString());

				return notes_xml.SelectSingleNode(node_path) != null;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Hides the title by setting SpareTitle to false, then saves locally and queues the
		/// element for upload.
		/// </summary>
		private static void DeleteNoteSecuritySpareTitle(string userName, Security security)
		{
			if (notes_xml == null)
			{
				load_xml();
			}
			XmlNode node = get_user_node(userName, security);
			node.Attributes["SpareTitle"].Value = "false";
			try
			{
				if (!isLoadFailed)
				{
					notes_xml.Save(get_notes_xml_path());
				}
			}
			catch (Exception)
			{
			}
			// The snapshot is taken before isChanged is set below, so the queued XML carries
			// whatever isChanged value the element had before this edit.
			CloudFile file = new CloudFile()
			{
				file_name = node.Attributes["security"].Value,
				file_content = node.OuterXml
			};

			XmlAttribute dr = node.Attributes["isChanged"];
			if (dr == null)
			{
				dr = notes_xml.CreateAttribute("isChanged");
				node.Attributes.Append(dr);
			}
			dr.Value = "true";
			wait_files.Add(file);
		}

		/// <summary>
		/// Moves every queued snapshot into a single upload task stamped with the current
		/// node_version and empties the queue. A task is added even when the queue is empty.
		/// </summary>
		private static void update_wait_files()
		{
			CoundFileTask task = new CoundFileTask(node_version);
			task.StorePaht = node_storepath;
			task.result_handler = new on_cloud_file_data_handler(on_cloud_file_data_handler);
			task.files.AddRange(wait_files);
			wait_files.Clear();
			FileCloud.AddTask(task);
		}

		/// <summary>
		/// Store path given to every cloud task built here.
		/// </summary>
		protected static string node_storepath = "\\StickyNotes";
		/// <summary>
		/// Directory beside the entry assembly that holds notes.xml; load_xml creates it if it is
		/// missing.
		/// </summary>
		private static string get_notes_directory_path()
		{
			return Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), $@"users\public");
		}

		private static string get_notes_xml_path()
		{
			return Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), @"users\public\notes.xml");
		}

		/// <summary>
		/// Creates the directory when absent. A failure is reported to StatisticApmCenter and
		/// otherwise ignored, so loading continues.
		/// </summary>
		private static void OnCreateDirectory(string path)
		{
			try
			{
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
			}
			catch (Exception e)
			{
				StatisticApmCenter.Instance.GenerateWidgetApmInfo(
						new WidgetStatisticInfo("ini_file", nameof(OnCreateDirectory), ""), e);
			}
		}

		/// <summary>
		/// Must run before the document is used. It starts the poll timer, installs the default
		/// result action, ensures the directory and parses the file at most once after a success.
		/// When no file exists, an empty document is created once and the latest version is
		/// fetched.
		/// </summary>
		private static void load_xml()
		{
			RunTimer();
			if (do_ui_action == null)
			{
				do_ui_action = on_cloud_file_data_done_ui;
			}
			OnCreateDirectory(get_notes_directory_path());
			if (File.Exists(get_notes_xml_path()))
			{
				if (!isHasLoaded)
				{
					// Assigned before Load, so a parse failure leaves an empty document rather
					// than null.
					notes_xml = new XmlDocument();
					try
					{
						notes_xml.Load(get_notes_xml_path());
					}
					catch (Exception)
					{
						isLoadFailed = true;
						update_latest_version();
						// isHasLoaded stays false, so the next load_xml call tries to parse the
						// file again.
						return;
					}

					isLoadFailed = false;
					check_nodes_version_after_load();
					isHasLoaded = true;
				}
			}
			else if (notes_xml == null)
			{
				notes_xml = new XmlDocument();
				update_latest_version();
			}
		}

		/// <summary>
		/// Stores the version both in node_version and in the user's notes version attribute,
		/// creating the root and the notes element when needed.
		/// </summary>
		private static void set_nodes_version(string userName, int version)
		{
			string user_name = userName;
			node_version = version;
			string node_path = string.Format("/weldalio/notes[@user='{0}']", user_name);
			XmlNode node = notes_xml.SelectSingleNode("/weldalio");
			if (node == null)
			{
				node = notes_xml.CreateElement("weldalio");
				notes_xml.AppendChild(node);
			}

			//检查用户名是否存在; 
			XmlNode notesNode = notes_xml.SelectSingleNode(node_path);
			if (notesNode != null)
			{
				XmlAttribute attri = notesNode.Attributes["version"];
				if (attri != null)
				{
					attri.Value = version.ToString();
				}
				else
				{
					XmlAttribute versionAttr = notes_xml.CreateAttribute("version");
					versionAttr.Value = version.ToString();
					notesNode.Attributes.Append(versionAttr);
				}
			}
			else if (notesNode == null)
			{
				notesNode = notes_xml.CreateElement("notes");
				XmlAttribute attri = notes_xml.CreateAttribute("user");
				attri.Value = user_name;
				notesNode.Attributes.Append(attri);
				node.AppendChild(notesNode);
				XmlAttribute versionAttr = notes_xml.CreateAttribute("version");
				versionAttr.Value = node_version.ToString();
				notesNode.Attributes.Append(versionAttr);
			}
		}
		/// <summary>
		/// Action run on the UI thread for each cloud result. load_xml sets it to
		/// on_cloud_file_data_done_ui only when it is still null, so a value assigned earlier is
		/// kept.
		/// </summary>
		protected static Action<List<CloudFile>/*file_array*/, bool /*isConflict*/, bool /*isUpload*/, int /*cloud_version*/> do_ui_action;
		/// <summary>
		/// Applies a cloud result. A conflict with files adopts the cloud version, merges every
		/// file, saves and raises the event; a conflict with null files does nothing. Without a
		/// conflict, an equal version ends here; any other version is adopted first. An upload
		/// result then clears isChanged on each uploaded security, while a download merges the
		/// files and raises the event; both then save. Example: local version 3, cloud version 5,
		/// isUpload false: node_version becomes 5, each file goes through handle_file, and then the
		/// file is written.
		/// </summary>
		private static void on_cloud_file_data_done_ui(List<CloudFile> files, bool isConflict, bool isUpload, int cloud_version)
		{
			string userName = UserName;
			// The shared args collects the securities merged by handle_file during this call.
			args.codes.Clear();
			if (isConflict)
			{
				if (files != null)
				{
					set_nodes_version(userName, cloud_version);
					foreach (CloudFile file in files)
					{
						handle_file(file);
					}

					if (!isLoadFailed)
					{
						Util.WeldalioFile.XmlSave(notes_xml, get_notes_xml_path());
					}
					StickyNoteChangedEvent?.Invoke(null, args);
				}
			}
			else if (node_version == cloud_version)
			{
				return;
			}
			else
			{
				set_nodes_version(userName, cloud_version);
				if (isUpload)
				{
					if (files != null)
					{
						foreach (CloudFile file in files)
						{
							string node_path = string.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}']", userName, file.file_name);
							XmlNode node = notes_xml.SelectSingleNode(node_path);
							if (node != null)
							{
								XmlAttribute dr = node.Attributes["isChanged"];
								if (dr != null)
								{
									dr.Value = "false";
								}
							}
						}
					}
				}
				else
				{
					if (files != null)
					{
						foreach (CloudFile file in files)
						{
							handle_file(file);
						}
					}
					StickyNoteChangedEvent?.Invoke(null, args);
				}
				if (!isLoadFailed)
				{
					Util.WeldalioFile.XmlSave(notes_xml, get_notes_xml_path());
				}
			}
		}

		/// <summary>
		/// Merges one downloaded securities element into the user's document, creating the local
		/// element first if needed, and records its security in args. A local element not marked
		/// isChanged is replaced outright from the cloud copy. A locally changed element keeps its
		/// items: cloud attributes overwrite only attributes already present, and cloud items are
		/// added only when no local item has the same tag. Any exception ends the merge for this
		/// file, keeping whatever changes were already made.
		/// </summary>
		private static void handle_file(CloudFile file)
		{
			try
			{
				bool isChanged = false;
				string userName = NewProtocol.CurrentToken.Info.Account;
				string node_path = string.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}']", userName, file.file_name);
				args.codes.Add(file.file_name);
				XmlNode node = get_user_node(userName, Security.FromString(file.file_name));
				if (node != null)
				{
					XmlAttribute dr = node.Attributes["isChanged"];
					if (dr != null && dr.Value == "true")
					{
						isChanged = true;
					}

					if (!isChanged)
					{
						XmlDocument doc = new XmlDocument();
						doc.LoadXml(file.file_content);
						XmlNode node2 = doc.SelectSingleNode($"/securities");
						// Content without a securities root leaves the local element untouched.
						if (node2 == null) return;
						// RemoveAll drops attributes as well as children, so security, Title and
						// SpareTitle now come only from the cloud copy.
						node.RemoveAll();
						foreach (XmlAttribute attri in node2.Attributes)
						{
							XmlAttribute newAttri = notes_xml.CreateAttribute(attri.Name);
							newAttri.Value = attri.Value;
							node.Attributes.Append(newAttri);
						}
						foreach (XmlNode sub in node2.ChildNodes)
						{
							// Items are rebuilt with only tag and content; any other attributes on
							// cloud items are not copied.
							XmlElement cNode = notes_xml.CreateElement("item");
							XmlAttribute attrib = notes_xml.CreateAttribute("tag");
							XmlAttribute attrib0 = notes_xml.CreateAttribute("content");
							attrib.Value = sub.Attributes["tag"].Value;
							attrib0.Value = sub.Attributes["content"].Value;
							cNode.Attributes.Append(attrib);
							cNode.Attributes.Append(attrib0);
							node.AppendChild(cNode);
						}
					}
					//否则合并就行;
					else
					{
						XmlDocument doc = new XmlDocument();
						doc.LoadXml(file.file_content);
						XmlNode node2 = doc.SelectSingleNode($"/securities");
						if (node2 == null) return;
						foreach (XmlAttribute attri in node2.Attributes)
						{
							XmlAttribute TitleAttri = node.Attributes[attri.Name];
							if (TitleAttri != null)
							{
								TitleAttri.Value = attri.Value;
							}
						}
						foreach (XmlNode sub in node2.ChildNodes)
						{
							XmlAttribute attrib = sub.Attributes["tag"];
							if (attrib != null)
							{
								node_path = string.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}']/item[@tag='{2}']", userName, file.file_name, attrib.Value);
								XmlNode node3 = notes_xml.SelectSingleNode(node_path);
								//没有该时间戳，则添加，要是已有，则跳过；
								if (node3 == null)
								{
									XmlElement cNode = notes_xml.CreateElement("item");
									XmlAttribute attrib1 = notes_xml.CreateAttribute("tag");
									attrib1.Value = attrib.Value;
									XmlAttribute attrib2 = notes_xml.CreateAttribute("content");
									attrib2.Value = sub.Attributes["content"].Value;
									cNode.Attributes.Append(attrib1);
									cNode.Attributes.Append(attrib2);
									node.AppendChild(cNode);
								}
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}

		}
		/// <summary>
		/// Reads the stored version for the current user into node_version. If there is no positive
		/// version but securities elements exist, all of them are sent as one upload task stamped
		/// with that version and marked isChanged. Otherwise only a version fetch is queued.
		/// </summary>
		private static void check_nodes_version_after_load()
		{
			string userName = NewProtocol.CurrentToken.Info.Account;
			string node_path = string.Format("/weldalio/notes[@user='{0}']", userName);
			XmlNode notesNode = notes_xml.SelectSingleNode(node_path);
			if (notesNode != null)
			{
				var attri = notesNode.Attributes["version"];
				if (attri != null)
				{
					// An unparsable version attribute sets node_version to 0 through TryParse,
					// which leads to the upload branch below.
					int.TryParse(attri.Value, out node_version);
				}
			}
			//不存在版本;
			if (node_version <= 0)
			{
				node_path = string.Format("/weldalio/notes[@user='{0}']/securities", userName);
				XmlNodeList childNodes = notes_xml.SelectNodes(node_path);
				if (childNodes.Count > 0)
				{
					CoundFileTask task = new CoundFileTask(node_version);
					task.StorePaht = node_storepath;
					task.result_handler = new on_cloud_file_data_handler(on_cloud_file_data_handler);
					foreach (XmlNode nodes in childNodes)
					{
						if (nodes.Attributes["security"] != null)
						{
							CloudFile file = new CloudFile()
							{
								file_name = nodes.Attributes["security"].Value,
								file_content = nodes.OuterXml,
							};
							task.files.Add(file);
							// isChanged is set after the snapshot is taken, so the uploaded XML
							// does not contain this mark.
							XmlAttribute dr = nodes.Attributes["isChanged"];
							if (dr == null)
							{
								dr = notes_xml.CreateAttribute("isChanged");
								nodes.Attributes.Append(dr);
							}
							dr.Value = "true";
						}
					}
					FileCloud.AddTask(task);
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
		/// Result callback for every cloud task. BeginInvoke queues do_ui_action on the WPF
		/// dispatcher at Loaded priority and returns at once, so document updates from results run
		/// on the UI thread.
		/// </summary>
		private static void on_cloud_file_data_handler(List<CloudFile> files, bool isConflict, bool isUpload, int cloud_version)
		{
			Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, do_ui_action, files, isConflict, isUpload, cloud_version);
		}
		/// <summary>
		/// Queues a task with no files and isUpload false, stamped with node_version. Its result
		/// reaches on_cloud_file_data_done_ui like any other.
		/// </summary>
		private static void update_latest_version()
		{
			CoundFileTask task = new CoundFileTask(node_version);
			task.isUpload = false;
			task.StorePaht = node_storepath;
			task.result_handler = new on_cloud_file_data_handler(on_cloud_file_data_handler);
			FileCloud.AddTask(task);
		}

		// 每隔一段时间检查一次;
		private static Timer TimedUpdatesTimer = null;
		/// <summary>
		/// Starts the poll once per process unless the Enable_Start_Sync_Ini_File_Timer config is
		/// off. 300000 ms is five minutes.
		/// </summary>
		private static void RunTimer()
		{
			if (!Helpers.GetSpecialConfig(Functions.Enable_Start_Sync_Ini_File_Timer, true))
			{
				return;
			}
			if (TimedUpdatesTimer == null)
			{
				TimedUpdatesTimer = new Timer();
				TimedUpdatesTimer.Interval = 300000;
				TimedUpdatesTimer.Elapsed += HandleTimedUpdate;
				TimedUpdatesTimer.Start();
			}
		}

		/// <summary>
		/// Stopping and restarting around the request makes the next five-minute interval count
		/// from this call. Elapsed runs on a thread-pool thread, but only a task is queued here and
		/// results return through the dispatcher.
		/// </summary>
		private static void HandleTimedUpdate(object obj, EventArgs e)
		{
			TimedUpdatesTimer.Stop();
			update_latest_version();
			TimedUpdatesTimer.Start();
		}

		/// <summary>
		/// Calls load_xml unconditionally; after the first successful parse, that only rechecks the
		/// timer and directory. Returns the number of items for the security. titile is set to the
		/// Title attribute, set to empty when the element is absent, and left unchanged when the
		/// attribute is missing.
		/// </summary>
		private static int TryGetTitleAndRecordCount(Security security, ref string titile)
		{
			string user_name = NewProtocol.CurrentToken.Info.Account;
			load_xml();
			string nodepath = string.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}']/item", user_name, security.ToString());
			string keynode_path = string.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}']", user_name, security.ToString());
			var keynode = notes_xml.SelectSingleNode(keynode_path);
			if (keynode != null)
			{
				try
				{
					titile = keynode.Attributes["Title"].InnerText.ToString();
				}
				catch
				{
				}
			}
			else
			{
				titile = string.Empty;
			}
			XmlNodeList nodes = notes_xml.SelectNodes(nodepath);
			if (nodes != null)
			{
				return nodes.Count;
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// Returns an empty note set for the security when no element exists. TitleVisible is true
		/// unless SpareTitle is exactly "false", and each child element becomes a StickyNote built
		/// from its tag and content. Exceptions are swallowed, and whatever was filled so far is
		/// returned.
		/// </summary>
		private static SecurityStickyNote QuerySecurityContents(string userName, string security)
		{
			SecurityStickyNote result = new SecurityStickyNote(Security.FromString(security));
			try
			{
				// The document is loaded on first use before it is read.
				if (notes_xml == null)
				{
					load_xml();
				}
				if (notes_xml != null)
				{
					string nodepath = string.Format("/weldalio/notes[@user='{0}']/securities[@security='{1}']", userName, security);
					var node = notes_xml.SelectSingleNode(nodepath);
					if (node == null)
					{
						return result;
					}
					result.Title = node.Attributes["Title"]?.InnerText.ToString();
					result.TitleVisible = node.Attributes["SpareTitle"]?.InnerText.ToString() != "false";
					foreach (XmlNode item in node.ChildNodes.OfType<XmlNode>())
					{
						var note = new StickyNote();
						note.TimeStamp = item.Attributes["tag"]?.InnerText.ToString();
						note.Content = item.Attributes["content"]?.InnerText.ToString();
						result.StickyNotes.Add(note);
					}
				}
			}
			catch
			{
			}
			return result;
		}

		public IReadOnlyList<SecurityStickyNote> GetAllStickyNote()
		{
			return QuerySecurityContents(UserName);
		}

		public SecurityStickyNote GetStickyNote(Security security)
		{
			return QuerySecurityContents(UserName, security.ToString());
		}

		/// <summary>
		/// Builds one SecurityStickyNote per securities element with a non-empty security
		/// attribute, in document order, using the same mapping as the single-security overload.
		/// </summary>
		public static IReadOnlyList<SecurityStickyNote> QuerySecurityContents(string userName)
		{
			var result = new List<SecurityStickyNote>();
			try
			{
				// The document is loaded on first use before it is read.
				if (notes_xml == null)
				{
					load_xml();
				}
				if (notes_xml != null)
				{
					string nodepath = string.Format("/weldalio/notes[@user='{0}']/securities", userName);
					var node = notes_xml.SelectNodes(nodepath);
					if (node == null)
					{
						return result;
					}
					try
					{
						foreach (XmlNode node2 in node.OfType<XmlNode>())
						{
							var security = node2.Attributes["security"]?.InnerText.ToString();
							if (!string.IsNullOrEmpty(security))
							{
								SecurityStickyNote r = new SecurityStickyNote(Security.FromString(security));
								r.Title = node2.Attributes["Title"]?.InnerText.ToString();
								r.TitleVisible = node2.Attributes["SpareTitle"]?.InnerText.ToString() != "false";
								foreach (XmlNode item in node2.ChildNodes.OfType<XmlNode>())
								{
									var note = new StickyNote();
									note.TimeStamp = item.Attributes["tag"]?.InnerText.ToString();
									note.Content = item.Attributes["content"]?.InnerText.ToString();
									r.StickyNotes.Add(note);
								}
								result.Add(r);
							}
						}
					}
					catch
					{

					}
				}
			}
			catch
			{
			}
			return result;
		}

		/// <summary>
		/// For each entry, finds or creates the element, sets Title and SpareTitle, snapshots it
		/// and marks it isChanged. An entry that throws is skipped and not queued. The document is
		/// saved once, then all snapshots are queued together.
		/// </summary>
		private static void SetStickyNoteTitleRange(string userName, IReadOnlyList<SecurityStickyNote> notes)
		{
			try
			{
				load_xml();
				var changedList0 = new List<CloudFile>();
				foreach (var note in notes)
				{
					try
					{
						XmlNode node = get_user_node(userName, note.Security);
						node.Attributes["Title"].Value = note.Title;
						node.Attributes["SpareTitle"].Value = note.TitleVisible ? "true" : "false";
						CloudFile file = new CloudFile()
						{
							file_name = node.Attributes["security"].Value,
							file_content = node.OuterXml
						};

						XmlAttribute dr = node.Attributes["isChanged"];
						if (dr == null)
						{
							dr = notes_xml.CreateAttribute("isChanged");
							node.Attributes.Append(dr);
						}
						dr.Value = "true";
						changedList0.Add(file);
					}
					catch (Exception)
					{

					}
				}
				if (!isLoadFailed)
				{
					notes_xml.Save(get_notes_xml_path());
				}
				wait_files.AddRange(changedList0);
			}
			catch (Exception)
			{
			}
		}

		private static void SetStickyNoteTitle(string userName, Security security, string title, bool titleVisible)
		{
			SetStickyNoteTitleRange(userName, new List<SecurityStickyNote> { new SecurityStickyNote(security) { Title = title, TitleVisible = titleVisible } });
		}

		/// <summary>
		/// Each public setter raises the change event with new "sticky" arguments. The queue goes
		/// to the cloud only when updateNow is true or Save is called later.
		/// </summary>
		public void SetStickNoteTitleRange(IReadOnlyList<SecurityStickyNote> list, bool updateNow = false)
		{
			SetStickyNoteTitleRange(UserName, list);
			var args = new SelfStockChangedArgs("sticky");
			args.codes.AddRange(list.Select(it => it.Security.ToString()));
			StickyNoteChangedEvent?.Invoke(null, args);
			if (updateNow)
			{
				update_wait_files();
			}
		}

		public void SetStickyNoteTitle(Security security, string title, bool visiable, bool updateNow = false)
		{
			if (Security.IsNullOrBad(security))
			{
				return;
			}
			SetStickyNoteTitle(UserName, security, title, visiable);
			var args = new SelfStockChangedArgs("sticky");
			args.codes.Add(security.ToString());
			StickyNoteChangedEvent?.Invoke(null, args);
			if (updateNow)
			{
				update_wait_files();
			}
		}

		/// <summary>
		/// Unlike the other setters, updateNow defaults to true here, so hiding a title is sent at
		/// once.
		/// </summary>
		public void SetTitleHidden(Security security, bool updateNow = true)
		{
			if (Security.IsNullOrBad(security))
			{
				return;
			}
			DeleteNoteSecuritySpareTitle(UserName, security);
			var args = new SelfStockChangedArgs("sticky");
			args.codes.Add(security.ToString());
			StickyNoteChangedEvent?.Invoke(null, args);
			if (updateNow)
			{
				update_wait_files();
			}
		}

		/// <summary>
		/// Adds one item per entry in toAdd without checking for existing tags, then deletes by
		/// tag. Because additions run first, a tag in both lists removes the first item with that
		/// tag in document order, which is the new one when no older item shares the tag. Each
		/// entry in toDelete removes at most one item. The snapshot is queued before isChanged is
		/// set.
		/// </summary>
		private static void SetStickyNote(string userName, Security security, IReadOnlyList<StickyNote> toAdd, IReadOnlyList<string> toDelete)
		{
			if (notes_xml == null)
			{
				load_xml();
			}
			XmlNode node = get_user_node(userName, security);
			foreach (var note in toAdd)
			{
				XmlElement cNode = notes_xml.CreateElement("item");
				XmlAttribute attrib = notes_xml.CreateAttribute("tag");
				XmlAttribute attrib0 = notes_xml.CreateAttribute("content");
				attrib.Value = note.TimeStamp;
				attrib0.Value = note.Content;
				cNode.Attributes.Append(attrib);
				cNode.Attributes.Append(attrib0);
				node.AppendChild(cNode);
			}
			foreach (var del in toDelete)
			{
				XmlNode childNode = get_note_by_tag(userName, del, security);
				if (childNode != null)
				{
					node.RemoveChild(childNode);
				}
			}
			CloudFile file = new CloudFile()
			{
				file_name = node.Attributes["security"].Value,
				file_content = node.OuterXml
			};
			wait_files.Add(file);
			XmlAttribute dr = node.Attributes["isChanged"];
			if (dr == null)
			{
				dr = notes_xml.CreateAttribute("isChanged");
				node.Attributes.Append(dr);
			}
			dr.Value = "true";
			try
			{
				if (!isLoadFailed)
				{
					notes_xml.Save(get_notes_xml_path());
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Changes are saved locally and queued but not sent; Save sends them.
		/// </summary>
		public void SetStickyNote(Security security, IReadOnlyList<StickyNote> toAdd, IReadOnlyList<string> toDelete)
		{
			if (Security.IsNullOrBad(security))
			{
				return;
			}
			SetStickyNote(UserName, security, toAdd, toDelete);
			var args = new SelfStockChangedArgs("sticky");
			args.codes.Add(security.ToString());
			StickyNoteChangedEvent?.Invoke(null, args);
		}

		public bool StickyNoteExist(Security security)
		{
			return IsWriteContent(UserName, security);
		}

		/// <summary>
		/// Sends all queued changes in one task.
		/// </summary>
		public void Save()
		{
			update_wait_files();
		}

		/// <summary>
		/// Account of the current protocol token; every XPath lookup in the public members is keyed
		/// by it.
		/// </summary>
		public static string UserName => NewProtocol.CurrentToken.Info.Account;
	}
}
