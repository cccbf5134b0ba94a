/*
 * Plain data for a nested menu, plus a one-object event payload. MenuItemData raises change
 * notifications for its header, tag and child list. SingleBlockCol passes a clicked item's Tag to
 * OnBlockChangedEvent inside a BussinessEventArgs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.ObjectModel;

namespace PrefabComponent.Business
{
    public class MenuItemData : ObservableObject
    {
        #region public

        public string Header
        {
            get => header;
            set
            {
                // Ordinal comparison means headers that differ only by case still count as a
                // change and notify.
                if (string.Equals(header, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetProperty(ref header, value);
            }
        }

        public object Tag
        {
            get => tag;
            set
            {
                if (object.Equals(tag, value))
                {
                    return;
                }

                SetProperty(ref tag, value);
            }
        }


        /// <summary>
        /// Starts as null because the field has no initializer, so a caller must assign a
        /// collection before adding items.
        /// </summary>
        public ObservableCollection<MenuItemData> Children
        {
            get => children;
            set
            {
                if (Equals(children, value))
                {
                    return;
                }

                SetProperty(ref children, value);
            }
        }

        public MenuItemData()
        {

        }




        #endregion


        #region private


        private string header;
        private object tag;
        private ObservableCollection<MenuItemData> children;

        #endregion
    }

    public class BussinessEventArgs : EventArgs
    {
        public object Data { get; set; }


        public BussinessEventArgs(object data)
        {
            this.Data = data;
        }
    }
}
