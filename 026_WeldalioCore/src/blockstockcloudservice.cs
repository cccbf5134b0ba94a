using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;

namespace Weldalio.Core
{
	public partial class BlockStockCloudService : ICloudService, IDisposable
	{
		/// <summary>
		/// Handler for BlockListChanged; it carries no data.
		/// </summary>
		public delegate void block_list_changed_handler();

		/// <summary>
		/// Handler for BlockSecuiritiesChanged; it receives the id of the block whose securities
		/// changed.
		/// </summary>
		public delegate void block_securities_changed_handler(int id);

		/// <summary>
		/// _service must be assigned before load_xml, because load_xml reads the user account from
		/// it to build the file path.
		/// </summary>
		public BlockStockCloudService(CloudService service)
		{
			this._service = service;
			load_xml();
		}

		public event block_list_changed_handler BlockListChanged;

		public event block_securities_changed_handler BlockSecuiritiesChanged;

		/// <summary>
		/// The event is copied to a local first, so a handler unsubscribing between the null check
		/// and the call cannot cause a null invocation.
		/// </summary>
		protected void raise_BlockListChanged()
		{
			block_list_changed_handler handler = this.BlockListChanged;
			if (handler != null)
			{
				handler();
			}
		}

		protected void raise_BlockSecuiritiesChanged(int id)
		{
			block_securities_changed_handler handler = this.BlockSecuiritiesChanged;
			if (handler != null)
			{
				handler(id);
			}
		}

		/// <summary>
		/// Does nothing while already Running. Only the first Start (state Init) downloads at once,
		/// on the caller's thread; a restart after Stop waits for the timer.
		/// </summary>
		public virtual void Start()
		{
			if (this.state != ClounState.Running)
			{
				if (this.state == ClounState.Init)
				{
					DownloadRequest();
				}

				this.state = ClounState.Running;
				// The timer is created with a 5000 ms first tick and no period, but Change right
				// after replaces both with 1000*60*5 = 300000 ms, so ticks come every 5 minutes
				// starting 5 minutes from now.
				if (this.timer == null)
				{
					this.timer = new Timer(new TimerCallback(CloundUpdate), null, 1000 * 5, 0);
				}

				this.timer.Change(1000 * 60 * 5, 1000 * 60 * 5);
			}
		}

		/// <summary>
		/// Change(0, -1) makes the timer fire once more immediately and then never again, so one
		/// last CloundUpdate runs. The reference is then dropped, and the next Start builds a new
		/// timer.
		/// </summary>
		public virtual void Stop()
		{
			this.state = ClounState.Stopped;
			if (this.timer != null)
			{
				this.timer.Change(0, -1);
			}

			this.timer = null;
		}

		public virtual int GetVersion()
		{
			return this.Version;
		}

		public virtual string GetStorePath()
		{
			return this.StorePath;
		}

		public virtual string GetBizName()
		{
			return this.bizName;
		}

		/// <summary>
		/// Reading the list also calls Start, so the first caller to ask for blocks starts syncing.
		/// </summary>
		public List<BlockStockItem> Getblocklist()
		{
			Start();

			return this.blocklist.GetList();
		}

		/// <summary>
		/// Returns the item's own securities list rather than a copy, or null when the id is
		/// unknown.
		/// </summary>
		public List<stock_security> GetBlockSecurities(int id)
		{
			lock (this.Sync)
			{
				BlockStockItem item;
				item = null;

				if (this.BlockDictionary.TryGetValue(id, out item))
				{
					return item.securities;
				}
			}
			return null;
		}

		public void AddBlock(string name, int id)
		{
			BlockStockItem item;
			lock (this.Sync)
			{
				item = null;

				// The check passes only when no block with this id is in the ordered list.
				if (!this.BlockDictionary.TryGetValue(id, out item) || this.blocklist.blocklist.IndexOf(item) < 0)
				{
					// The dictionary entry is replaced, so an id that is still in BlockDictionary
					// but no longer in blocklist, e.g. after RemoveBlock, gets a fresh item with
					// no securities.
					item = new BlockStockItem(name, id);
					item.IsNameChanged = true;
					this.BlockDictionary[id] = item;
					this.blocklist.Add(item, true);
					// Appends a new Block element carrying IsNameChanged="true" and saves the
					// file.
					AddBlockToDoc(name, id, true);
				}
			}
		}

