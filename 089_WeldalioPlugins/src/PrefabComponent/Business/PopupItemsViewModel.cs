using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace PrefabComponent.Business
{
    /// <summary>
    /// The pick-one pop-up of a ready-made component (the block column's colour palette): a title,
    /// the item keys laid out at a size and interval, a cancel button's key and the selected key,
    /// whose change is told to the component.
    /// </summary>
    public class PopupItemsViewModel : ObservableObject
    {
        private string title;
        private string cancelBtnKey;
        private string selectedKey;
        private int itemWidth;
        private int itemHeight;
        private int interval;
        private CornerRadius borderCornerRadius;

        public ObservableCollection<string> Items { get; } = new ObservableCollection<string>();

        public string Title { get => title; set => SetProperty(ref title, value); }

        public string CancelBtnKey { get => cancelBtnKey; set => SetProperty(ref cancelBtnKey, value); }

        public int ItemWidth { get => itemWidth; set => SetProperty(ref itemWidth, value); }

        public int ItemHeight { get => itemHeight; set => SetProperty(ref itemHeight, value); }

        public int Interval { get => interval; set => SetProperty(ref interval, value); }

        public CornerRadius BorderCornerRadius { get => borderCornerRadius; set => SetProperty(ref borderCornerRadius, value); }

        /// <summary>The picked key; a change (a pick or the cancel button's empty key) is told through SelectedOnChanged.</summary>
        public string SelectedKey
        {
            get => selectedKey;
            set
            {
                if (SetProperty(ref selectedKey, value))
                {
                    SelectedOnChanged?.Invoke(value);
                }
            }
        }

        public event Action<string> SelectedOnChanged;

        public void SetTitle(string value) => Title = value;

        public void SetCancelBtnKey(string key) => CancelBtnKey = key;

        public void SetItems(System.Collections.Generic.List<string> items)
        {
            Items.Clear();
            foreach (string item in items)
            {
                Items.Add(item);
            }
        }

        public void SetSize(int width, int height)
        {
            ItemWidth = width;
            ItemHeight = height;
        }

        public void SetInterval(int value) => Interval = value;

        public void SetBorderCornerRadius(CornerRadius radius) => BorderCornerRadius = radius;

        /// <summary>Marks the key as picked without telling SelectedOnChanged (the component's stored choice).</summary>
        public void SetSelectedKey(string key)
        {
            selectedKey = key;
            OnPropertyChanged(nameof(SelectedKey));
        }
    }
}
