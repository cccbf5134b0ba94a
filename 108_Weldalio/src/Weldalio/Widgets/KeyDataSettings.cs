/*
 * Lets the user edit which fields are shown for a quotation key, using two panels: the chosen
 * fields and the fields still available to add. Clicking a field's border moves it from one panel
 * to the other, and the move is recorded in AddFields or DeleteFields. SaveFieldConfig then hands
 * these lists to StatusBoardXmlLoader under the current key. The fields setter reads definitions
 * by _key, so SetFields should be called before fields is assigned. The OK and cancel buttons pass
 * the decision to ViewParent when it is a HeapGridLayout.
 */
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets.NewFieldGrid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk;
using Weldalio.Sdk.Tip;
using IFiledBoardPosionChanged = Weldalio.Widgets.NewFieldGrid.IFiledBoardPosionChanged;
using ActionType = Weldalio.Widgets.NewFieldGrid.ActionType;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 关键数据设置
    /// </summary>
    public class KeyDataSettings : UserControl, IFieldsSettable, IFiledBoardPosionChanged, ISetFields
    {
        /// <summary>
        /// Shows the currently chosen fields; HasNotCheckedArea shows the definitions that can
        /// still be added.
        /// </summary>
        private KeyDataSettingHelperModule HasCheckedArea;
        private KeyDataSettingHelperModule HasNotCheckedArea;
        private Grid grid;
        private Security _security;
        public bool IskCBoRCyb = false;

        public object ViewParent { get; set; }
        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                // Assigning the same instance returns early; any other value is pushed into both
                // panels.
                if (value == _security)
                {
                    return;
                }
                _security = value;

                HasCheckedArea.Security = _security;
                HasNotCheckedArea.Security = _security;
            }
        }

        public KeyDataSettings()
        {
            grid = new Grid() { Margin = new Thickness(15) };
            _security = Security.BadSecurity;

            // These lists must exist before any click handler runs or ischanged is read, because
            // both use them without null checks.
            AddFields = new List<Field>();
            DeleteFields = new List<Field>();

            CreateDeaultLayout();
        }


        private void CreateDeaultLayout()
        {
            //0.定位Panel
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            // The 10:1 star ratio gives the panels ten-elevenths of the height and leaves the rest
            // for the button row.
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(10, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });


            //1.设置面板
            HasCheckedArea = new KeyDataSettingHelperModule() { HasChecked = true };
            HasNotCheckedArea = new KeyDataSettingHelperModule() { HasChecked = false };

            // Must run after both panels are created, because it subscribes to their GridView
            // instances.
            RegistryEvent();
            //3.装载面板
            Border ruleList = new Border() { BorderThickness = new Thickness(1), Margin = new Thickness(5, 0, 0, 0) };
            Weldalio.UI.Controls.BorderExtension.SetBorderBrushKey(ruleList, BrushKeys.L2);

            Border ruleSetting = new Border() { BorderThickness = new Thickness(1), Margin = new Thickness(0, 0, 5, 0) };
            Weldalio.UI.Controls.BorderExtension.SetBorderBrushKey(ruleSetting, BrushKeys.L2);

            ruleList.Child = HasCheckedArea;
            ruleSetting.Child = HasNotCheckedArea;

            Weldalio.UI.Controls.GridExtension.AddChild(grid, ruleSetting, 0, 0);
            Weldalio.UI.Controls.GridExtension.AddChild(grid, ruleList, 1, 0);
            //4.地板部分

            var okBtn = new OkButton() { Margin = new Thickness(10, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center, Tag = 1, Width = 80 };
            okBtn.set_ui_text("ShowImportWindows.confirm");
            var cancelBtn = new DialogButton() { Margin = new Thickness(10, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center, Tag = 2, Width = 80 };
            cancelBtn.set_ui_text("ShowImportWindows.cancel"); ;
            var restoreBtn = new Weldalio.UI.Controls.DialogButton() { VerticalAlignment = VerticalAlignment.Center, Tag = 2 };
            restoreBtn.set_ui_text("SettingDialog.Restore");

            DockPanel dp = new DockPanel() { LastChildFill = false, VerticalAlignment = VerticalAlignment.Bottom, HorizontalAlignment = HorizontalAlignment.Right };
            Grid.SetColumnSpan(dp, 2);
            Grid.SetRow(dp, 1);

            // With Dock.Right the first child added sits rightmost, so the buttons read restore,
            // OK, cancel from left to right.
            dp.AddChild(cancelBtn, Dock.Right);
            dp.AddChild(okBtn, Dock.Right);
            dp.AddChild(restoreBtn, Dock.Right);
            //5.截止
            this.grid.Children.Add(dp);
            this.Content = grid;
            okBtn.Click += Btn_Click;
            cancelBtn.Click += Btn_Click;
            restoreBtn.Click += BtnReplyDefault_Click;
        }


        private void BtnReplyDefault_Click(object sender, RoutedEventArgs e)
        {
            // Pending changes are dropped because the restored defaults replace them.
            AddFields.Clear();
            DeleteFields.Clear();
            StatusBoardXmlLoader.StatusBoardInstance.RestoreDefault(_key);
            // Going through the fields setter refills both panels from the restored definitions.
            fields = StatusBoardXmlLoader.StatusBoardInstance.ReadSystemConfig.CurrentQuotationDefinitions[_key].ToFields();

            // Sets the flag so that ischanged reports true even though both pending lists are now
            // empty.
            ischanged = true;
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            // Tag values other than 1 or 2 do nothing, and so does a ViewParent that is not a
            // HeapGridLayout.
            switch (Convert.ToInt16((sender as Button).Tag))
            {

                case 1:
                    {
                        (ViewParent as HeapGridLayout)?.SaveCancle();
                        break;
                    }

                case 2:
                    {
                        (ViewParent as HeapGridLayout)?.UnSaveCancle();
                        break;
                    }
            }
        }

        private ICollection<Field> _fields;
        /// <summary>
        /// Used as the definitions key until SetFields replaces it.
        /// </summary>
        private string _key = "SHSZ";
        /// <summary>
        /// 字段集合
        /// </summary>
        public ICollection<Field> fields
        {
            get
            {
                return _fields;
            }
            set
            {
                _fields = value;
                HasCheckedArea.fields = value;
                // The candidate pool combines the current and addable definitions for _key; the
                // unchecked panel receives whatever of these is not in value. Example: current
                // {A,B}, addable {C}, value {A} gives the unchecked panel {B,C}.
                var fieldsall = StatusBoardXmlLoader.StatusBoardInstance.ReadSystemConfig.CurrentQuotationDefinitions[_key].ToFields().ToList();
                    fieldsall.AddRange(StatusBoardXmlLoader.StatusBoardInstance.ReadSystemConfig.CanAddQuotationDefinitions[_key].ToFields());
                HasNotCheckedArea.fields = fieldsall.Where(each => !value.Contains(each)).ToList();
            }
        }

        private bool _ischanged = false;
        /// <summary>
        /// 设置是否改变了
        /// </summary>
        public bool ischanged
        {
            get
            {
                // Uses non-short-circuit | to give true when the explicit flag is set or any add
                // or delete is pending.
                return _ischanged | AddFields.Count > 0 | DeleteFields.Count > 0;
            }
            set
            {
                _ischanged = value;
            }
        }




        /// <summary>
        /// 注册事件
        /// </summary>
        private void RegistryEvent()
        {
            (HasCheckedArea?.GridView as CheckBoxPanel).OnFieldBorderClick += KeyDataSettings_OnFieldBorderClick;
            (HasNotCheckedArea?.GridView as CheckBoxPanel).OnFieldBorderClick += KeyDataSettings_OnFieldBorderClick;
        }

        public List<Field> AddFields;
        public List<Field> DeleteFields;
        private void KeyDataSettings_OnFieldBorderClick(Field field, ActionType actionType)
        {
            switch (actionType)
            {
                case ActionType.Add:
                    //不存在则添加
                    {
                        // The field is first removed from the available panel. If that removal
                        // returns false, a tip is shown and neither panel nor list changes.
                        if ((HasNotCheckedArea?.GridView as CheckBoxPanel).DeleteFiledBorder(field) == false)
                        {
                            TippBox.Show("ChartGroupWidget.MoreLessLimmitBySix", this, System.Windows.Controls.Primitives.PlacementMode.Center);
                        }
                        else
                        {
                            (HasCheckedArea?.GridView as CheckBoxPanel).AddFiledBorder(field);

                            // A field that is still pending deletion is taken off DeleteFields
                            // instead of being logged as an addition.
                            if (!DeleteFields.Remove(field))
                                AddFields.Add(field);
                        }
                    }
                    // Removing a pending deletion cancels it, so a field that is deleted and then
                    // re-added leaves both lists unchanged.
                    break;
                case ActionType.Delete:
                    //存在则删除
                    {
                        // The same removal check applies in reverse: the field must leave the
                        // chosen panel before it is shown as available again.
                        if ((HasCheckedArea?.GridView as CheckBoxPanel).DeleteFiledBorder(field) == false)
                        {
                            TippBox.Show("ChartGroupWidget.MoreLessLimmitBySix", this, System.Windows.Controls.Primitives.PlacementMode.Center);
                        }
                        else
                        {
                            (HasNotCheckedArea?.GridView as CheckBoxPanel).AddFiledBorder(field);

                            // Each successful delete adds an entry here, whether or not the field
                            // had been added earlier in this session.
                            DeleteFields.Add(field);
                        }
                    }
                    break;

            }
        }

        /// <summary>
        /// 保存字段配置
        /// </summary>
        public void SaveFieldConfig()
        {
            // Additions are written before deletions. Neither list is cleared here, so both keep
            // their contents after saving.
            if (AddFields.Count > 0)
            {
                StatusBoardXmlLoader.StatusBoardInstance.AddFileds(AddFields, _key);
            }
            if (DeleteFields.Count > 0)
            {
                StatusBoardXmlLoader.StatusBoardInstance.DeleteFileds(DeleteFields, _key);
            }
        }

        public void SetFields(string Key)
        {
            // Only stores the key and does not reload the panels, so fields must be assigned
            // afterwards for the panels to match the new key.
            _key = Key;
        }
    }
}
