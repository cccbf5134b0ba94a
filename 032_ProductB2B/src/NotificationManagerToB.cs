/*
 * Keeps the mapping between the B2B server's message-type ids and the ids registered with the
 * shared NotificationTypeManager, and saves it per user through Utility's XML serialization.
 * Registration fills an in-memory map from source id to registered id, and SaveTypeInfo writes a
 * snapshot of every registered type. The next run reads that snapshot back, either to restore
 * types when the server sends none or to move stored items whose type id changed.
 * ClearNotificationTypeData drops item groups whose type is no longer registered, and one shared
 * instance is reached through Instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
namespace Product.B2B{
	public class NotificationManagerToB {
		[Serializable]
		public class NotificationTypeInfo {
			public List<NotificationTypeMapItem> TypeItems { get; set; } = new List<NotificationTypeMapItem>();
		}

		public class NotificationTypeMapItem {
			public int Id { get; set; }

			public string SoruceId { get; set; }

			public Weldalio.Context.Misc.NotificationTypeItem TypeItem { get; set; }
		}

		private string _CacheFilePath;

		public string CacheFilePath {
			// The path is rebuilt from the current user name on every read, but the directory is
			// checked and created only when the result differs from the last path returned, so
			// switching users creates the new folder once.
			get {
				// The cache lives in a folder per user name, rebuilt whenever the user name changes.
				var path = B2BProduct.Config.CachePath + Weldalio.Sdk.NewProtocol.UserName + @"\";
				if(_CacheFilePath != path + "Notification.bin") {
					if(!Directory.Exists(path)) {
						Directory.CreateDirectory(path);
					}
					_CacheFilePath = path + "Notification.bin";
				}
				return _CacheFilePath;
			}
		}

		private static NotificationManagerToB _instance=null;
		public static NotificationManagerToB Instance {
			
			get {
				// The outer test avoids locking once the instance exists, and the inner test stops
				// two threads that both passed it from creating two instances.
				if (_instance == null)
				{
					lock(_async)
					{
						if (_instance == null)
						{
							_instance = new NotificationManagerToB();
						}
					}
				}
				return _instance;
			}

		}

		private static object _async = new object();
		/// <summary>
		/// Maps a server source id to the id the type manager assigned; an entry is written only
		/// when registration succeeds.
		/// </summary>
		protected readonly Dictionary<string, int> idToRegisteID = new Dictionary<string, int>();

		public static int UnknowMessageId { get;set; } = -99;

		public static string UnknowMessageName { get; set; } = "我的消息";


		private NotificationTypeInfo getOldTypeInfo() {
			NotificationTypeInfo info = null;
			if(File.Exists(CacheFilePath)) {
				// A missing file, or one that deserializes to null, yields an empty info, so
				// callers never get null.
				info = Utility.Instance.DeserializeWithXML(typeof(NotificationTypeInfo), CacheFilePath) as NotificationTypeInfo;
			}
			if(info == null) {
				info = new NotificationTypeInfo();
			}
			return info;
		}

		public void RegistOldNotificationType() {
			var info = getOldTypeInfo();
			// Cached entries whose id is already registered are skipped; the rest are registered
			// again under their saved source id, name and icon.
			var oldType = info.TypeItems.Where(a => {
				return !Weldalio.Sdk.NotificationTypeManager.Instance.KeyList.Contains(a.Id);
			});
			foreach(var item in oldType) {
				RegistNotificationType(item.SoruceId.ToString(), item.TypeItem.Name, item.TypeItem.IconValue);
			}
			RegistUnknowNotificationType();
			Weldalio.Sdk.NotificationManager.Current.CheckAllType();
			ClearNotificationTypeData();
		}

		public void TransformationNotificationType() {
			Weldalio.Sdk.NotificationManager.Current.CheckAllType();
			var info = getOldTypeInfo();
			foreach(var dataList in Weldalio.Sdk.NotificationManager.Current.ListDataList) {
				// Only entries whose source id differs from their own id text qualify. If id 5 was
				// saved for source "abc" and "abc" now maps to 8, every item in group 5 is retyped
				// to 8 and saved, and group 5 is removed.
				var modifyMapItem = info.TypeItems.FirstOrDefault(data => { return data.Id == dataList.GropuType && data.Id.ToString() != data.SoruceId; });
				if(modifyMapItem != null) {
					var newTypeId = GetNotificationType(modifyMapItem.SoruceId);
					if(dataList.GropuType != newTypeId) {
						foreach(var item in dataList.DataList) {
							// Every item the manager holds is its NotifyData, whose type is its group.
							((Weldalio.Sdk.NotifyData)item).Type = newTypeId;
							Weldalio.Sdk.NotificationManager.Current.SaveItemData(item);
						}
						Weldalio.Sdk.NotificationManager.Current.RemoveGroup(dataList.GropuType);
					}
				}
			}
		}

		private Dictionary<string, int> IDToRegisteID {
			get { return idToRegisteID; }
		}

		public NotificationManagerToB() { }

		public void RegistNotificationType(string fid, string name, string imgPath) {
			int id = -1;
			// Numeric ids are registered as themselves; for other text, TryParse leaves id at 0
			// and isNewId asks the manager to assign an id, which comes back through ref.
			bool isNewId = !int.TryParse(fid, out id);
			var addResult = Weldalio.Sdk.NotificationTypeManager.Instance.RegistNotificationType(ref id, name, imgPath, isNewId);
			if(addResult) {
				IDToRegisteID[fid] = id;
			}
		}

		public void RegistUnknowNotificationType() {
			if(!Weldalio.Sdk.NotificationTypeManager.Instance.KeyList.Contains(UnknowMessageId)) {
				RegistNotificationType(UnknowMessageId.ToString(), UnknowMessageName, null);
			}
		}

		public void ClearNotificationTypeData() {
			var deleteList = Weldalio.Sdk.NotificationManager.Current.ListDataList.Where(a => { return !Weldalio.Sdk.NotificationTypeManager.Instance.KeyList.Contains(a.GropuType); });
			foreach(var item in deleteList) {
				Weldalio.Sdk.NotificationManager.Current.RemoveGroup(item.GropuType);
			}
		}

		public int GetNotificationType(string id) {
			if(IDToRegisteID.ContainsKey(id)) {
				return IDToRegisteID[id];
			}
			// Lookup order is the registration map, then the id's own number, then
			// UnknowMessageId, so an unregistered "7" gives 7 and "abc" gives -99 by default.
			if(int.TryParse(id, out int result)) return result;
			return UnknowMessageId;
		}

		public string GetNotificationId(int RegisteId) {
			if(IDToRegisteID.ContainsValue(RegisteId)) {
				// If several source ids map to one registered id, the first found by dictionary
				// enumeration wins; unmapped ids fall back to their number as text.
				return IDToRegisteID.FirstOrDefault(a => { return a.Value == RegisteId; }).Key;
			}
			return RegisteId.ToString();
		}

		/// <summary>
		/// Replaces the saved file with every type currently registered, including types that were
		/// restored from the cache.
		/// </summary>
		public void SaveTypeInfo() {
			var info = new NotificationTypeInfo();
			foreach(var item in Weldalio.Sdk.NotificationTypeManager.Instance.KeyList) {
				var typeitem = Weldalio.Sdk.NotificationTypeManager.Instance.GetKeyNotification(item);
				var sourceId = GetNotificationId(item);
				var mapItem = new NotificationTypeMapItem { Id = item, SoruceId = sourceId, TypeItem = typeitem };
				info.TypeItems.Add(mapItem);
			}
			Utility.Instance.SerializeWithXML(typeof(NotificationTypeInfo), info, CacheFilePath);
		}

	}
}
