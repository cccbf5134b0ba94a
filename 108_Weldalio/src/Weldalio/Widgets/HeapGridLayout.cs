/*
 * Wraps a lazily built HeapGrid in a title bar whose settings icon opens a menu to expand or
 * shrink the grid, or to open a field configuration dialog. The current key, which defaults to
 * "SHSZ", selects the per-key status and field definitions held by
 * StatusBoardXmlLoader.StatusBoardInstance, and the menu handlers update them. The title label
 * text is rebuilt from its prefix before the first full-width bracket, plus a suffix taken from
 * the stored status or from the grid's check event. The dialog's close button goes through
 * UnSaveCancle, which offers to save when anything changed, then pushes the chosen fields to the
 * store and the grid and restarts the grid's data feed.
 */
using System;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using Weldalio.UI.Controls;
using Weldalio.Sdk.Common;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Util;
using Weldalio.Widgets.NewFieldGrid;
using BoxPanelShowViewBase = Weldalio.Widgets.NewFieldGrid.BoxPanelShowViewBase;
using UserStatus = Weldalio.Widgets.NewFieldGrid.UserStatus;
using NotifyType = Weldalio.Sdk.NotifyType;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Trade-interface members are forwarded to the HeapGrid from GridView, while header visibility
    /// is applied to the title bar instead.
    /// </summary>
    public class HeapGridLayout : BoxPanelShowViewBase, ISetFields, ISetHeaderVisibility, ITradeInterface
    {
        /// <summary>
        /// Title bar, created on first read of HeaderLayout; the title-text methods read and
        /// rewrite the first child of its dock_header as a Label.
        /// </summary>
        ModuleBlock moduleBlock;
        HeapGrid heapGrid;
        Label setting;
        Visibility _headerVisibility;
        /// <summary>
        /// Holds the current config dialog so the close handler, UnSaveCancle, SaveCancle and
        /// MakeNotifyBox can reach its content and owner; each OnHandleConfig call replaces it.
        /// </summary>
        WeldalioWindow configwindow;
        public override UIElement GridView
        {
            get
            {
                // The grid is created and subscribed to OnCheckHappened once, and later reads
                // return the same instance, which the HeapGrid casts in the menu handlers rely on.
                if (heapGrid == null)
                {
                    heapGrid = new HeapGrid(null);
                    heapGrid.OnCheckHappened += HeapGrid_OnCheckHappened;
                }
                return heapGrid;
            }
        }
        /// <summary>
        /// Keeps the title prefix and swaps the suffix: id 0 gets the suffix UpdateTitleBarText
        /// uses for Open, and any other id gets the other one. For example, "X（A）" splits at the
        /// full-width bracket to "X" before the new suffix is appended, so suffixes don't pile up.
        /// </summary>
        private void HeapGrid_OnCheckHappened(int id)
        {
            var head = (moduleBlock.dock_header.Children[0] as Label)?.Content.ToString();
            head = head.Split(new string[] { "（" }, StringSplitOptions.None).FirstOrDefault();
            if (id == 0)
                (moduleBlock.dock_header.Children[0] as Label).Content = head + "（展开）".Convert<string>();
            else
                (moduleBlock.dock_header.Children[0] as Label).Content = head + "（收起）".Convert<string>();
        }
        /// <summary>
        /// Reading this builds the title bar on first access, so it is not null after the first
        /// read.
        /// </summary>
        public override UIElement HeaderLayout { get { if (moduleBlock == null) { MakeTitleBar(); } return moduleBlock; } }
        public Visibility HeaderVisibility
        {
            get
            {
                return _headerVisibility;
            }
            set
            {
                _headerVisibility = value;
                // Reading HeaderLayout builds the title bar if needed, so the stored visibility is
                // applied even before the bar has been shown.
                if (HeaderLayout != null)
                {
                    HeaderLayout.Visibility = _headerVisibility;
                }
            }
        }
        public bool IsDataFromSuperTradeCache {
            get => (GridView as ITradeInterface).IsDataFromSuperTradeCache;
            set => (GridView as ITradeInterface).IsDataFromSuperTradeCache = value;
        }
        public DateTime CurTime {
            get => (GridView as ITradeInterface).CurTime;
            set => (GridView as ITradeInterface).CurTime = value;
        }
        /// <summary>
        /// Lookup key for status and field definitions in the store, replaced by SetFields.
        /// SetFields hides the settings icon for "global", and UpdateTitleBarText drops the suffix
        /// for QuotationLayoutKeys.@global.
        /// </summary>
        private string _key = "SHSZ";
        public HeapGridLayout() { }
        /// <summary>
        /// Picks the suffix from the stored status for _key, using status value 0 when the key has
        /// no entry. It reads moduleBlock directly, so the title bar must already exist.
        /// </summary>
        public void UpdateTitleBarText()
        {
            UserStatus status = 0;
            if (StatusBoardXmlLoader.StatusBoardInstance.ReadUserConfig.Status.ContainsKey(_key))
            {
                status = (UserStatus)StatusBoardXmlLoader.StatusBoardInstance.ReadUserConfig.Status[_key];
            }
            string endName = _key == QuotationLayoutKeys.@global ? "" : ((status == UserStatus.Open) ? "（展开）" : "（收起）");
            var head = (moduleBlock.dock_header.Children[0] as Label)?.Content.ToString();
            head = head.Split(new string[] { "（" }, StringSplitOptions.None).FirstOrDefault();

            (moduleBlock.dock_header.Children[0] as Label).Content = head + endName;
        }

        /// <summary>
        /// The context menu is kept in the settings label's Tag and left empty here, so its items
        /// are built on the first click.
        /// </summary>
        private void MakeTitleBar()
        {
            this.setting = new Label
            {
                Height = 16,
                Width = 16,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            moduleBlock = new ModuleBlock("", setting);
            moduleBlock.Set_Ui_Text("GridFieldView.KeyData");
            ContextMenu contextMenu = new ContextMenu();
            contextMenu.PlacementTarget = setting;
            setting.Tag = contextMenu;
            setting.PreviewMouseLeftButtonDown += Setting_PreviewMouseLeftButtonDown;
            setting.Content = new WeldalioIcon("System.NewMenu");
        }

        /// <summary>
        /// Reads Status[_key] through the indexer, so the key must already have a status entry.
        /// Status 0 checks the open item and any other value checks the shrink item, and the title
        /// suffix is refreshed through HeapGrid_OnCheckHappened so the title matches the check
        /// marks.
        /// </summary>
        private void CreateSettingMenu(ContextMenu contextMenu)
        {
            contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            UserStatus works = StatusBoardXmlLoader.StatusBoardInstance.ReadUserConfig.Status[_key];
            MenuItem itemopen = new MenuItem();
            itemopen.set_header_text("GridFieldView.KeyDataSettingOPening");
            MenuItem itemshrink = new MenuItem();
            itemshrink.set_header_text("GridFieldView.KeyDataSettingClosing");
            MenuItem itemCoinfig = new MenuItem();
            itemCoinfig.set_header_text("GridFieldView.KeyDataSetting");
            // The open and shrink items act like radio buttons: each click checks itself and
            // clears the other two items.
            itemopen.Click +=
                (s1, e1) =>
                {
                    OnHandleOpen();
                    (s1 as MenuItem).IsChecked = true;
                    itemshrink.IsChecked = false;
                    itemCoinfig.IsChecked = false;
                };
            itemshrink.Click += (s1, e1) =>
            {
                OnHandleShrink();
                (s1 as MenuItem).IsChecked = true;
                itemopen.IsChecked = false;
                itemCoinfig.IsChecked = false;
            };
            itemCoinfig.Click += (s1, e1) =>
            {
                OnHandleConfig();
            };
            if (works == 0)
            {
                itemopen.IsChecked = true;
                itemshrink.IsChecked = false;
                HeapGrid_OnCheckHappened(0);
            }
            else
            {
                itemshrink.IsChecked = true;
                itemopen.IsChecked = false;
                HeapGrid_OnCheckHappened(1);
            }
            itemopen.IsChecked = (works == 0) ? true : false;
            itemshrink.IsChecked = (works == 0) ? false : true;
            contextMenu.Items.Add(itemopen);
            contextMenu.Items.Add(itemshrink);
            contextMenu.Items.Add(itemCoinfig);
            // For the Fund, Bonds, KeZhuan_Bonds and BeiJing_KeZhuan_Bonds keys, the configuration
            // item is hidden, leaving only expand and shrink.
            if (_key.Equals(QuotationLayoutKeys.Fund) || _key.Equals(QuotationLayoutKeys.Bonds) || _key.Equals(FieldGridLayoutKeys.KeZhuan_Bonds) || _key.Equals(FieldGridLayoutKeys.BeiJing_KeZhuan_Bonds))
            {
                itemCoinfig.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// The menu is built only while it has no items, so later clicks reuse it, and its check
        /// marks then follow clicks rather than the store.
        /// </summary>
        private void Setting_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var contex = (sender as Label).Tag as ContextMenu;
            if (contex.Items.Count == 0)
            {
                CreateSettingMenu(contex);
            }
            contex.IsOpen = true;
        }
        /// <summary>
        /// Marks the change as user-driven before hiding the grid, then records Shrink for _key.
        /// </summary>
        private void OnHandleShrink()
        {
            ((GridView as HeapGrid)).IsUserOperation = true;
            (GridView as HeapGrid)?.HideLayout();
            StatusBoardXmlLoader.StatusBoardInstance.SetCurrentUserSatus(UserStatus.Shrink, _key);
        }
        /// <summary>
        /// Records Open for _key first, then clears the user-operation flag and opens the grid.
        /// </summary>
        private void OnHandleOpen()
        {
            StatusBoardXmlLoader.StatusBoardInstance.SetCurrentUserSatus(UserStatus.Open, _key);
            (GridView as HeapGrid).IsUserOperation = false;
            (GridView as HeapGrid)?.OPenLayout();
        }

        /// <summary>
        /// Opens a modal 450x430 dialog hosting KeyDataSettings for _key. If the stored status is
        /// Shrink, the starting fields come from the stored definitions for _key; otherwise they
        /// come from the grid's current fields.
        /// </summary>
        private void OnHandleConfig()
        {
            configwindow = new WeldalioWindow(is_need_resize_border: true, topmost: false) { Width = 450, Height = 430, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            configwindow.SetTitleContentByKey("GridFieldView.KeyDataSettingTitle");
            KeyDataSettings keyDataSetting = new KeyDataSettings();
            (keyDataSetting as ISetFields).SetFields(_key);
            keyDataSetting.ViewParent = this;
            keyDataSetting.IskCBoRCyb = (GridView as HeapGrid).IsKcbOrCyb;
            keyDataSetting.security = (GridView as ISecuritySettable).Security;
            if ((StatusBoardXmlLoader.StatusBoardInstance.ReadUserConfig.Status[_key]) == UserStatus.Shrink)
            {
                keyDataSetting.fields = StatusBoardXmlLoader.StatusBoardInstance.ReadUserConfig.CurrentQuotationDefinitions[_key].ToFields();
            }
            else
            {
                keyDataSetting.fields = (GridView as IFieldsSettable).fields;
            }
            configwindow.HideMaxAndMinBtn();
            configwindow.Content = keyDataSetting;
            configwindow.EnableEscapeQuit();
            configwindow.Owner = Window.GetWindow(this);
            // The close button is hooked once the window has loaded, so closing through that
            // button runs UnSaveCancle.
            configwindow.Loaded += (s, e) =>
             {
                 configwindow.CloseButton.Click += CloseButton_Click;
             };
            configwindow.ShowDialog();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            UnSaveCancle();
        }
         /// <summary>
         /// Builds a confirm box centred on the config dialog's owner. An empty key hides that
         /// button, and the caller shows the returned window.
         /// </summary>
         WeldalioWindow MakeNotifyBox(string showText, string left, string right)
        {
            var tipsnotify = new NotifyBox()
            {
                Mode = NotifyType.Confirm
            };

            tipsnotify.MessageContent.set_ui_text(showText);
            tipsnotify.MessageContent.TextWrapping = TextWrapping.Wrap;
            tipsnotify.MessageTitle.Visibility = Visibility.Collapsed;
            if (string.IsNullOrEmpty(left) == true)
            {
                tipsnotify.LeftButton.Visibility = Visibility.Collapsed;

            }
            if (string.IsNullOrEmpty(right) == true)
            {
                tipsnotify.RightButton.Visibility = Visibility.Collapsed;
            }
            tipsnotify.LeftButton.SetContentKey(left);
            tipsnotify.RightButton.SetContentKey(right);
            var icon = new WeldalioIcon("DrawingGroup.About")
            {
                SizePattern = IconSizePattern.Normal
            };
            tipsnotify.ImageLabel.Content = icon;
            tipsnotify.ImageLabel.Visibility = Visibility.Visible;
            tipsnotify.ImageLabel.VerticalContentAlignment = VerticalAlignment.Center;
            tipsnotify.ImageLabel.HorizontalContentAlignment = HorizontalAlignment.Left;
            var module_window1 = tipsnotify.MakeNotifyWindow(tipsnotify, 310, 140, WindowStartupLocation.CenterOwner, ((Window)configwindow).Owner, "提示");
            module_window1.Loaded += (sender3, e3) => { module_window1.CaptionBar.logo_image_box.Visibility = Visibility.Collapsed; };
            module_window1.ShowInTaskbar = false;
            return module_window1;
        }
        /// <summary>
        /// Prompts only if the settings view, or any CheckBoxPanel found under it, reports a
        /// change. On a true dialog result it saves, stores the first checked panel's actual fields
        /// for _key, gives them to the grid and restarts its feed, and the dialog closes in every
        /// case.
        /// </summary>
        public void UnSaveCancle()
        {
            var configContent = (configwindow.Content as KeyDataSettings);
            var CheckPanels = Helpers.find_logic_children<NewFieldGrid.CheckBoxPanel>(configContent);
            if (configContent.ischanged || CheckPanels.Where(it => it.ischanged).Count() > 0)
            {
                var dialog = MakeNotifyBox("GridFieldView.KeyDataTips", "Common.DialogSave", "Common.DialogNotSave");
                var box = dialog.ShowDialog();
                if (box == true)
                {
                    var _newFieldGrid = CheckPanels.FirstOrDefault(it => it.HasChecked);
                    configContent.SaveFieldConfig();
                    var fileds = _newFieldGrid.GetActualFields();
                    StatusBoardXmlLoader.StatusBoardInstance.AddFileds(fileds, _key);
                    (GridView as HeapGrid).UpdateFileds(fileds);
                    (GridView as HeapGrid).RestartDataFeed();
                }
            }
            configwindow.Close();
        }
        /// <summary>
        /// Runs the same save path as UnSaveCancle without asking, then closes the dialog.
        /// </summary>
        public void SaveCancle()
        {
            var configContent = (configwindow.Content as KeyDataSettings);
            var CheckPanels = Helpers.find_logic_children<NewFieldGrid.CheckBoxPanel>(configContent);
            var _newFieldGrid = CheckPanels.FirstOrDefault(it => it.HasChecked);
            configContent.SaveFieldConfig();
            var fileds = _newFieldGrid.GetActualFields();
            StatusBoardXmlLoader.StatusBoardInstance.AddFileds(fileds, _key);
            (GridView as HeapGrid).UpdateFileds(fileds);
            (GridView as HeapGrid).RestartDataFeed();
            configwindow.Close();
        }
        /// <summary>
        /// Uses setting directly, so the title bar must be built before the key is set; the key is
        /// then forwarded to the grid.
        /// </summary>
        public void SetFields(string Key)
        {
            _key = Key;
            setting.Visibility = (Key == "global") ? Visibility.Collapsed : Visibility.Visible;
            (heapGrid as ISetFields).SetFields(Key);
        }
    }
}
