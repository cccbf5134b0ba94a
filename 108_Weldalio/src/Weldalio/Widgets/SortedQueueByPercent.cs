/*
 * Keeps slices in ascending order of their share so they can be taken out smallest first:
 * OrderPush re-sorts the whole list after each add, and Pop removes from the front.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Widgets
{
    public class SortedQueueByPercent
    {
        /// <summary>
        /// Public, so items added here directly skip the sort that Pop's order relies on.
        /// </summary>
        public List<ArcDataStruct> lyst = new List<ArcDataStruct>();
        /// <summary>
        /// 遵循从小到大的协议
        /// </summary>
        /// <param name="item"></param>
        public void OrderPush(ArcDataStruct item) {
            lyst.Add(item);
            if (lyst.Count != 0)
            {
                // OrderBy is stable, so equal shares keep their push order.
                List<ArcDataStruct> sortedList = lyst.OrderBy(it => it.percent).ToList();
                lyst = sortedList;
            }
      
        }

        public int GetLength() { 
            return lyst.Count;
        }

        /// <summary>
        /// Returns null when the list is empty; Plot checks GetLength first.
        /// </summary>
        public ArcDataStruct Pop() {
            if (GetLength() > 0)
            {
                var temp = lyst.First();
                lyst.RemoveAt(0);
                return temp;
            }
            else return null;
        
        }

        public double GetSum() {
            return lyst.Sum(it => it.percent);
        } 

        public void DisPose() { 
        }

    }
}
