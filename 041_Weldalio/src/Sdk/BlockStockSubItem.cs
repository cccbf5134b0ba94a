/*
 * Models one block: a name, an xn string, an id and an ordered list of securities. Flags record
 * name, content and removal edits, so IsChanged can report pending edits and ResetState can clear
 * them. Equality and default ordering use the id only. Duplicate checks rely on Security's own
 * equality through IndexOf and Contains. AddSecurity_by_xml fills the list without marking a
 * change.
 */
namespace Weldalio.Sdk
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Weldalio.Core;
    using Microsoft.Win32;

    public class BlockStockSubItem : IEquatable<BlockStockSubItem>, IComparable<BlockStockSubItem>
    {
        private bool isNameChanged = false;

        public BlockStockSubItem(string blockName, int blockid)
        {
            name = blockName;
            id = blockid;
        }

        public delegate void BolckStockNameChangedEventHandler(object sender, EventArgs args);

        public List<Security> securities { get; set; } = new List<Security>();

        public string name { get; set; } = string.Empty;

        public string xn { get; set; } = string.Empty;

        public int id { get; set; }

        public long Version { get; set; }

        public bool IsNameChanged
        {
            get => isNameChanged;
            set
            {
                isNameChanged = value;
                // The event fires on every set to true, even when the flag was already true.
                // Setting it to false is silent, which is how ResetState clears it without
                // notifying.
                if (isNameChanged)
                {
                    RaiseBlockStockNameChangedEvent();
                }
            }
        }

        public bool IsSecuritiesChanged { get; set; } = false;

        public bool IsRemove { get; set; } = false;

        public bool IsLock { get; set; }

        public event BolckStockNameChangedEventHandler BlockStockNameChanged;

        public void RaiseBlockStockNameChangedEvent()
        {
            if (BlockStockNameChanged != null)
            {
                BlockStockNameChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// IsLock and Version play no part in this.
        /// </summary>
        public bool IsChanged => IsNameChanged || IsSecuritiesChanged || IsRemove;

        public bool Equals(BlockStockSubItem other)
        {
            // Only id is compared; name and securities are ignored.
            return id == other.id;
        }

        public void ResetState()
        {
            IsNameChanged = false;
            IsSecuritiesChanged = false;
            IsRemove = false;
        }

        internal bool InsertSecurity(Security security)
        {
            if (securities.IndexOf(security) < 0)
            {
                // A new security goes to the front rather than the end. A duplicate returns false
                // and leaves IsSecuritiesChanged as it was.
                securities.Insert(0, security);
                IsSecuritiesChanged = true;
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool AddSecurity(Security security)
        {
            if (securities.IndexOf(security) < 0)
            {
                securities.Add(security);
                IsSecuritiesChanged = true;
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 添加证券  剔除重复的
        /// </summary>
        /// <param name="securitiesPara"></param>
        public void AddDistinctSecurities(IEnumerable<Security> securitiesPara)
        {
            securities.AddRange(securitiesPara.Where(s => !securities.Contains(s)));
            // The flag is set even when every incoming security was already present and nothing
            // was added.
            IsSecuritiesChanged = true;
        }

        public bool DelSecurity(Security security)
        {
            if (securities.IndexOf(security) >= 0)
            {
                // Remove drops the first equal occurrence.
                securities.Remove(security);
                IsSecuritiesChanged = true;
                return true;
            }
            else
            {
                return false;
            }
        }

        public void RemoveAll()
        {
            IsSecuritiesChanged = true;
            securities.Clear();
        }

        public void ReName(string newName)
        {
            name = newName;
            IsNameChanged = true;
        }

        public bool ChangeSecurityToTop(List<Security> changesecurities)
        {
            foreach (Security s in changesecurities)
            {
                securities.Remove(s);
            }

            // The caller's list receives the remaining securities after its own and becomes the
            // block's list object. Later edits to either reference affect both. [A,B,C,D] with
            // [C,A] gives [C,A,B,D].
            changesecurities.AddRange(securities);
            securities = changesecurities;

            IsSecuritiesChanged = true;
            return true;
        }

        public bool ChangeSecurityToDown(List<Security> changesecurities)
        {
            foreach (Security s in changesecurities)
            {
                securities.Remove(s);
            }

            // [A,B,C,D] with [A,C] gives [B,D,A,C]. Entries not previously in the list are
            // appended too.
            securities.AddRange(changesecurities);
            IsSecuritiesChanged = true;
            return true;
        }

        public bool MoveSecurityAfter(Security taget, Security code)
        {
            int taget_index = securities.IndexOf(taget);
            if (taget_index < 0)
            {
                return false;
            }

            // Moving a security relative to itself counts as success with no change.
            if (securities.IndexOf(code) == taget_index)
            {
                return true;
            }

            IsSecuritiesChanged = true;

            securities.Remove(code);
            // The target index is looked up again because removing code may shift it. The
            // post-increment tests the old index, then inserts one past it. For [A,B,C], moving A
            // after C removes A to give [B,C]; C is at 1, index becomes 2, which equals Count, so
            // A is appended to give [B,C,A].
            int index = securities.IndexOf(taget);
            if (index++ >= 0)
            {
                if (index >= securities.Count)
                {
                    securities.Add(code);
                }
                else
                {
                    securities.Insert(index, code);
                }

                return true;
            }

            return false;
        }

        public bool MoveSecurityBefore(Security taget, Security code)
        {
            int taget_index = securities.IndexOf(taget);
            if (taget_index < 0)
            {
                return false;
            }

            if (securities.IndexOf(code) == taget_index)
            {
                return true;
            }

            securities.Remove(code);
            IsSecuritiesChanged = true;
            // For [A,B,C], moving C before A removes C to give [A,B], finds A at 0 and inserts
            // there, giving [C,A,B].
            int index = securities.IndexOf(taget);
            if (index >= 0)
            {
                if (index >= securities.Count)
                {
                    securities.Add(code);
                }
                else
                {
                    securities.Insert(index, code);
                }

                return true;
            }

            return false;
        }

        private bool MoveSecurities(Security taget, List<Security> securities, bool after)
        {
            if (securities == null || securities.Count == 0)
            {
                return false;
            }

            if (this.securities.IndexOf(taget) < 0)
            {
                return false;
            }

            // Nulls, the target itself and repeats are dropped, keeping the first-seen order.
            List<Security> distinctSecurities = new List<Security>(securities.Count);
            HashSet<Security> securityHashSet = new HashSet<Security>();
            foreach (Security security in securities)
            {
                if (security == null || security.Equals(taget))
                {
                    continue;
                }

                if (securityHashSet.Add(security))
                {
                    distinctSecurities.Add(security);
                }
            }

            if (distinctSecurities.Count == 0)
            {
                return false;
            }

            // All moved items are removed before the target is located, since removal shifts its
            // index. For [A,B,C,D] with target D, after, and [A,B]: removal gives [C,D], D is at 1
            // so the insert point is 2, giving [C,D,A,B].
            foreach (Security security in distinctSecurities)
            {
                this.securities.Remove(security);
            }

            int targetIndex = this.securities.IndexOf(taget) + (after ? 1 : 0);
            this.securities.InsertRange(targetIndex, distinctSecurities);
            IsSecuritiesChanged = true;
            return true;
        }

        public bool MoveSecuritiesAfter(Security taget, List<Security> securities)
        {
            return MoveSecurities(taget, securities, true);
        }

        public bool MoveSecuritiesBefore(Security taget, List<Security> securities)
        {
            return MoveSecurities(taget, securities, false);
        }

        public void SetXn(string Xn)
        {
            xn = Xn;
            // An xn change is recorded as a name change and raises BlockStockNameChanged.
            IsNameChanged = true;
        }

        // 该方法在行始化时使用  相比 add 不改变变化状态
        public bool AddSecurity_by_xml(Security security)
        {
            if (securities.IndexOf(security) < 0)
            {
                securities.Add(security);
                return true;
            }
            else
            {
                return false;
            }
        }

        int IComparable<BlockStockSubItem>.CompareTo(BlockStockSubItem other)
        {
            // Used by the parameterless List.Sort in BlockStockList.Sort, giving ascending id
            // order.
            return id.CompareTo(other.id);
        }
    }
}
