/*
 * Keeps the current account's notification center as a list of groups, one per notification type,
 * with each group's items sorted newest first and mirrored to an XML file under the account's
 * folder. The single instance from Current builds its paths and calls Load, which creates the
 * folder and an empty file when needed and then reads the file through InitData. Each save or
 * removal method changes the in-memory groups first and then calls SaveCenterXml, which rewrites
 * the whole file from them. The static actions let other code subscribe to incoming notices, which
 * the Raise methods invoke.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Xml;
using System.IO;
using System.Linq;
using System.Text.Json;
using Weldalio.Context;
using Weldalio.Util;
using Weldalio.Context.Misc;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Apm;
using NotificationPopu = Weldalio.Common.NotificationPopu;

namespace Weldalio.Sdk
{
    public class NotificationManager : INotificationManager, IWeldalioInterface
    {
        /// <summary>
        /// Static, so subscribers stay attached even if Current is replaced; the Raise methods
        /// invoke these only when they are non-null.
        /// </summary>
        public static Action<object,NotifyIncomeArgs> NotifyIncomeFirst;
        public static Action<object, NotifyIncomeArgs> NotifyIncomeSecond;
        public static Action<object, bool> ClearData;
        public static Action<object,NotifyUiArgs> NotifyUI;
        public void RaiseIncomeFirstEvent(object sender, NotifyIncomeArgs args)
        {
            NotifyIncomeFirst?.Invoke(sender,args);
        }
        public void RaiseIncomeSecondEvent(object sender, NotifyIncomeArgs args)
        {
            NotifyIncomeSecond?.Invoke(sender, args);
        }
        // The context's notices carry its own NotifyIncomeArgs; they are raised as the SDK's.
        void INotificationManager.RaiseIncomeFirstEvent(object sender, Context.Misc.NotifyIncomeArgs args) =>
            RaiseIncomeFirstEvent(sender, new NotifyIncomeArgs { data = args?.data as NotifyData, IsPopu = args?.IsPopu ?? false });
        /// <summary>
        /// In both conversions, data that is not a NotifyData becomes null, and a null args gives
        /// null data with IsPopu false.
        /// </summary>
        void INotificationManager.RaiseIncomeSecondEvent(object sender, Context.Misc.NotifyIncomeArgs args) =>
            RaiseIncomeSecondEvent(sender, new NotifyIncomeArgs { data = args?.data as NotifyData, IsPopu = args?.IsPopu ?? false });
        /// <summary>
        /// Set once in the constructor; FilePath is the XML file inside directory.
        /// </summary>
        protected string FilePath = string.Empty;
        protected string directory = string.Empty;
        /// <summary>
        /// Shared by Load, CreateCenterXml and SaveCenterXml; get_XmlElement creates nodes from it,
        /// so it must be the document being rebuilt.
        /// </summary>
        protected XmlDocument XmlDoc;
        /// <summary>
        /// Groups in display order, newest LastestTime first. After InitData it holds one group per
        /// type key, because CheckAllType adds the types that are absent from the file.
        /// </summary>
        public List<GroupNotifyData> _ListDataList = new List<GroupNotifyData>();

        /// <summary>
        /// The lock covers only reading and replacing the list reference; the methods below change
        /// the list's contents without holding it.
        /// </summary>
        public List<GroupNotifyData> ListDataList
        {
            get { lock (_Sync)
                { return _ListDataList; }
            }
            set { lock (_Sync)
                {
                    _ListDataList = value;
                } }
        }

        #region Ctor

        /// <summary>
        /// Requires NewProtocol.CurrentToken to hold the signed-in account, because both paths are
        /// per account; Load runs here, so construction reads or creates the file at once.
        /// </summary>
        protected NotificationManager()
        {
            string accountId = NewProtocol.CurrentToken.Info.Account;
            // Path.Combine with a single element returns it unchanged, so both paths are plain
            // concatenation: for account "abc" the folder is BaseDirectory + users\abc\NotifCenter
            // and the file is NotifInfos.xml inside it.
            directory = Path.Combine(new[] { AppDomain.CurrentDomain.BaseDirectory + @"users\" + accountId + @"\NotifCenter" });
            FilePath = AppDomain.CurrentDomain.BaseDirectory + @"users\" + accountId + @"\NotifCenter\NotifInfos.xml";
            Load();
        }

        #endregion

        /// <summary>
        /// Created lazily with a double-checked lock on _Sync; the setter replaces the instance
        /// without locking, which is how an instance of a subclass can be installed, since the
        /// constructor is protected.
        /// </summary>
        public static NotificationManager Current
        {
            get
            {
                if (_Current == null)
                {
                    lock (_Sync)
                    {
                        if (_Current == null)
                        {
                            _Current = new NotificationManager();
                        }
                    }
                }
                return _Current;
            }
            set
            {
                _Current = value;
            }
        }

        /// <summary>
        /// Any failure here, including a file that InitData cannot read, ends in the catch, which
        /// deletes the file and recreates it with empty groups, so the items stored in an
        /// unreadable file are lost.
        /// </summary>
        public void Load()
        {
            try
            {
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                if (!File.Exists(FilePath))
                {
                    CreateCenterXml();
                }
                InitData();
            }
            catch (Exception ex)
            {
                CreateCenterXml();
                // InitData appends to ListDataList, so any groups read before the failure are
                // dropped first to avoid duplicates.
                ListDataList = new List<GroupNotifyData>();
                InitData();
            }
        }

        /// <summary>
        /// Deletes any existing file and writes a fresh one: an XML declaration with GBK encoding,
        /// a root element weldalio, and one empty child per type key, named by TypeToString.
        /// Failures are rethrown, so a second failure inside Load's catch leaves Load.
        /// </summary>
        public void CreateCenterXml()
        {
            lock (_Sync)
            {
                try
                {
                    File.Delete(FilePath);
                    XmlDoc = new XmlDocument();
                    XmlDoc.AppendChild(XmlDoc.CreateXmlDeclaration("1.0", "GBK", ""));

                    XmlElement eleRoot = XmlDoc.CreateElement("weldalio");
                    XmlDoc.AppendChild(eleRoot);
                    foreach (var key in NotificationTypeManager.Instance.KeyList)
                    {
                        XmlElement eleRouter = XmlDoc.CreateElement(NotificationTypeManager.Instance.TypeToString(key));
                        eleRoot.AppendChild(eleRouter);
                    }
                    WeldalioFileHelper.XmlSave(XmlDoc, FilePath);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Each child of the root is a group named by its type string, and each of that group's
        /// children is one item. Items that fail IsValidity are skipped. Kept items are sorted
        /// newest first, and the group's LastestTime is the first item's Time, or default when no
        /// items remain.
        /// </summary>
        private void InitData()
        {
            try
            {
                XmlDoc = new XmlDocument();
                XmlDoc.Load(FilePath);

                XmlNode root = XmlDoc.SelectSingleNode("weldalio");
                var groups = root.ChildNodes;
                foreach (XmlNode group in groups)
                {
                    List<INotifyData> infos = new List<INotifyData>();
                    var nodes = group.ChildNodes;

                    foreach (XmlNode node in nodes)
                    {
                        // These attributes are required: if one is missing, Attributes[...]
                        // returns null and reading Value throws, which Load turns into a rebuilt
                        // empty file. Only pushid and isread are optional.
                        string type = node.Attributes["type"].Value;
                        string title = node.Attributes["title"].Value;
                        string message = node.Attributes["message"].Value;
                        string url = node.Attributes["url"].Value;
                        string time = node.Attributes["time"].Value;
                        string validTime = node.Attributes["ValidTime"].Value;
                        string function = node.Attributes["funcation"].Value;
                        string expand1 = node.Attributes["expand1"].Value;
                        string expand2 = node.Attributes["expand2"].Value;
                        string pushId = node.Attributes["pushid"]?.Value ?? "none";
                        string isReadStr = node.Attributes["isread"]?.Value;
                        // bool.ToString gives "True", so only that exact text counts as read; a
                        // missing attribute or "False" leaves the item unread.
                        bool isRead = isReadStr == true.ToString();
                        var mData = new NotifyData(NotificationTypeManager.Instance.StringToType(type), title, message, url, time, pushId, validTime, function, expand1, expand2);
                        mData.IsRead = isRead;
                        if (NotificationTypeManager.Instance.IsValidity(mData, mData.Time))
                        {
                            infos.Add(mData);
                        }
                    }

                    infos = infos.OrderByDescending(c => c.Time).ToList();
                    var g = new GroupNotifyData()
                    {
                        GropuType = NotificationTypeManager.Instance.StringToType(group.Name),
                        DataList = infos,
                        LastestTime = infos.Count > 0 ? infos.First().Time : default(DateTime)
                    };
                    ListDataList.Add(g);
                }

                // Adds empty groups for type keys missing from the file before the sort; their
                // default LastestTime makes them sort last.
                CheckAllType();

                ListDataList = ListDataList.OrderByDescending(gro => gro.LastestTime).ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region Method

        /// <summary>
        /// Returns the group's own list object, so callers see the stored items and can change
        /// them; returns null when no group has this type.
        /// </summary>
        public List<INotifyData> GetDataList(int type)
        {
            foreach (GroupNotifyData group in ListDataList)
            {
                if (type.Equals(group.GropuType))
                {
                    return group.DataList;
                }
            }
            return null;
        }

        /// <summary>
        /// 支持推送消息
        /// 注意:因列表中INotifyData无模版类型，不能使用GroupNotifyData类进行转换
        /// </summary>
        public void SaveItemData(INotifyData data)
        {
            try
            {
                for (int i = 0; i < ListDataList.Count; i++)
                {
                    GroupNotifyData groupItem = ListDataList[i];
                    if (data.GropuType.Equals(groupItem.GropuType))
                    {
                        // Inserted at index 0 before a stable sort, so among items with equal Time
                        // the new one comes first.
                        groupItem.DataList.Insert(0, data);
                        groupItem.DataList = groupItem.DataList.OrderByDescending(c => c.Time).ToList();
                        groupItem.LastestTime = groupItem.DataList.First().Time;

                        // Moving the group to the front before the stable sort places it ahead of
                        // groups with the same LastestTime. If no group matches the item's type,
                        // nothing is stored, but the file is still rewritten.
                        ListDataList.Remove(ListDataList[i]);
                        ListDataList.Insert(0, groupItem);
                        break;
                    }
                }

                ListDataList = ListDataList.OrderByDescending(gro => gro.LastestTime).ToList();
                SaveCenterXml();
            }
            catch (Exception ex)
            {
                Logger.Error("SaveItemData Error " + ex, true);
            }
        }

        /// <summary>
        /// 支持多条推送消息
        /// </summary>
        public void SaveItemDataByPusgId(INotifyData data)
        {
            try
            {
                for (int i = 0; i < ListDataList.Count; i++)
                {
                    GroupNotifyData groupItem = ListDataList[i];
                    if (data.GropuType.Equals(groupItem.GropuType))
                    {
                        // With a real PushId, an existing item holding that id is replaced; a
                        // default id ("none" or empty) never replaces anything and always adds.
                        if (!data.IsDefaultPushId)
                        {
                            INotifyData item = groupItem.DataList.FirstOrDefault(it => it.PushId == data.PushId);
                            if (item != null)
                            {
                                groupItem.DataList.Remove(item);
                            }
                        }

                        // Appended before the stable sort, so, unlike SaveItemData, the new item
                        // lands after existing items with an equal Time, and the group is not
                        // moved ahead of ties.
                        groupItem.DataList.Add(data);
                        groupItem.DataList = groupItem.DataList.OrderByDescending(c => c.Time).ToList();
                        groupItem.LastestTime = groupItem.DataList.First().Time;
                        break;
                    }
                }
                ListDataList = ListDataList.OrderByDescending(gro => gro.LastestTime).ToList();
                SaveCenterXml();
            }
            catch (Exception exception)
            {
                Logger.Error("SaveItemDataByPusgId Error " + exception, true);
            }
        }

        /// <summary>
        /// Empties one group but keeps it, so the type still gets an element in the file;
        /// exceptions are caught and not reported.
        /// </summary>
        public void RemoveGroup(int type)
        {
            try
            {
                for (int i = 0; i < ListDataList.Count; i++)
                {
                    GroupNotifyData groupItem = ListDataList[i];
                    if (type.Equals(groupItem.GropuType))
                    {
                        groupItem.DataList.Clear();
                        groupItem.LastestTime = default(DateTime);
                        break;
                    }
                }
                SaveCenterXml();
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Clears every group's items but keeps the groups; a failure is reported to
        /// StatisticApmCenter and not thrown.
        /// </summary>
        public void RemoveAll()
        {
            try
            {
                ListDataList.ForEach(group =>
                {
                    group.DataList.Clear();
                    group.LastestTime = default(DateTime);
                });
                SaveCenterXml();
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = nameof(NotificationManager),
                    Business = nameof(RemoveAll),
                }, ex);
            }
        }

        /// <summary>
        /// Uses List.Remove, which matches by Equals; NotifyData does not override Equals, so for
        /// NotifyData only the very instance held in the list is removed.
        /// </summary>
        public void RemoveItemData(INotifyData data)
        {
            try
            {
                for (int i = 0; i < ListDataList.Count; i++)
                {
                    GroupNotifyData groupItem = ListDataList[i];
                    if (data.GropuType == groupItem.GropuType)
                    {
                        groupItem.DataList.Remove(data);
                        // LastestTime is reset only when the group becomes empty; otherwise it
                        // keeps its old value, and the group order is not sorted again.
                        if (groupItem.DataList.Count <= 0)
                        {
                            groupItem.LastestTime = default(DateTime);
                        }
                        break;
                    }
                }
                SaveCenterXml();
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = nameof(NotificationManager),
                    Business = nameof(RemoveItemData),
                }, ex);
            }
        }

        /// <summary>
        /// True when any group has at least one item, whether read or unread.
        /// </summary>
        public bool HasMessage()
        {
            return ListDataList.Exists(group => group.DataList.Count > 0);
        }

        #endregion

        #region Private Method

        /// <summary>
        /// Rebuilds the whole document from ListDataList. On failure the error is logged and the
        /// in-memory groups are kept, so the next save writes them again.
        /// </summary>
        private void SaveCenterXml()
        {
            // Holding _Sync means two saves, or a save and CreateCenterXml, never rebuild XmlDoc
            // at the same time.
            lock (_Sync)
            {
                try
                {
                    if (XmlDoc != null)
                    {
                        // Clearing the existing document keeps it as the same object, so
                        // get_XmlElement, which creates nodes from XmlDoc, builds into the
                        // document that is saved.
                        XmlDoc.RemoveAll();
                    }
                    else
                    {
                        XmlDoc = new XmlDocument();
                    }
                    XmlDoc.AppendChild(XmlDoc.CreateXmlDeclaration("1.0", "GBK", ""));
                    XmlElement eleRoot = XmlDoc.CreateElement("weldalio");
                    XmlDoc.AppendChild(eleRoot);
                    // Written in the in-memory order, and empty groups are written too, so the
                    // file keeps one element for each type.
                    foreach (GroupNotifyData group in ListDataList)
                    {
                        XmlElement node = XmlDoc.CreateElement(NotificationTypeManager.Instance.TypeToString(group.GropuType));
                        eleRoot.AppendChild(node);

                        for (int i = 0; i < group.DataList.Count; i++)
                        {
                            node.AppendChild(get_XmlElement(group.DataList[i]));
                        }
                    }
                    WeldalioFileHelper.XmlSave(XmlDoc, FilePath);
                }
                catch (Exception ex)
                {
                    Logger.Error("SaveCenterXml Error " + ex, true);
                }
            }
        }

        /// <summary>
        /// The attribute names must match the ones InitData reads, including the spelling
        /// funcation; time is written as the BuildTime text, not formatted again from Time.
        /// </summary>
        protected XmlElement get_XmlElement(INotifyData data)
        {
            XmlElement livedata = XmlDoc.CreateElement("item");
            livedata.SetAttribute("type", NotificationTypeManager.Instance.TypeToString(data.GropuType));
            livedata.SetAttribute("title", data.Title);
            livedata.SetAttribute("message", data.Message);
            livedata.SetAttribute("url", data.Url);
            livedata.SetAttribute("time", data.BuildTime);
            livedata.SetAttribute("ValidTime", data.ValidTime);
            livedata.SetAttribute("funcation", data.Funcation);
            livedata.SetAttribute("expand1", data.Expand1);
            livedata.SetAttribute("expand2", data.Expand2);
            livedata.SetAttribute("pushid", data.PushId);
            // Writes "True" or "False", the form that InitData compares against.
            livedata.SetAttribute("isread", data.IsRead.ToString());
            return livedata;
        }

        /// <summary>
        /// Adds an empty group with default LastestTime for each type key that has none, so every
        /// known type can be looked up and saved to.
        /// </summary>
        public void CheckAllType()
        {
            foreach (var item in NotificationTypeManager.Instance.KeyList)
            {
                if (!ListDataList.Any(gro => gro.GropuType.Equals(item)))
                {
                    List<INotifyData> nList = new List<INotifyData>();
                    var g = new GroupNotifyData()
                    {
                        GropuType = item,
                        DataList = nList,
                        LastestTime = default(DateTime)
                    };
                    ListDataList.Add(g);
                }
            }
        }

        #endregion

        #region Check

        /// <summary>
        /// Matches on Message text only, within one type; returns false when the type has no group.
        /// </summary>
        public bool IsExist(string message, int type)
        {
            List<INotifyData> dates = GetDataList(type);
            return dates != null && dates.Exists(data => data.Message.Equals(message));
        }

        /// <summary>
        /// A notice counts as present when it shares a non-default PushId with a stored item, or
        /// otherwise when it has the same Message and exactly the same Time; null data or an empty
        /// group gives false.
        /// </summary>
        public bool IsDataExist(INotifyData mData)
        {
            if (mData == null)
            {
                return false;
            }
            var dates = GetDataList(mData.GropuType);
            if (dates == null || dates.Count == 0)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(mData.PushId) && !mData.IsDefaultPushId && dates.Any(data => data.PushId.Equals(mData.PushId)))
            {
                return true;
            }

            return dates.Any(data => data.Message.Equals(mData.Message) && DateTime.Compare(data.Time, mData.Time) == 0);
        }

        #endregion

        /// <summary>
        /// Supports a timestamp string such as "1499150349".
        /// </summary>
        public static DateTime TimeSpanToDateTime(string t1)
        {
            // If the text is not a whole number, the result stays default(DateTime); otherwise the
            // parsed number is handed to Misc.converter.to_datetime.
            var timeStamp = 0L;
            var time = new DateTime();
            if (long.TryParse(t1, out timeStamp))
            {
                time = Misc.converter.to_datetime(timeStamp);
            }
            return time;
        }

        /// <summary>
        /// Items that are not NotifyData are copied into one through the copy constructor before
        /// the popup starts.
        /// </summary>
        public void ShowNotificationPopu(INotifyData data)
        {
            NotificationPopu popu = new NotificationPopu();
            popu.StartPopu(data as NotifyData ?? new NotifyData(data), false);
        }

        #region Field and Static Methods

        /// <summary>
        /// _Sync guards the creation of Current, CreateCenterXml, SaveCenterXml and the
        /// ListDataList property.
        /// </summary>
        protected static NotificationManager _Current = null;
        protected static readonly object _Sync = new Object();

        #endregion

    }
}
