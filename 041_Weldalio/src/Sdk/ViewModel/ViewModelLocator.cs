/*
 * Holds a list of three fixed labels for data binding. The constructor fills it, and the static
 * CurIntance field gives views one shared instance.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Weldalio.Sdk.ViewModel
{
    public class ViewModelLocator : BaseNotifyPropertyChanged
    {
        private List<string> _dataList;
        public List<string> DataList
        {
            get { return _dataList; }
            // Only reassigning DataList notifies bindings; adding to or clearing the plain List
            // raises no event.
            set { _dataList = value; RaisePropertyChanged("DataList"); }
        }
        public ViewModelLocator()
        {
            GetDataList();
        }

        //公开静态属性，可以在视图里面通过数据绑定访问的这个属性就可以
        public static ViewModelLocator CurIntance = new ViewModelLocator();

        private void GetDataList()
        {
            // On the constructor's call DataList is still null, so the else branch assigns a new
            // list.
            if (DataList != null)
            {
                DataList.Clear();
            }
            else
            {
                DataList = new List<string>();
            }

            DataList.Add("分时");
            DataList.Add("日线");
            DataList.Add("周线");
        }
    }
}