		/// <summary>
		/// Appends each given security in turn. For an unknown id nothing changes in memory, and
		/// the document call finds no element and does nothing.
		/// </summary>
		public void AddSecuritiesToBlock(int id, List<stock_security> securities)
		{
			lock (this.Sync)
			{
				BlockStockItem item;
				item = null;

				if (this.BlockDictionary.TryGetValue(id, out item))
				{
					foreach (stock_security it in securities)
					{
						item.AddSecurity(it);
					}
				}

				UpdateSecuritiesToBlockToDoc(id, true);
			}
		}

		/// <summary>
		/// Replaces the block's contents: it empties the list, then adds the given securities in
		/// the order passed.
		/// </summary>
		public void UpdateSecuriesToBlock(int id, List<stock_security> securities)
		{
			BlockStockItem item;
			lock (this.Sync)
			{
				item = null;

				if (this.BlockDictionary.TryGetValue(id, out item))
				{
					item.RemoveAll();

					foreach (stock_security it in securities)
					{
						item.AddSecurity(it);
					}
				}

				UpdateSecuritiesToBlockToDoc(id, true);
			}
		}

		public void DelSecuritiesToBlock(int id, List<stock_security> securities)
		{
			lock (this.Sync)
			{
				BlockStockItem item;
				item = null;

				if (this.BlockDictionary.TryGetValue(id, out item))
				{
					foreach (stock_security it in securities)
					{
						item.DelSecurity(it);
					}
				}

				UpdateSecuritiesToBlockToDoc(id, true);
			}
		}

		/// <summary>
		/// The item stays in BlockDictionary with IsRemove set, so IsBlockExsis still reports it.
		/// It leaves only the ordered list, and its Block element becomes a tombstone holding just
		/// id and IsRemove="true".
		/// </summary>
		public void RemoveBlock(int id)
		{
			BlockStockItem item;
			lock (this.Sync)
			{
				item = null;

				if (this.BlockDictionary.TryGetValue(id, out item))
				{
					item.IsRemove = true;
					item.securities.Clear();
					this.blocklist.Remove(item);
				}

				RemoveBlockToDoc(id, true);
			}
		}

		public void UpdateNameToBlock(int id, string name)
		{
			BlockStockItem item;
			lock (this.Sync)
			{
				item = null;

				if (this.BlockDictionary.TryGetValue(id, out item))
				{
					item.name = name;
					item.IsNameChanged = true;
				}

				UpdateNameToBlockToDoc(id, name, true);
			}
		}

		/// <summary>
		/// Timer callback, run on a thread-pool thread; it takes no lock itself and always
		/// downloads before uploading.
		/// </summary>
		public void CloundUpdate(object @object)
		{
			DownloadRequest();
			UploadRequest();
		}

