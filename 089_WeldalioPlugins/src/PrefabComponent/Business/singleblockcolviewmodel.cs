/*
 * View model behind the SingleBlockCol view. It holds the menu items, the block model the view
 * binds into, and a popup view model that the Set methods configure by forwarding. The view
 * handles no business actions itself. It invokes the public delegate fields here when a block is
 * chosen, auto refresh is toggled, manual refresh is clicked or the menu is about to open, and the
 * owner of this view model supplies them.
 */
using PrefabComponent.Base;
using PrefabComponent.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace PrefabComponent.Business
{
    public class SingleBlockColViewModel : BaseViewModel
    {
        #region public


        /// <summary>
        /// Null until assigned; nothing in this class creates the list.
        /// </summary>
        public ObservableCollection<MenuItemData> MenuList
        {
            get => __menuList;
            set
            {
                if (Equals(this.MenuList, value))
                {
                    return;
                }

                SetProperty(ref __menuList, value);
            }
        }

        /// <summary>
        /// These are public delegate fields rather than events, so any holder can assign or replace
        /// them. The view invokes each one with a null check.
        /// </summary>
        public EventHandler OnBlockChangedEvent;
        public EventHandler<BussinessEventArgs> AutoRefreshCheckedChangedEvent;
        public EventHandler ManualRefreshClickedEvent;

        /// <summary>
        /// 菜单打开后事件
        /// </summary>
        public EventHandler BeforeMenuOpenedEvent;

        public SingleBlockColModel SingleBlockColModel
        {
            get
            {
                return this._singleBlockColModel;
            }
            set
            {
                if (Equals(_singleBlockColModel, value))
                {
                    return;
                }

                SetProperty(ref _singleBlockColModel, value);
            }
        }


        public PopupItemsViewModel PopupViewModel
        {
            get => popupViewModel;
            set
            {
                if (Equals(popupViewModel, value))
                {
                    return;
                }

                SetProperty(ref popupViewModel, value);
            }
        }

        public void SetTitle(string title)
        {
            this.PopupViewModel.SetTitle(title);
        }

        public void SetPopupCancelBtnKey(string key)
        {
            this.PopupViewModel.SetCancelBtnKey(key);
        }

        public void SetPopupItems(List<string> items)
        {
            this.PopupViewModel.SetItems(items);
        }

        /// <summary>
        /// An omitted cornerRadius is default(CornerRadius), so every corner is square.
        /// </summary>
        public void SetSizeAndInterval(int width, int height, int interval, CornerRadius cornerRadius = default)
        {
            this.PopupViewModel.SetSize(width, height);
            this.PopupViewModel.SetInterval(interval);
            this.PopupViewModel.SetBorderCornerRadius(cornerRadius);
        }

        public void SetSelectKey(string key)
        {
            this.PopupViewModel.SetSelectedKey(key);
        }

        /// <summary>
        /// Each call adds another handler with +=, so calling it twice makes both handlers run.
        /// Handlers stay attached to the current PopupViewModel even if that property is later
        /// replaced.
        /// </summary>
        public void SetSelectChangedFunc(Action<string> selectChanged)
        {
            this.PopupViewModel.SelectedOnChanged += selectChanged;
        }

        #endregion

        #region private

        private SingleBlockColModel _singleBlockColModel = new SingleBlockColModel();
        private PopupItemsViewModel popupViewModel = new PopupItemsViewModel();

        private ObservableCollection<MenuItemData> __menuList;


        #endregion

    }
}
