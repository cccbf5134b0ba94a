/*
 * Keeps a last-in, first-out cache of UI objects in a list. Push appends, Pop removes and returns
 * the last element or null when the list is empty, and Dispose clears the list. UICollectionGen
 * adds nothing to the abstract base and is the concrete form that IndexDetailWatchLayout creates.
 */
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Widgets.Charting.IndexManager
{
    /// <summary>
    /// 实现左右页面的缓存栈接口。
    /// </summary>
    public interface StackModule
    {
        List<object> StackCache { get;set; }
        void Push(object obj);
        object Pop();

    }
    public abstract class UICollectionFactory : StackModule
    {
        /// <summary>
        /// 栈缓存
        /// </summary>
        public List<object> StackCache {
            get { return stackCache; }
            set { stackCache = value; }
        }
        /// <summary>
        /// 缓存栈
        /// </summary>
       private List<object> stackCache = new List<object>();
        public UICollectionFactory()
        {
        }
        public void Push(object obj)
        {
            StackCache.Add(obj);
        }
        /// <summary>
        /// Example: after Push(a) and Push(b), Pop returns b, then a, then null.
        /// </summary>
        public object Pop()
        {
            if (StackCache.Count> 0)
            {
                var add = StackCache.Last();
                StackCache.RemoveAt(StackCache.Count - 1);
                return add;
            }
            return null;
        }
        public void Dispose()
        {
            if (StackCache!= null)
            {
                StackCache.Clear();
            }
        }

    }
    public class UICollectionGen : UICollectionFactory
    {
        public UICollectionGen()
            :base()
        {
        }
    }
}
