/*
 * Models stock blocks. stock_security compares by market and code. BlockStockItem keeps an ordered
 * list of securities plus change flags that its editing methods set and ResetState clears.
 * BlockStockList holds items with a bChanged flag and sorts them by id, or by a given id order
 * through BlockStockListCoparision.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using msclr.interop;
using System.Runtime.ExceptionServices;
using System.Diagnostics.CodeAnalysis;

namespace Weldalio.Core
{
    public class stock_security : IEquatable<stock_security>
    {
        public stock_security(string market, string code)
        {
            this.market = market;
            this.code = code;
        }

        /// <summary>
        /// List.IndexOf and Remove use this through the default equality comparer, so a new
        /// instance with the same market and code finds an existing entry.
        /// </summary>
        public virtual bool Equals(stock_security other)
        {
            return market == other.market && code == other.code;
        }
        public string market;
        public string code;
    }
    public class BlockStockItem : IEquatable<BlockStockItem>, IComparable<BlockStockItem> {
	    public BlockStockItem(string blockName, int blockid)
	    {
		    securities = new List<stock_security>();
		    xn = string.Empty;
		    Version = 0;
		    IsNameChanged = false;
		    IsSecuritiesChanged = false;
            IsRemove = false;
		    name = blockName;
		    id = blockid;
	    }
	    /// <summary>
	    /// Items match by id alone, so BlockStockList.Remove removes the first item with the same
	    /// id even if its name differs.
	    /// </summary>
	    public virtual bool Equals(BlockStockItem other)
	    {
            return this.id == other.id ? true : false;
	    }
	    public bool IsChanged
	    {
		    get
		    {
                if (!IsNameChanged && !IsSecuritiesChanged && !IsRemove)
                    return false;
                else
                    return true;
		    }
	    }
	    public void ResetState()
	    {
		    IsNameChanged = false;
            IsSecuritiesChanged = false;
            IsRemove = false;
	    }

        public virtual int CompareTo(BlockStockItem other)
        {
            return this.id.CompareTo(other.id);
        }
	    /// <summary>
	    /// A security that is already present leaves the list and the flags unchanged and returns
	    /// false.
	    /// </summary>
	    public bool AddSecurity(stock_security security)
	    {
		    if (securities.IndexOf(security) < 0)
		    {
			    securities.Add(security);
			    IsSecuritiesChanged = true;
			    return true;
		    }
		    return false;
	    }
	    public bool DelSecurity(stock_security security)
	    {
		    if (securities.IndexOf(security) >= 0)
		    {
			    securities.Remove(security);
			    IsSecuritiesChanged = true;
			    return true;
		    }
		    return false;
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
	    /// <summary>
	    /// The given securities are removed and then placed first in their given order, followed by
	    /// the rest in their previous order. The caller's list object becomes securities. Example:
	    /// [A,B,C,D] with [C,A] gives [C,A,B,D].
	    /// </summary>
	    public bool ChangeSecurityToTop(List<stock_security> changesecurities)
	    {
		    foreach (stock_security each in changesecurities)
		    {
			    securities.Remove(each);
		    }
		    changesecurities.AddRange(securities.GetRange(0, securities.Count));
		    securities = changesecurities;
		    IsSecuritiesChanged = true;
		    return true;
	    }

	    /// <summary>
	    /// The given securities move to the end in their given order, and the caller's list is
	    /// copied rather than adopted. Example: [A,B,C,D] with [C,A] gives [B,D,C,A].
	    /// </summary>
	    public bool ChangeSecurityToDown(List<stock_security> changesecurities)
	    {
		    foreach (stock_security each in changesecurities)
		    {
			    securities.Remove(each);
		    }

		    securities.AddRange(changesecurities.GetRange(0, changesecurities.Count));
		    IsSecuritiesChanged = true;
		    return true;
	    }
	    /// <summary>
	    /// Returns false if taget is missing, and true with no change if code equals taget.
	    /// Example: [A,B,C], moving A after C, removes A to give [B,C]; C is at index 1, the index
	    /// becomes 2, which equals Count, so A is appended: [B,C,A].
	    /// </summary>
	    public bool MoveSecurityAfter(stock_security taget, stock_security code)
	    {
		    if (securities.IndexOf(taget) < 0)
			    return false;

		    if (securities.IndexOf(code) == securities.IndexOf(taget))
			    return true;
		    securities.Remove(code);
		    int find_index = securities.IndexOf(taget);
		    // The post-increment tests the original index and leaves find_index pointing just past
		    // taget.
		    if (find_index++ >= 0)
		    {
			    if (find_index >= securities.Count)
				    securities.Add(code);
			    else
				    securities.Insert(find_index, code);
			    return true;
		    }
		    return false;
	    }
	    /// <summary>
	    /// Example: [A,B,C], moving C before A, gives [C,A,B].
	    /// </summary>
	    public bool MoveSecurityBefore(stock_security taget, stock_security code)
	    {
		    if (securities.IndexOf(taget) < 0)
			    return false;

		    if (securities.IndexOf(code) == securities.IndexOf(taget))
			    return true;
		    securities.Remove(code);
		    int find_index = securities.IndexOf(taget);
		    if (find_index >= 0)
		    {
			    if (find_index >= securities.Count)
				    securities.Add(code);
                else
				    securities.Insert(find_index, code);
			    return true;
		    }
		    return false;
	    }
	    /// <summary>
	    /// Changing xn counts as a name change for IsChanged.
	    /// </summary>
	    public void SetXn(string Xn)
	    {
		    xn = Xn;
		    IsNameChanged = true;
	    }
	    /// <summary>
	    /// Same as AddSecurity except that IsSecuritiesChanged is not set.
	    /// </summary>
	    public bool AddSecurity_by_xml(stock_security security)
	    {
		    if (securities.IndexOf(security) < 0)
		    {
			    securities.Add(security);
			    return true;
		    }
		    return false;
	    }

	    public List<stock_security> securities;
	    public string name;
	    public string xn;
	    public int id;
	    public int Version;
	    public bool IsNameChanged;
	    public bool IsSecuritiesChanged;
        public bool IsRemove;
    }
    public class BlockStockListCoparision : IComparer<BlockStockItem>
    {
        public BlockStockListCoparision(List<int> ids)
        {
            sort_ids = ids;
        }
        /// <summary>
        /// Orders items by the position of their id in sort_ids; an id that is not listed gets -1
        /// and sorts before every listed id. Example: with ids [7,3], 7 comes before 3, and an item
        /// with id 9 precedes both.
        /// </summary>
        public virtual int Compare(BlockStockItem x, BlockStockItem y)
        {
            int result = 0;
            int indexx = sort_ids.IndexOf(x.id);
            int indexy = sort_ids.IndexOf(y.id);

            result = indexx > indexy ? 1 : result;
            result = indexx < indexy ? -1 : result;
            return result;
        }
        public List<int> sort_ids;
    }
    public class BlockStockList
    {
	    public void Clear()
	    {
            blocklist.Clear();
	    }
	    public void Sort(List<int> ids)
        {
            bChanged = true;
            BlockStockListCoparision com = new BlockStockListCoparision(ids);
            blocklist.Sort(com);
	    }
	    public void Sort()
	    {
		    bChanged = true;
            // The default comparer uses CompareTo, so the items end up in ascending id order.
            blocklist.Sort();
	    }
	    public void Add(BlockStockItem item)
	    {
		    bChanged = true;
		    blocklist.Add(item);
	    }
	    /*
	    * 为了减少初始化是数据更新标志的需要，但是修改数据还是需要反映到数据里面去的
	    */
	    public void Add(BlockStockItem item, bool changed)
	    {
		    // Passing false leaves bChanged as it was instead of clearing it.
		    if (changed)
		    {
                bChanged = changed;
		    }
		    blocklist.Add(item);
	    }
	    public void Remove(BlockStockItem item)
	    {
		    bChanged = true;
		    blocklist.Remove(item);
	    }
	    public int GetCount()
	    {
		    return blocklist.Count;
	    }
	    /// <summary>
	    /// Returns a new list holding the same item references, so reordering the result leaves
	    /// blocklist alone, but edits to the items are shared.
	    /// </summary>
	    public List<BlockStockItem> GetList()
	    {
		    if (blocklist.Count<=0)
            {
                return new List<BlockStockItem>();
            }
		    return blocklist.GetRange(0, blocklist.Count);
	    }
	    public BlockStockList()
	    {
		    blocklist = new List<BlockStockItem>();
		    bChanged = false;
		    Version = 0;
	    }

	    public List<BlockStockItem> blocklist;
	    public bool bChanged;
	    public int Version;
    }
}
