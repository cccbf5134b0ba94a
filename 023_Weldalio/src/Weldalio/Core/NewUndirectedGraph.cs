/*
 * Holds a two-way link graph between securities as a single shared instance. Init loads link lists
 * for four markets into a forward map, then derives a reverse map from it. The Query overloads
 * read both maps, so they return nothing useful until Init has been awaited. BondsQuery narrows a
 * lookup to a single linked security.
 */
using Weldalio.DataModel.Business;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Core
{
    public class NewUndirectedGraph
    {
        public async Task Init()
        {
            // Reset first, so a repeated Init rebuilds the links rather than appends them again.
            GraphContainerKV = new Dictionary<Security, List<Security>>();
            // This holds the same dictionary object, so it also sees the merges made by the
            // per-market loads below.
            var quote_yq = GraphContainerKV;
            await Init(App.Text.StringTable.CachedString932(), Markets.ShanghaiBond);
            await Init(App.Text.StringTable.CachedString933(), Markets.ShenzhenBond);
            await Init(App.Text.StringTable.CachedString934(), Markets.USTD);
            await Init(App.Text.StringTable.CachedString935(), Markets.USZA);
            // The reverse map is built only after all four merges, so it must stay the last step.
            GraphContainerVK = quote_yq.ValueToKey();
        }

        private async Task Init(string filename, Market enmarket)
        {
            // A failing market is logged and skipped, so the other markets still load and the
            // graph can be partial.
            try
            {
                var result = await NewStockLinkClass.Instance.GetStockLinkRelation(filename, enmarket);
                var _tempquote = result;
                result = null;
                GraphContainerKV.Merge(_tempquote);
                _tempquote = null;
            }
            catch (Exception ex)
            {
                Weldalio.Core.Protocols.Logger.Warning($"{App.Text.StringTable.CachedString936()}{ex?.ToString()}", true);
            }
        }


        private static NewUndirectedGraph instance = null;
        private static object instanceLock = new object();
        /// <summary>
        /// Double-checked locking creates one instance; its maps start empty until Init runs.
        /// </summary>
        public static NewUndirectedGraph Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (instanceLock)
                    {
                        if (instance == null)
                        {
                            instance = new NewUndirectedGraph();
                        }
                    }
                }
                return instance;
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<Security, List<Security>> graphContainerKV =
            new Dictionary<Security, List<Security>>();
        public Dictionary<Security, List<Security>> GraphContainerKV { get => graphContainerKV; private set => graphContainerKV = value; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<Security, List<Security>> graphContainerVK =
            new Dictionary<Security, List<Security>>();

        public Dictionary<Security, List<Security>> GraphContainerVK { get => graphContainerVK; private set => graphContainerVK = value; }


        /// <summary>
        /// Keys are matched by a linear Equals scan rather than a hash lookup. Links from both
        /// directions are concatenated without removing duplicates. An unknown security yields an
        /// empty list, not null.
        /// </summary>
        public IEnumerable<Security> Query(Security sec)
        {
            List<Security> en = new List<Security>();
            var result = GraphContainerKV.Keys.FirstOrDefault(a=>a.Equals(sec));
            if (result != null)
                en.AddRange(GraphContainerKV[result]);
            var result2 = GraphContainerVK.Keys.FirstOrDefault(a => a.Equals(sec));
            if (result2 != null)
                en.AddRange(GraphContainerVK[result2]);
            return en;


        }
        public IEnumerable<Security> Query(string sec)
        {
            List<Security> en = new List<Security>();
            // Matching is by ordinal string comparison of Code, and only the first matching key is
            // used, so other securities with the same code are ignored.
            var result = GraphContainerKV.Keys.FirstOrDefault(a => a.Code.ToString().Equals(sec));
            if (result != null)
                en.AddRange(GraphContainerKV[result]);
            var result2 = GraphContainerVK.Keys.FirstOrDefault(a => a.Code.ToString().Equals(sec));
            if (result2 != null)
                en.AddRange(GraphContainerVK[result2]);
            return en;
        }

        public IEnumerable<Security> Query(IEnumerable<Security> securities)
        {
            List<Security> en = new List<Security>();
            // Each security's links are appended in input order, and duplicates across inputs are
            // kept.
            foreach (var item in securities)
            {
                List<Security> _tmpres = Instance.Query(item).ToList();
                if (_tmpres.Count > 0)
                {
                    en.AddRange(_tmpres);
                }
            }
            return en;
        }


        public Security BondsQuery(Security sec)
        {
            var result = this.Query(sec);
            // The lookup succeeds only with exactly one link. For example, two linked securities
            // or none return BadSecurity.
            if (result.ToList().Count==1)
                return result.FirstOrDefault();
            else
                return Security.BadSecurity;
        }

    }
}
