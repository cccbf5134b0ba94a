/*
 * Provides a list-backed last-in, first-out store of arbitrary objects. Push appends to
 * StackCache, Pop removes and returns the last element, and DoDispose empties the list.
 * UICollectionGen is a concrete subclass that adds nothing.
 */
using Weldalio.Widgets.Charting.IndexManager;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core.DataModel;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Runtime;

namespace Weldalio.DataVisualization.Component
{
    public  abstract class UICollectionFactory: StackModule
    {
        public List<object> StackCache { get; set; } = new List<object>();
        public UICollectionFactory( )
        {
           
        }
        
        public void Push(object obj)
        {
            StackCache.Add(obj);
        }

        public object Pop()
        {
            // On an empty store Pop returns null instead of throwing, so a pushed null cannot be
            // told apart from an empty store.
            if (StackCache.Count > 0)
            {
                object last = StackCache.Last();
                StackCache.RemoveAt(StackCache.Count - 1);
                return last;
            }
            else
            {
                return null;
            }
        }

        public void DoDispose()
        {
            // StackCache has a public setter, so it may have been set to null.
            if (StackCache != null)
            {
                StackCache.Clear();
            }
        }

        
    }

    public class UICollectionGen: UICollectionFactory
    {
        public UICollectionGen():base()
        {
          
        }
    }

}
