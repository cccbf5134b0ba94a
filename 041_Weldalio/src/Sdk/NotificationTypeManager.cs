using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Context;
using Weldalio.Context.Misc;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The message center's types: the program's own ones (the <see cref="NotificationTypes"/> the
    /// comments do not mark as dropped) and the ones a product registers (B2B's service numbers).
    /// Each has a name, an icon, and an XML element name under which <see cref="NotificationManager"/>
    /// stores its group.
    /// </summary>
    public class NotificationTypeManager : INotificationTypeManager
    {
        private static readonly Lazy<NotificationTypeManager> _instance = new Lazy<NotificationTypeManager>(() => new NotificationTypeManager());

        public static NotificationTypeManager Instance => _instance.Value;

        private const string ElementPrefix = "type";

        private readonly object _sync = new object();

        private readonly Dictionary<int, NotificationTypeItem> _types = new Dictionary<int, NotificationTypeItem>();

        private NotificationTypeManager()
        {
            // The message center's drawings for its own types (083's NotificationBlockItem).
            AddOwn(NotificationTypes.StockWarn, nameof(NotificationTypes.StockWarn), "DrawingGroup.NotifyStockWarn");
            AddOwn(NotificationTypes.RealtimeAnalysis, nameof(NotificationTypes.RealtimeAnalysis), "DrawingGroup.NotifyRealtimeAnalysis");
            AddOwn(NotificationTypes.FutureInformationPush, "期货行情推送", null);
            AddOwn(NotificationTypes.FutureCompanyNotice, "企业公告", null);
        }

        private void AddOwn(int id, string name, string drawing)
        {
            var item = new NotificationTypeItem { IconType = Weldalio.Context.Misc.IconType.Resource, Name = name };
            if (drawing != null)
            {
                item.IconValue = drawing;
            }
            _types[id] = item;
        }

        public List<int> KeyList
        {
            get
            {
                lock (_sync)
                {
                    return _types.Keys.ToList();
                }
            }
        }

        /// <summary>
        /// Registers a type. With <paramref name="needRedirect"/> the type takes a new id (one past the
        /// highest known) and hands it back through <paramref name="id"/>; otherwise the given id is
        /// used, and an id already held is refused. An image path that names no file keeps the
        /// default icon.
        /// </summary>
        public bool RegistNotificationType(ref int id, string name, string imgPath, bool needRedirect = false)
        {
            lock (_sync)
            {
                if (needRedirect)
                {
                    id = _types.Count == 0 ? 0 : Math.Max(_types.Keys.Max() + 1, 0);
                }
                else if (_types.ContainsKey(id))
                {
                    return false;
                }
                var item = new NotificationTypeItem { Name = name ?? string.Empty };
                if (!string.IsNullOrEmpty(imgPath))
                {
                    item.IconType = Weldalio.Context.Misc.IconType.Bitmap;
                    item.IconValue = imgPath;
                }
                _types[id] = item;
                return true;
            }
        }

        public string GetKeyName(int key)
        {
            return GetKeyNotification(key)?.Name ?? string.Empty;
        }

        public NotificationTypeItem GetKeyNotification(int key)
        {
            lock (_sync)
            {
                return _types.TryGetValue(key, out var item) ? item : null;
            }
        }

        /// <summary>Every group first shows one notice, as the message center's groups do.</summary>
        public int GetDefaultViewCount(int type)
        {
            return 1;
        }

        public NotificationTypeItem GetIconInfo(int id)
        {
            return GetKeyNotification(id);
        }

        /// <summary>
        /// A notice without a valid time stays; one with a whole number of seconds stays that long
        /// after <paramref name="time"/>, when it came in.
        /// </summary>
        public bool IsValidity(INotifyData data, DateTime time)
        {
            if (data == null)
            {
                return false;
            }
            if (!int.TryParse(data.ValidTime, out var seconds) || seconds <= 0)
            {
                return true;
            }
            return time.AddSeconds(seconds) >= DateTime.Now;
        }

        /// <summary>The XML element name of a type's group ("type" and the id).</summary>
        public string TypeToString(int type)
        {
            return ElementPrefix + type.ToString();
        }

        /// <summary>The type of a group's element name; a name not made by <see cref="TypeToString"/> is <see cref="NotificationTypes.None"/>.</summary>
        public int StringToType(string text)
        {
            if (text != null && text.StartsWith(ElementPrefix, StringComparison.Ordinal)
                && int.TryParse(text.Substring(ElementPrefix.Length), out var type))
            {
                return type;
            }
            return NotificationTypes.None;
        }
    }
}