		/// <summary>
		/// True when the list's own bChanged flag is set or any block reports IsChanged; it reads
		/// both without taking Sync.
		/// </summary>
		public bool CheckIsChanged()
		{
			if (this.blocklist.bChanged)
			{
				return true;
			}

			foreach (KeyValuePair<int, BlockStockItem> obj in this.BlockDictionary)
			{
				if (obj.Value.IsChanged)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Keeps the first three entries of the list returned by GetList. With five blocks, indexes
		/// 3 and 4 are marked IsRemove, their securities cleared and then cut off by RemoveRange(3,
		/// 2). The XML document is not touched here.
		/// </summary>
		public void test_remove_block()
		{
			lock (this.Sync)
			{
				List<BlockStockItem> list;
				list = this.blocklist.GetList();
				int index;
				index = 0;

				foreach (BlockStockItem item in list)
				{
					if (index >= 3)
					{
						item.IsRemove = true;
						item.securities.Clear();
					}

					index = index + 1;
				}

				if (list.Count > 3)
				{
					list.RemoveRange(3, list.Count - 3);
				}
				this.blocklist.bChanged = true;
			}
		}

		/// <summary>
		/// Reorders through BlockStockList.Sort without taking Sync and without writing the XML
		/// document.
		/// </summary>
		public void SortBlockList(List<int> ids)
		{
			this.blocklist.Sort(ids);
		}

		public void NotifyBlockListChanged()
		{
		}

		/// <summary>
		/// After the item reorders its securities, the Block element is rebuilt with
		/// IsSecuritiesChanged="true" and saved.
		/// </summary>
		public void ChangeSecuritiesToTop(int id, List<stock_security> securities)
		{
			lock (this.Sync)
			{
				BlockStockItem item;
				item = null;

				if (this.BlockDictionary.TryGetValue(id, out item))
				{
					item.ChangeSecurityToTop(securities);
				}

				UpdateSecuritiesToBlockToDoc(id, true);
			}
		}

		public void ChangeSecuritiesToDown(int id, List<stock_security> securities)
		{
			lock (this.Sync)
			{
				BlockStockItem item;
				item = null;

				if (this.BlockDictionary.TryGetValue(id, out item))
				{
					item.ChangeSecurityToDown(securities);
				}

				UpdateSecuritiesToBlockToDoc(id, true);
			}
		}

		/// <summary>
		/// Passes isSave false: the element is rebuilt in memory with the new order, but only an
		/// existing IsSecuritiesChanged flag is kept and nothing is written to disk until a later
		/// SaveDoc.
		/// </summary>
		public void MoveSecurityAfter(int id, stock_security target, stock_security moveSecurity)
		{
			lock (this.Sync)
			{
				BlockStockItem item;
				item = null;

				if (this.BlockDictionary.TryGetValue(id, out item))
				{
					item.MoveSecurityAfter(target, moveSecurity);
				}

				UpdateSecuritiesToBlockToDoc(id, false);
			}
		}

		public void MoveSecurityBefore(int id, stock_security target, stock_security moveSecurity)
		{
			lock (this.Sync)
			{
				BlockStockItem item;
				item = null;

				if (this.BlockDictionary.TryGetValue(id, out item))
				{
					item.MoveSecurityBefore(target, moveSecurity);
				}

				UpdateSecuritiesToBlockToDoc(id, false);
			}
		}

		/// <summary>
		/// Same flow as AddBlock, but the item and its Block element also carry the Xn value.
		/// </summary>
		public void AddIwencaiBlock(string name, int id, string Xn)
		{
			BlockStockItem item;
			lock (this.Sync)
			{
				item = null;

				if (!this.BlockDictionary.TryGetValue(id, out item) || this.blocklist.blocklist.IndexOf(item) < 0)
				{
					item = new BlockStockItem(name, id);
					item.xn = Xn;
					item.IsNameChanged = true;
					this.BlockDictionary[id] = item;
					this.blocklist.Add(item, true);
					AddIwencaiBlockToDoc(name, id, Xn, true);
				}
			}
		}

		/// <summary>
		/// Sets Xn and IsNameChanged in memory, then the int overload of UpdateIwencaiBlockXnToDoc
		/// writes both and saves. That overload locks Sync again, which is allowed because the lock
		/// is reentrant on the same thread.
		/// </summary>
		public void UpdateIwencaiBlockXn(int id, string Xn)
		{
			BlockStockItem item;
			lock (this.Sync)
			{
				item = null;

				if (this.BlockDictionary.TryGetValue(id, out item))
				{
					item.xn = Xn;
					item.IsNameChanged = true;
				}

				UpdateIwencaiBlockXnToDoc(id, Xn);
			}
		}

		/// <summary>
		/// Sets name before Xn, so if the element has no name attribute the NullReferenceException
		/// is swallowed and Xn stays unchanged. It marks and saves only when isSave is true, and it
		/// takes no lock.
		/// </summary>
		public void UpdateIwencaiBlockXnToDoc(string name, int id, string Xn, bool isSave)
		{
			string path;
			path = string.Format("/weldalio/Block[@id='{0}']", id.ToString());
			XmlNode el;
			el = this.xml_doc.SelectSingleNode(path);
			if (el != null)
			{
				try
				{
					el.Attributes["name"].Value = name;
					XmlAttribute xn;
					xn = el.Attributes["Xn"];
					if (xn != null)
					{
						xn.Value = Xn;
					}
					else
					{
						xn = this.xml_doc.CreateAttribute("Xn");
						xn.Value = Xn;
						el.Attributes.Append(xn);
					}

					if (isSave)
					{
						XmlAttribute attribute;
						attribute = el.Attributes["IsNameChanged"];
						if (attribute != null)
						{
							attribute.Value = "true";
						}
						else
						{
							attribute = this.xml_doc.CreateAttribute("IsNameChanged");
							attribute.Value = "true";
							el.Attributes.Append(attribute);
						}

						this.SaveDoc();
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Takes Sync itself, always marks IsNameChanged="true" and always saves. An id with no
		/// Block element returns with no change.
		/// </summary>
		public void UpdateIwencaiBlockXnToDoc(int id, string Xn)
		{
			lock (this.Sync)
			{
				string path;
				path = string.Format("/weldalio/Block[@id='{0}']", id.ToString());
				XmlNode el;
				el = this.xml_doc.SelectSingleNode(path);
				if (el == null)
				{
					return;
				}

				try
				{
					XmlAttribute xn;
					xn = el.Attributes["Xn"];
					if (xn != null)
					{
						xn.Value = Xn;
					}
					else
					{
						xn = this.xml_doc.CreateAttribute("Xn");
						xn.Value = Xn;
						el.Attributes.Append(xn);
					}

					XmlAttribute attribute;
					attribute = el.Attributes["IsNameChanged"];
					if (attribute != null)
					{
						attribute.Value = "true";
					}
					else
					{
						attribute = this.xml_doc.CreateAttribute("IsNameChanged");
						attribute.Value = "true";
						el.Attributes.Append(attribute);
					}

					this.SaveDoc();
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Returns string.Empty for an unknown id.
		/// </summary>
		public string GetBlockXn(int id)
		{
			lock (this.Sync)
			{
				BlockStockItem item;
				item = null;

				if (this.BlockDictionary.TryGetValue(id, out item))
				{
					return item.xn;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Checks only dictionary membership, so a block removed through RemoveBlock still counts
		/// as existing.
		/// </summary>
		public bool IsBlockExsis(int id)
		{
			lock (this.Sync)
			{
				BlockStockItem item;
				item = null;

				if (this.BlockDictionary.TryGetValue(id, out item))
				{
					return true;
				}
			}
			return false;
		}

		public bool IsNetError()
		{
			lock (this.Sync)
			{
				return this.isNetError;
			}
		}

		public void load_xml()
		{
			string account = this._service.get_user_account();
			this.Filepath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users\\" + account + "\\blockstock.xml");
			this.directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users\\" + account);
			lock (this.Sync)
			{
				this.xml_doc = new XmlDocument();
				this.xml_doc.XmlResolver = null;
				if (File.Exists(this.Filepath))
				{
					try
					{
						this.xml_doc.Load(this.Filepath);
						XmlNode first;
						first = this.xml_doc.SelectSingleNode("/weldalio");
						if (first != null)
						{
							XmlAttribute attribute;
							attribute = first.Attributes["version"];
							if (attribute != null)
							{
								// TryParse writes 0 into Version when the attribute is not a
								// number.
								int.TryParse(attribute.Value, out this.Version);
							}

							List<int> list;
							list = new List<int>();
							XmlAttribute it;
							it = first.Attributes["sort_list"];
							if (it != null)
							{
								// sort_list holds comma-separated hexadecimal ids: "1a,ff" gives
								// 26 and 255. An entry that fails to parse is skipped alone.
								foreach (string s in it.Value.Split(new char[] { ',' }))
								{
									try
									{
										int num = Convert.ToInt32(s, 16);
										list.Add(num);
									}
									catch (Exception)
									{
									}
								}
							}

							// Every Block element, tombstones included, goes into BlockDictionary.
							// A Block with no id attribute throws here, and the outer catch then
							// discards the whole load.
							foreach (XmlNode node in this.xml_doc.SelectNodes("/weldalio/Block"))
							{
								string name = node.Attributes["name"]?.Value ?? string.Empty;
								int id = 0;
								int.TryParse(node.Attributes["id"].Value, out id);
								BlockStockItem item = new BlockStockItem(name, id);
								XmlAttribute xn = node.Attributes["Xn"];
								if (xn != null)
								{
									string value = xn.Value;
									item.xn = value;
									// A block with an Xn attribute is marked name-changed even
									// when its IsNameChanged attribute says false.
									item.IsNameChanged = true;
								}

								XmlAttribute attribute2 = node.Attributes["IsRemove"];
								if (attribute2 != null && attribute2.Value == "true")
								{
									item.IsRemove = true;
								}

								XmlAttribute attribute3 = node.Attributes["IsSecuritiesChanged"];
								if (attribute3 != null && attribute3.Value == "true")
								{
									item.IsSecuritiesChanged = true;
								}

								XmlAttribute attribute4 = node.Attributes["IsNameChanged"];
								if (attribute4 != null && attribute4.Value == "true")
								{
									item.IsNameChanged = true;
								}

								// Each child becomes a security in document order; a child missing
								// market or code is skipped alone.
								foreach (XmlNode node2 in node.ChildNodes)
								{
									try
									{
										item.AddSecurity_by_xml(new stock_security(node2.Attributes["market"].Value, node2.Attributes["code"].Value));
									}
									catch (Exception)
									{
									}
								}

								this.BlockDictionary[id] = item;
							}

							// Only ids named in sort_list enter the ordered list, in sort_list
							// order. Repeated ids are added once, and blocks absent from sort_list
							// remain only in the dictionary.
							foreach (int num3 in list)
							{
								BlockStockItem item2;
								item2 = null;
								if (this.BlockDictionary.TryGetValue(num3, out item2) && this.blocklist.GetList().IndexOf(item2) < 0)
								{
									this.blocklist.Add(item2, false);
								}
							}
						}
					}
					catch (Exception)
					{
						// Any load failure resets memory to an empty state with a fresh root. The
						// file on disk stays as it was until the next SaveDoc.
						this.Version = 0;
						this.BlockDictionary.Clear();
						this.blocklist.Clear();
						this.xml_doc = new XmlDocument();
						create_new_xmldoc();
					}
				}
				else
				{
					create_new_xmldoc();
				}
			}
		}

		/// <summary>
		/// Builds the weldalio root with the current Version but does not save it. On a document
		/// that already has a root, AppendChild throws and the error is swallowed.
		/// </summary>
		public void create_new_xmldoc()
		{
			try
			{
				XmlAttribute attribute;
				if (this.xml_doc != null)
				{
					XmlElement newChild;
					newChild = this.xml_doc.CreateElement("weldalio");
					attribute = this.xml_doc.CreateAttribute("version");
					attribute.Value = this.Version.ToString();
					newChild.Attributes.Append(attribute);
					this.xml_doc.AppendChild(newChild);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// With isSave false the element gets no IsNameChanged flag and nothing is saved. If the
		/// root is missing, the null reference is swallowed.
		/// </summary>
		public void AddBlockToDoc(string name, int id, bool isSave)
		{
			try
			{
				XmlNode first;
				first = this.xml_doc.SelectSingleNode("/weldalio");
				XmlElement newChild;
				newChild = this.xml_doc.CreateElement("Block");
				first.AppendChild(newChild);
				XmlAttribute attribute;
				XmlAttribute attribute2;
				XmlAttribute attribute3;
				attribute = this.xml_doc.CreateAttribute("name");
				attribute.Value = name;
				newChild.Attributes.Append(attribute);
				attribute2 = this.xml_doc.CreateAttribute("id");
				attribute2.Value = id.ToString();
				newChild.Attributes.Append(attribute2);
				if (isSave)
				{
					attribute3 = this.xml_doc.CreateAttribute("IsNameChanged");
					attribute3.Value = "true";
					newChild.Attributes.Append(attribute3);
					this.SaveDoc();
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Unlike AddBlockToDoc, it writes IsNameChanged="true" whatever isSave is; isSave controls
		/// only the save.
		/// </summary>
		public void AddIwencaiBlockToDoc(string name, int id, string Xn, bool isSave)
		{
			try
			{
				XmlNode first;
				first = this.xml_doc.SelectSingleNode("/weldalio");
				XmlElement newChild;
				newChild = this.xml_doc.CreateElement("Block");
				first.AppendChild(newChild);
				XmlAttribute attribute;
				XmlAttribute attribute2;
				XmlAttribute attribute3;
				XmlAttribute attribute4;
				attribute = this.xml_doc.CreateAttribute("name");
				attribute.Value = name;
				newChild.Attributes.Append(attribute);
				attribute3 = this.xml_doc.CreateAttribute("id");
				attribute3.Value = id.ToString();
				newChild.Attributes.Append(attribute3);
				attribute2 = this.xml_doc.CreateAttribute("Xn");
				attribute2.Value = Xn;
				newChild.Attributes.Append(attribute2);
				attribute4 = this.xml_doc.CreateAttribute("IsNameChanged");
				attribute4.Value = "true";
				newChild.Attributes.Append(attribute4);
				if (isSave)
				{
					this.SaveDoc();
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Skips tombstoned blocks. It keeps the old attributes, clears the element, and re-adds
		/// name, id, optional Xn, then one security child per entry, e.g. &lt;security market="..."
		/// code="..."/&gt;. After that come IsNameChanged and, when isSave is true, a new
		/// IsSecuritiesChanged="true"; otherwise the old flag is kept. GetBlockSecurities locks
		/// Sync again, which the reentrant lock allows.
		/// </summary>
		public void UpdateSecuritiesToBlockToDoc(int id, bool isSave)
		{
			string path;
			path = string.Format("/weldalio/Block[@id='{0}']", id.ToString());
			XmlNode el;
			el = this.xml_doc.SelectSingleNode(path);
			if (el != null && el.Attributes["IsRemove"] == null)
			{
				try
				{
					XmlAttribute value = el.Attributes["name"];
					XmlAttribute value2 = el.Attributes["Xn"];
					XmlAttribute value3 = el.Attributes["id"];
					XmlAttribute attribute = el.Attributes["IsSecuritiesChanged"];
					XmlAttribute attribute2 = el.Attributes["IsNameChanged"];
					el.RemoveAll();
					el.Attributes.Append(value);
					el.Attributes.Append(value3);
					if (value2 != null)
					{
						el.Attributes.Append(value2);
					}

					foreach (stock_security item in this.GetBlockSecurities(id))
					{
						XmlElement newChild = this.xml_doc.CreateElement("security");
						XmlAttribute attribute3 = this.xml_doc.CreateAttribute("market");
						attribute3.Value = item.market;
						newChild.Attributes.Append(attribute3);
						XmlAttribute attribute4 = this.xml_doc.CreateAttribute("code");
						attribute4.Value = item.code;
						newChild.Attributes.Append(attribute4);
						el.AppendChild(newChild);
					}

					if (attribute2 != null)
					{
						el.Attributes.Append(attribute2);
					}

					if (isSave)
					{
						XmlAttribute attribute5 = this.xml_doc.CreateAttribute("IsSecuritiesChanged");
						attribute5.Value = "true";
						el.Attributes.Append(attribute5);
						this.SaveDoc();
					}
					else if (attribute != null)
					{
						el.Attributes.Append(attribute);
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Turns the Block into a tombstone: name, Xn, securities and change flags are dropped and
		/// only id plus IsRemove="true" stay, until RemoveChangeFlag deletes it.
		/// </summary>
		public void RemoveBlockToDoc(int id, bool isSave)
		{
			string path;
			path = string.Format("/weldalio");
			this.xml_doc.SelectSingleNode(path);
			path = string.Format("/weldalio/Block[@id='{0}']", id.ToString());
			XmlNode el;
			el = this.xml_doc.SelectSingleNode(path);
			if (el != null)
			{
				try
				{
					XmlAttribute value = el.Attributes["id"];
					el.RemoveAll();
					el.Attributes.Append(value);
					XmlAttribute attribute = this.xml_doc.CreateAttribute("IsRemove");
					attribute.Value = "true";
					el.Attributes.Append(attribute);
					if (isSave)
					{
						this.SaveDoc();
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Sets the name attribute. The IsNameChanged flag and the save happen only when isSave is
		/// true.
		/// </summary>
		public void UpdateNameToBlockToDoc(int id, string name, bool isSave)
		{
			string path;
			path = string.Format("/weldalio/Block[@id='{0}']", id.ToString());
			XmlNode el;
			el = this.xml_doc.SelectSingleNode(path);
			if (el != null)
			{
				try
				{
					el.Attributes["name"].Value = name;
					if (isSave)
					{
						XmlAttribute attribute;
						attribute = el.Attributes["IsNameChanged"];
						if (attribute != null)
						{
							attribute.Value = "true";
						}
						else
						{
							attribute = this.xml_doc.CreateAttribute("IsNameChanged");
							attribute.Value = "true";
							el.Attributes.Append(attribute);
						}

						this.SaveDoc();
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Updates both the field and the root attribute, but only when the root exists. It does
		/// not save.
		/// </summary>
		public void SetVersion(int version)
		{
			try
			{
				XmlAttribute attribute;
				XmlNode first;
				first = this.xml_doc.SelectSingleNode("/weldalio");
				if (first != null)
				{
					this.Version = version;
					attribute = first.Attributes["version"];
					if (attribute != null)
					{
						attribute.Value = version.ToString();
					}
					else
					{
						attribute = this.xml_doc.CreateAttribute("version");
						attribute.Value = version.ToString();
						first.Attributes.Append(attribute);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Stores the string as given; load_xml reads it back as comma-separated hexadecimal ids.
		/// It does not save.
		/// </summary>
		public void SetSortList(string list)
		{
			try
			{
				XmlAttribute attribute;
				XmlNode first;
				first = this.xml_doc.SelectSingleNode("/weldalio");
				if (first != null)
				{
					attribute = first.Attributes["sort_list"];
					if (attribute != null)
					{
						attribute.Value = list;
					}
					else
					{
						attribute = this.xml_doc.CreateAttribute("sort_list");
						attribute.Value = list;
						first.Attributes.Append(attribute);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Write errors are swallowed, so a failed save leaves the change only in xml_doc.
		/// </summary>
		public void SaveDoc()
		{
			try
			{
				this.xml_doc.Save(this.Filepath);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Changes only the XML, not the in-memory items' flags. The node list is copied with
		/// ToList first, so removing tombstoned Block elements cannot disturb the iteration.
		/// </summary>
		public void RemoveChangeFlag()
		{
			try
			{
				XmlNode first;
				first = this.xml_doc.SelectSingleNode("/weldalio");
				if (first != null)
				{
					foreach (XmlNode node in this.xml_doc.SelectNodes("/weldalio/Block").Cast<XmlNode>().ToList())
					{
						XmlAttribute attribute = node.Attributes["IsRemove"];
						if (attribute != null && attribute.Value == "true")
						{
							first.RemoveChild(node);
						}

						XmlAttribute attribute2 = node.Attributes["IsNameChanged"];
						if (attribute2 != null && attribute2.Value == "true")
						{
							attribute2.Value = "false";
						}

						XmlAttribute attribute3 = node.Attributes["IsSecuritiesChanged"];
						if (attribute3 != null && attribute3.Value == "true")
						{
							attribute3.Value = "false";
						}
					}

					this.SaveDoc();
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Disposal only stops the timer; no other resources are released here.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.Stop();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void StopService()
		{
			this.Stop();
		}

		private bool isNetError = false;

		private bool isStop = false;

		/// <summary>
		/// Null until the first Start and null again after Stop.
		/// </summary>
		private Timer timer;

		/// <summary>
		/// Only the Init state makes Start download at once.
		/// </summary>
		private ClounState state = ClounState.Init;

		private CloudService _service = null;

		/// <summary>
		/// Lock used by most public methods around xml_doc, BlockDictionary and blocklist.
		/// </summary>
		private object Sync = new object();

		/// <summary>
		/// Read from the root version attribute; 0 when it is absent, unparsable or the load
		/// failed.
		/// </summary>
		private int Version = 0;

		private string bizName = "blockstock";

		private string StorePath = "/";

		private string directory = string.Empty;

		private string Filepath = string.Empty;

		private XmlDocument xml_doc = null;

		/// <summary>
		/// Ordered blocks that are shown; RemoveBlock takes tombstoned ones out of it.
		/// </summary>
		private BlockStockList blocklist = new BlockStockList();

		/// <summary>
		/// Every block loaded or added, keyed by id, including ones marked IsRemove.
		/// </summary>
		private Dictionary<int, BlockStockItem> BlockDictionary = new Dictionary<int, BlockStockItem>();
	}
}
