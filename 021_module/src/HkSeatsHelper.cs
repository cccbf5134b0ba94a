/*
 * Splits a flat list of code tokens and sign markers into groups for one trading side and hands
 * them to an ISetHKIteams receiver with one index label per group. The constructor's order
 * matters: it first records the marker positions and labels, then overwrites the markers with
 * commas, then cuts the list at the commas into HKSeatsItem groups. Each group added to
 * HKSeatsList fires HkSeatsObserListChanged. When the group count equals the label count,
 * SetUIByList numbers the groups and passes them on. The caller's list is rewritten in place and
 * cut down to its last group.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace module
{
    public class HkSeatsHelper
    {
        ISetHKIteams User;
        Dictionary<int, string> hk_index_dic = new Dictionary<int, string>();
        ObservableCollection<int> tempHkSeatsList = new ObservableCollection<int>();
        public ObservableCollection<HKSeatsItem> HKSeatsList = new ObservableCollection<HKSeatsItem>();
        public List<string> _indexList = new List<string>();
        public HkSeatsHelper(List<string> lz, TradingType tradingType, ISetHKIteams User)
        {
            this.User = User;
            this.tradingType = tradingType;
            // Handlers are attached before any list is filled, so recording and grouping trigger
            // them.
            tempHkSeatsList.CollectionChanged += ObservableCollection_CollectionChanged;
            HKSeatsList.CollectionChanged += HkSeatsObserListChanged;
            RecordingListIndexOfAndSort(lz);
            ReplaceList(lz);
            GotHKList(lz);
        }

        private void SetUIByList(ObservableCollection<HKSeatsItem> obserCollection, List<string> indexList)
        {
            // Nothing happens until the counts match, so earlier Adds are ignored; with labels
            // ["1","2"], only the second group's Add numbers both groups.
            if (obserCollection.Count.Equals(indexList.Count))
            {
                for (int i = obserCollection.Count,j=0; j < i; j++)
                {
                    obserCollection[j].Index = indexList[j];
                }
                User.IndexList = indexList;

                // Buy groups go to MRIteams and Sell groups to MCIteams; any other trading type
                // only sets IndexList.
                if (this.tradingType.Equals(TradingType.Buy))
                {
                    User.MRIteams = obserCollection;
                }
                else if (tradingType.Equals(TradingType.Sell))
                {
                    User.MCIteams = obserCollection;
                }
            }
        }

        private void HkSeatsObserListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action.Equals(NotifyCollectionChangedAction.Add))
            {
                if (sender is ObservableCollection<HKSeatsItem> obserCollection)
                {
                    SetUIByList(obserCollection,IndexList);
                }
            }
        }

        private void ObservableCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action.Equals(NotifyCollectionChangedAction.Add))
            {
                ObservableCollection<int> obj = sender as ObservableCollection<int>;
                // When a marker position directly follows the previous one, the previous one is dropped from
                // hk_index_dic. This runs during recording, before SetPosationList reads the
                // dictionary.
                int number = (int)(e.NewItems.SyncRoot as object[])[0];
                // Example: markers at positions 3 and 4 leave only key 4 in hk_index_dic, so two
                // adjacent markers give one label, matching the single group that the two adjacent
                // commas produce.
                if (obj.Count() >= 2)
                {
                    if ((obj[obj.Count() - 2] + 1).Equals(number))
                    {
                        hk_index_dic.Remove(obj[obj.Count() - 2]);
                    }
                }
            }
        }

        private void ReplaceList(List<string> lz)
        {
            for (int i = 0; i < lz.Count; i++)
            {
                if (lz[i].Contains("+") || lz[i].Contains("-"))
                {
                    // Overwriting rather than removing keeps the positions intact, so GotHKList
                    // cuts exactly where markers were recorded.
                    lz[i] = ",";
                }
            }
        }

        private void RecordingListIndexOfAndSort(List<string> hk_list)
        {
            for (int i = 0; i < hk_list.Count; i++)
            {
                if (hk_list[i].Contains("+") || hk_list[i].Contains("-"))
                {
                    hk_index_dic.Add(i, hk_list[i]);
                    // Each add runs the adjacency check against the previous marker position
                    // before the next marker is recorded.
                    tempHkSeatsList.Add(i);
                }
            }
            SetPosationList(hk_index_dic);
        }

        private void SetPosationList(Dictionary<int, string> dic)
        {
            string temEx = string.Empty;
            // Labels are built in position order, with the sign and a trailing 's' stripped:
            // "+12s" becomes "12".
            foreach (var item in dic.OrderBy(p => p.Key).Select(p => p.Value))
            {
                temEx = item;
                if (temEx.Contains("+") || temEx.Contains("-"))
                {
                    temEx = temEx.Remove(0, 1);
                }
                if (temEx.Contains("s"))
                {
                    temEx = temEx.Remove(temEx.Length - 1, 1);
                }
                IndexList.Add(temEx);
            }
        }

        private List<string> GotHKList(List<string> str)
        {
            List<string> listZZ = new List<string>();
            // With no comma left, the remainder becomes the last group even when it is empty.
            if (!str.Contains(","))
            {
                HKSeatsList.Add(new HKSeatsItem(str));
                return listZZ;
            }

            // Example: [",","a","b",",","c"] first yields an empty group (skipped), then
            // ["a","b"], and on the final call ["c"].
            for (int i = 0; i < str.Count; i++)
            {
                listZZ.Add(str[i]);
                if (listZZ.Contains(","))
                {
                    listZZ.Remove(",");
                    break;
                }
            }

            // Removes the group together with its comma; a leading comma gives an empty group,
            // which is not added.
            str.RemoveRange(0, listZZ.Count+1);

            if (listZZ.Count != 0)
            {
                HKSeatsList.Add(new HKSeatsItem(listZZ));
            }
            // Recurses once per remaining comma, adding groups in list order.
            GotHKList(str);
            return listZZ;
        }

        public TradingType tradingType
        {
            get;set;
        }

        public List<string> IndexList
        {
            get
            {
                return _indexList;
            }
            set
            {
                _indexList = value;
            }
        }
    }
}
