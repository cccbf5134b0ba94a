using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    public delegate void SelfStockChangedHandler(SelfStock sender, SelfStockSecuritiesDataPack e);

    /// <summary>
    /// The user's self-selected stock list as the old SDK hands it out (DataService.Current.selfstock):
    /// an ordered list without repeats. Every edit raises changed on the caller's thread and
    /// changed_ui on the synchronization context the list was made on (the UI thread in the
    /// program), with the added and removed securities (Security.ToString() form; both lists are
    /// empty for a reorder).
    /// </summary>
    public partial class SelfStock
    {
        readonly object _lock = new object();

        readonly List<Security> _securities = new List<Security>();

        readonly SynchronizationContext _ui_context;

        public event SelfStockChangedHandler changed;

        public event SelfStockChangedHandler changed_ui;

        public SelfStock(SynchronizationContext ui_context)
        {
            _ui_context = ui_context;
        }

        /// <summary>A list of its own (FuturesSelfStock's stock half), posting to the current context.</summary>
        public SelfStock() : this(SynchronizationContext.Current)
        {
        }

        /// <summary>A copy of the list, in its order.</summary>
        /// <summary>
        /// The program's own stocks (the data service's list), for callers that await it.
        /// </summary>
        public static System.Threading.Tasks.Task<List<Security>> Query()
        {
            return System.Threading.Tasks.Task.FromResult(DataService.Current.selfstock.query());
        }

        public List<Security> query()
        {
            lock (_lock)
            {
                return new List<Security>(_securities);
            }
        }

        public bool contains(Security security)
        {
            lock (_lock)
            {
                return _securities.Contains(security);
            }
        }

        /// <summary>Appends the security unless the list holds it.</summary>
        public void add(Security security)
        {
            append(new[] { security });
        }

        /// <summary>
        /// Puts the security at the index (the end when the index is past it), moving it there if
        /// the list holds it already.
        /// </summary>
        public void insert_at(uint index, Security security)
        {
            if (Security.IsNullOrBad(security))
                return;
            bool added;
            lock (_lock)
            {
                added = !_securities.Remove(security);
                _securities.Insert((int)System.Math.Min(index, (uint)_securities.Count), security);
            }
            raise_changed(added ? new[] { security } : new Security[0], new Security[0]);
        }

        public void remove(Security security)
        {
            removes(new[] { security });
        }

        public void removes(IEnumerable<Security> securities)
        {
            var removed = new List<Security>();
            lock (_lock)
            {
                foreach (var security in securities)
                {
                    if (_securities.Remove(security))
                        removed.Add(security);
                }
            }
            if (removed.Count > 0)
                raise_changed(new Security[0], removed);
        }

        /// <summary>
        /// <c>range += securities</c> appends the securities the list does not hold yet; reading it
        /// gives an empty range.
        /// </summary>
        public SelfStockRange range
        {
            get { return new SelfStockRange(Enumerable.Empty<Security>()); }
            set { append(value.Securities); }
        }

        /// <summary>Moves (or adds) the securities to the head of the list, in their order.</summary>
        public void go_to_begin(IEnumerable<Security> securities)
        {
            move_to(securities, false);
        }

        /// <summary>Moves (or adds) the securities to the end of the list, in their order.</summary>
        public void go_to_end(IEnumerable<Security> securities)
        {
            move_to(securities, true);
        }

        /// <summary>Puts the security just before refer (at the end when refer is not held).</summary>
        public void move_before(Security refer, Security security)
        {
            place_by(refer, security, 0);
        }

        /// <summary>Puts the security just after refer (at the end when refer is not held).</summary>
        public void insert_after(Security refer, Security security)
        {
            place_by(refer, security, 1);
        }

        void append(IEnumerable<Security> securities)
        {
            var added = new List<Security>();
            lock (_lock)
            {
                foreach (var security in securities)
                {
                    if (!Security.IsNullOrBad(security) && !_securities.Contains(security))
                    {
                        _securities.Add(security);
                        added.Add(security);
                    }
                }
            }
            if (added.Count > 0)
                raise_changed(added, new Security[0]);
        }

        void move_to(IEnumerable<Security> securities, bool to_end)
        {
            var moving = securities.Where(Security.IsGood).Distinct().ToList();
            if (moving.Count == 0)
                return;
            var added = new List<Security>();
            lock (_lock)
            {
                foreach (var security in moving)
                {
                    if (!_securities.Remove(security))
                        added.Add(security);
                }
                _securities.InsertRange(to_end ? _securities.Count : 0, moving);
            }
            raise_changed(added, new Security[0]);
        }

        void place_by(Security refer, Security security, int offset)
        {
            if (Security.IsNullOrBad(security) || security.Equals(refer))
                return;
            bool added;
            lock (_lock)
            {
                added = !_securities.Remove(security);
                int index = _securities.IndexOf(refer);
                _securities.Insert(index < 0 ? _securities.Count : index + offset, security);
            }
            raise_changed(added ? new[] { security } : new Security[0], new Security[0]);
        }

        void raise_changed(IEnumerable<Security> added, IEnumerable<Security> removed)
        {
            _edited = true;
            notify_changed(added, removed);
        }

        void notify_changed(IEnumerable<Security> added, IEnumerable<Security> removed)
        {
            SelfStockChanged?.Invoke(this, new SelfStockChangedEventArgs { Added = added.ToList(), Removed = removed.ToList() });
            var pack = new SelfStockSecuritiesDataPack();
            pack.AddSecurities.AddRange(added.Select(security => security.ToString()));
            pack.DelSecurities.AddRange(removed.Select(security => security.ToString()));
            changed?.Invoke(this, pack);
            var handler = changed_ui;
            if (handler == null)
                return;
            if (_ui_context == null || _ui_context == SynchronizationContext.Current)
                handler(this, pack);
            else
                _ui_context.Post(_ => handler(this, pack), null);
        }
    }

    /// <summary>
    /// Securities handed to <see cref="SelfStock.range"/> with <c>+=</c>.
    /// </summary>
    public struct SelfStockRange
    {
        public SelfStockRange(IEnumerable<Security> securities)
        {
            Securities = securities;
        }

        public IEnumerable<Security> Securities { get; }

        public static SelfStockRange operator +(SelfStockRange range, IEnumerable<Security> securities)
        {
            return new SelfStockRange((range.Securities ?? Enumerable.Empty<Security>()).Concat(securities));
        }
    }
}
