using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The list in the ISelfStockFun form that FuturesSelfStock calls on its stock half: the edits
    /// map onto the list's own operations, and SyncNow/NotifyUpdate sync it with the signed-in
    /// user's cloud watch list (UserCenter, with the user's id and official-site cookie). Without a
    /// signed-in user or cookie no sync runs and the list stays local.
    /// </summary>
    public partial class SelfStock
    {
        readonly object _sync_lock = new object();

        /// <summary>Set by every edit of the list, cleared when an upload takes the list.</summary>
        bool _edited;

        /// <summary>The cloud list's version this list last took or gave (-1 before the first sync).</summary>
        long _cloud_version = -1;

        public event SelfStockChangedEventHandler SelfStockChanged;

        public void Add(Security security, bool isAddToHead = true)
        {
            if (isAddToHead)
                insert_at(0, security);
            else
                add(security);
        }

        public void AddRange(IEnumerable<Security> securities, bool addToHead = true)
        {
            if (addToHead)
                go_to_begin(securities);
            else
                append(securities);
        }

        public void Remove(Security security)
        {
            remove(security);
        }

        public void RemoveRange(IEnumerable<Security> securities)
        {
            removes(securities);
        }

        /// <summary>Puts the securities, in their order, just before the anchor.</summary>
        public void MoveSecuritiesBefore(Security security, IEnumerable<Security> movedSecurities)
        {
            foreach (var moved in movedSecurities)
                move_before(security, moved);
        }

        /// <summary>Puts the securities, in their order, just after the anchor.</summary>
        public void MoveSecuritiesAfter(Security security, IEnumerable<Security> movedSecurities)
        {
            var refer = security;
            foreach (var moved in movedSecurities)
            {
                insert_after(refer, moved);
                refer = moved;
            }
        }

        public void MoveSecuritiesToEnd(IEnumerable<Security> movedSecurities)
        {
            go_to_end(movedSecurities);
        }

        public void MoveSecuritiesToBegin(IEnumerable<Security> movedSecurities)
        {
            go_to_begin(movedSecurities);
        }

        /// <summary>
        /// Syncs with the signed-in user's cloud list: local edits since the last sync are uploaded
        /// over the cloud's version (they win); without them a cloud list of another version
        /// replaces the local one. Nothing runs without a signed-in user and cookie, or when the
        /// cloud cannot be read.
        /// </summary>
        public async Task SyncNow()
        {
            var user_id = NewProtocol.CurrentToken?.Info?.UserID;
            var cookie = CookieManager.GetOfficialSiteCookie();
            if (string.IsNullOrEmpty(user_id) || string.IsNullOrEmpty(cookie))
                return;
            var stamp = await UserCenter.QuerySelfStockStampAsync(user_id, cookie, System.Math.Max(_cloud_version, 0));
            if (stamp.VersionNumber < 0)
                return;
            List<Security> upload = null;
            lock (_sync_lock)
            {
                if (_edited)
                {
                    _edited = false;
                    upload = query();
                }
            }
            if (upload != null)
            {
                if (!await UserCenter.UploadSelfStockAsync(user_id, cookie, stamp.Version, upload))
                {
                    _edited = true;
                    return;
                }
                stamp = await UserCenter.QuerySelfStockStampAsync(user_id, cookie, 0);
                if (stamp.VersionNumber >= 0)
                    set_cloud_version(stamp.VersionNumber);
                return;
            }
            if (stamp.VersionNumber != _cloud_version)
            {
                replace(stamp.Securities);
                set_cloud_version(stamp.VersionNumber);
            }
        }

        /// <summary>The cloud list was changed elsewhere to data_version: syncs when that is newer than the local copy's.</summary>
        public Task NotifyUpdate(int data_version)
        {
            return data_version > _cloud_version ? SyncNow() : Task.CompletedTask;
        }

        void set_cloud_version(long version)
        {
            _cloud_version = version;
            // The push channel drops self-stock changes at or below the version the list holds.
            Weldalio.PPC.PersonalizedPushChannel.Instance.SelfStockVersion = version;
        }

        /// <summary>Takes the cloud's list as it is; no edit of the user, so no upload follows.</summary>
        void replace(IEnumerable<Security> securities)
        {
            var list = securities.Where(Security.IsGood).Distinct().ToList();
            List<Security> added, removed;
            lock (_lock)
            {
                added = list.Except(_securities).ToList();
                removed = _securities.Except(list).ToList();
                _securities.Clear();
                _securities.AddRange(list);
            }
            notify_changed(added, removed);
        }
    }
}
