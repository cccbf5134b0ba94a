/*
 * View model for the system settings page. It exposes lookup tables for the default-open and
 * mouse-wheel choices, and the constructor builds the hot-key rows from
 * HotKeyManager.HotKeyGlobalValueList. Each row combines the stored key value and enable flag with
 * metadata read from the HotKeyDescriptorAttribute on its enum member. Assigning a different
 * collection raises PropertyChanged for HotKeyModelsList.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.FuturePro;
using Weldalio.Util;

namespace Weldalio.CompositeControl.SystemSetting
{
    public class SystemSettingViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private System.Collections.ObjectModel.ObservableCollection<HotKeyModel> hotKeyModelsList;
        public System.Collections.ObjectModel.ObservableCollection<HotKeyModel> HotKeyModelsList
        {
            get
            {
                return this.hotKeyModelsList;
            }
            set
            {
                // The comparison is by reference, so assigning the same collection raises nothing.
                if ((this.hotKeyModelsList != value))
                {
                    this.hotKeyModelsList = value;
                    this.OnPropertyChanged("HotKeyModelsList");
                }
            }
        }

        public SystemSettingViewModel()
        {
            this.GetHotKeyModelsByDic();
        }

        /// <summary>
        /// Maps each of the three DefaultOpenType names to its description.
        /// </summary>
        public Dictionary<string, string> DefaultOpenTypeDic { get; set; } = new Dictionary<string, string>
        {
            {
                DefaultOpenType.NotOpen.ToString(),
                DefaultOpenType.NotOpen.GetDescription()
            },
            {
                DefaultOpenType.TiltAtBottom.ToString(),
                DefaultOpenType.TiltAtBottom.GetDescription()
            },
            {
                DefaultOpenType.Percentage.ToString(),
                DefaultOpenType.Percentage.GetDescription()
            },
        };
        /// <summary>
        /// 鼠标滚轮操作
        /// </summary>
        public List<string> Wheellist { get; set; } = new List<string>() {
            WheelOperation.Zoom.GetDescription(),
            WheelOperation.Scroll.GetDescription(),
        };

        public System.Collections.ObjectModel.ObservableCollection<HotKeyModel> GetHotKeyModelsByDic()
        {
            // The list is built only while it is null; later calls return the same collection
            // without rereading HotKeyManager.
            if (this.HotKeyModelsList == null)
            {
                this.HotKeyModelsList = new System.Collections.ObjectModel.ObservableCollection<HotKeyModel>();
                // Rows follow the enum's numeric order, not the order of the stored list.
                foreach (GlobalHotKeyModel itemInfoModel in HotKeyManager.HotKeyGlobalValueList.OrderBy(o => o.GlobalHotkeyEnum))
                {
                    HotKeyModel hotKeyMode = new HotKeyModel();
                    // Reflection reads the attributes declared on the enum member's field, and
                    // att[0] takes the first, so each member is expected to carry one.
                    HotKeyDescriptorAttribute[] att = itemInfoModel.GlobalHotkeyEnum.GetType().GetField(itemInfoModel.GlobalHotkeyEnum.ToString()).GetCustomAttributes(typeof(HotKeyDescriptorAttribute), true) as HotKeyDescriptorAttribute[];
                    hotKeyMode.KeyType = att[0].KeyType;
                    hotKeyMode.Description = att[0].Description;
                    hotKeyMode.IsTextBox = att[0].IsTextBox;
                    hotKeyMode.IsUserControlEnable = att[0].IsUserControlEnable;
                    hotKeyMode.IsSystemHotKey = att[0].IsSystemHotkey;
                    // System keys are explained as still working when disabled, and others read
                    // "正常". A value of "无" then clears the text, so a system key with value "无"
                    // ends with an empty explanation.
                    if (hotKeyMode.IsSystemHotKey)
                        hotKeyMode.Explain.ExplainText = "系统快捷键，未启用仍生效";
                    else
                        hotKeyMode.Explain.ExplainText = "正常";
                    hotKeyMode.Hotkey = itemInfoModel.GlobalHotkeyEnum;
                    hotKeyMode.HotKeyValue = itemInfoModel.GlobalHotKeyValue;
                    if (hotKeyMode.HotKeyValue == "无")
                        hotKeyMode.Explain.ExplainText = string.Empty;
                    hotKeyMode.IsHotKeyEnable = itemInfoModel.GlobalEnable;
                    this.HotKeyModelsList.Add(hotKeyMode);
                }
            }
            return this.HotKeyModelsList;
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot leave it null.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
