/*
 * Hosts a two-list drag settings panel for choosing which position columns are shown and in what
 * order, with reset, discard and save buttons beneath it. The selection is stored as a
 * comma-joined string of field IDs. The futures flag picks the config model: the option model when
 * it is false, the futures model otherwise. SetDefaultShowItemsCollection turns that string and
 * the field dictionary into default and current left/right lists and pushes them into the drag
 * control, and saving joins the control's selected IDs back into the same string. IsConfigChanged
 * compares the two forms so CheckHasUnSave can ask before leaving, and a small module class at the
 * end maps a widget key to its widget.
 */
using Weldalio.Core;
using Weldalio.CompositeControl;
using Weldalio.CompositeControl.Contorls;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.StandardWindows;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Flight.Base;
using static Jalsavan.Sdk.AppService;
using DragItemModel = Weldalio.Sdk.DragItemModel;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 持仓列表显示字段设置
    /// </summary>
    public class PositionSettingControl : Grid
    {
        /// <summary>
        /// 移除显示的字段
        private List<Field> _unShowFields;
        /// <summary>
        /// 全部字段
        private Dictionary<uint, Field> _allItemsDic;
        //分页拖拽控件
        private DragSettingCtl _dragSettingCtl;
        /// <summary>
        /// 右侧已显示的默认字段
        /// <summary>
        private List<DragItemModel> _rightDefaultList;
        /// <summary>
        /// 左侧默认字段
        /// <summary>
        private List<DragItemModel> _leftDefaultList;
        /// <summary>
        /// 左侧已选择字段
        /// <summary>
        private List<DragItemModel> _leftItems;
        /// <summary>
        /// 右侧已选择字段
        /// <summary>
        private List<DragItemModel> _rightItems;
        private bool _isFutures = true;
        /// <summary>
        /// All three arguments are stored before Init runs, because Init builds the lists from them
        /// straight away; the dictionary and exclusion list are held by reference.
        /// </summary>
        public PositionSettingControl(Dictionary<uint, Field> ParentAllItemsDic, List<Field> unShowFields, bool isFutures = true)
        {
            _allItemsDic = ParentAllItemsDic;
            _unShowFields = unShowFields;
            _isFutures = isFutures;
            Init();
        }

        /// <summary>
        /// Rebuilds all four lists from scratch and hands the current pair to the drag control. It
        /// runs at start-up and again whenever unsaved edits are discarded, so it replaces the
        /// lists rather than adding to them.
        /// </summary>
        private void SetDefaultShowItemsCollection()
        {
            string posNames = string.Empty;
            if (!_isFutures)
            {
                posNames = ConfigAccessor.GetProperty<Flight.Base.OptionPositionItemsConfigModel, string>(s => s.PositionItems.PositionItemsID);
            }
            else
            {
                posNames = ConfigAccessor.GetProperty<Flight.Base.PositionItemsConfigModel, string>(s => s.PositionItems.PositionItemsID);
            }
            _rightDefaultList = new List<DragItemModel>();
            _leftDefaultList = new List<DragItemModel>();
            _leftItems = new List<DragItemModel>();
            _rightItems = new List<DragItemModel>();
            // Defaults depend on the exclusion list alone: fields not excluded go right (shown)
            // and excluded ones go left, in the dictionary's enumeration order.
            foreach (var item in _allItemsDic)
            {
                //获取不显示的字段
                if (_unShowFields.Where(dr => dr.FieldID == item.Key).Count() == 0)
                {
                    _rightDefaultList.Add(new DragItemModel
                    {
                        DisplayName = GetDisPlayName(item.Value),
                        ID = item.Key.ToString(),
                    });
                }
                else
                {
                    _leftDefaultList.Add(new DragItemModel
                    {
                        DisplayName = GetDisPlayName(item.Value),
                        ID = item.Key.ToString(),
                    });
                }

            }

            // A stored string takes precedence over the defaults. Each comma piece is kept only if
            // it parses as a uint and names a dictionary field, and stored order is kept; for
            // example, "12,abc,5,999" with 5 and 12 present and 999 absent gives right items 12
            // then 5.
            if (!string.IsNullOrEmpty(posNames))
            {
                foreach (string name in posNames.Split(','))
                {
                    uint id;
                    if (uint.TryParse(name, out id) && _allItemsDic.ContainsKey(id))
                    {
                        _rightItems.Add(new DragItemModel
                        {
                            DisplayName = GetDisPlayName(_allItemsDic[id]),
                            ID = id.ToString(),
                        });
                    }

                };

            }
            else
            {
                // With nothing stored, the right side equals the default shown set, built with the
                // same exclusion test as above.
                foreach (var item in _allItemsDic)
                {
                    //获取不显示的字段
                    if (_unShowFields.FindIndex(o => o.FieldID == item.Key) <= -1)
                    {
                        _rightItems.Add(new DragItemModel
                        {
                            DisplayName = GetDisPlayName(item.Value),
                            ID = item.Key.ToString(),
                        });
                    }

                }
            }

            // Every field not already on the right lands on the left, so no field appears on both
            // sides.
            foreach (var item in _allItemsDic)
            {
                //获取不显示的字段
                if (_rightItems.Where(dr => dr.ID == item.Key.ToString()).Count() == 0)
                {
                    _leftItems.Add(new DragItemModel
                    {
                        DisplayName = GetDisPlayName(item.Value),
                        ID = item.Key.ToString(),
                    });
                }

            }

            // The control is created only on the first call, with the default lists fixed at that
            // point. Later calls just replace its items, so the instance that Init adds to the
            // grid stays the one in use.
            if (_dragSettingCtl == null)
            {
                _dragSettingCtl = new DragSettingCtl(2, _leftDefaultList, _rightDefaultList)
                {
                    VerticalAlignment = VerticalAlignment.Top
                };
                _dragSettingCtl.IsAddFrist = false;
                _dragSettingCtl.SelectMinItemsCount = 2;
                _dragSettingCtl.HadChanged = false;
            }

            _dragSettingCtl.SetItems(_leftItems, _rightItems);
        }

        /// <summary>
        /// Two fields get fixed text keys instead of their own display name, and every result goes
        /// through the current-language lookup.
        /// </summary>
        string GetDisPlayName(Field field)
        {
            if (field.FieldID == QuoteFields.futures_rise_one_minutes.FieldID)
            {
                return Languages.GetCurrentLanguageText("涨速");
            }
            else if (field.FieldID == QuoteFields.option_exercise_day.FieldID)
            {
                return Languages.GetCurrentLanguageText("到期日");
            }
            else
            {
                return Languages.GetCurrentLanguageText(field.GetFieldDisplayName());
            }

        }

        /// <summary>
        /// SetDefaultShowItemsCollection must run before the AddChild calls below, since it creates
        /// _dragSettingCtl. The star-sized row holds the drag control and the 30-unit row holds the
        /// buttons.
        /// </summary>
        private void Init()
        {

            this.AddRows(new GridLength(1, GridUnitType.Star), new GridLength(30));
            SetDefaultShowItemsCollection();
            //ok取消
            DockPanel dockPanel = new DockPanel()
            {
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(10, 0, 10, 0),
            };
            //ok取消
            var resetButton = new Button() { Content = "恢复默认", Width = 70, Height = 25, VerticalContentAlignment = VerticalAlignment.Center };
            resetButton.Click += ReSetButton_Click;
            var cancelButton = new Button() { Content = "不保存", Width = 70, Height = 25, VerticalContentAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Right };
            cancelButton.Click += CancelButton_Click;
            var okButton = new OkButton() { Content = "保存", Width = 70, MinWidth = 70, Height = 25, VerticalContentAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(10, 0, 0, 0) };
            okButton.Click += SaveButton_Click;
            dockPanel.AddChild(resetButton);
            // Both buttons are docked right in this order, which puts Save at the far right and
            // the don't-save button to its left.
            dockPanel.AddChild(okButton, Dock.Right);
            dockPanel.AddChild(cancelButton, Dock.Right);
            this.AddChild(_dragSettingCtl, 0, 0);
            this.AddChild(dockPanel, 0, 1);
        }


        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            SavePositionItem();
        }

        /// <summary>
        /// Discarding reloads from config and throws away any unsaved drag edits.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            SetDefaultShowItemsCollection();
        }

        /// <summary>
        /// Reset only restores the default lists the control was built with; nothing reaches config
        /// until Save.
        /// </summary>
        private void ReSetButton_Click(object sender, RoutedEventArgs e)
        {
            _dragSettingCtl.ResetDefaultItems();
        }

        /// <summary>
        /// 判断盘口是否更改
        /// </summary>
        /// <returns></returns>
        private bool IsConfigChanged()
        {
            // Built in the same comma-joined ID form that SavePositionItem writes, so an unchanged
            // selection compares equal to the stored IDs that SetDefaultShowItemsCollection keeps,
            // in their stored order; a different order counts as a change.
            string currentPositions = string.Join(",", _dragSettingCtl.SelectItems.Select(dr => dr.ID)).TrimEnd(',');

            string posNames = string.Empty;
            if (!_isFutures)
            {
                posNames = ConfigAccessor.GetProperty<Flight.Base.OptionPositionItemsConfigModel, string>(s => s.PositionItems.PositionItemsID);
            }
            else
            {
                posNames = ConfigAccessor.GetProperty<Flight.Base.PositionItemsConfigModel, string>(s => s.PositionItems.PositionItemsID);
            }
            if (!string.IsNullOrEmpty(posNames))
            {
                // Stored IDs are filtered as on load and re-rendered through uint.Parse. For
                // example, "05,abc,12" becomes "5,12", which matches the IDs the control holds
                // after loading, so padding or junk in the stored string does not count as a
                // change.
                string storedStr = string.Join(",", posNames.Split(',').Where(s => { uint id; return uint.TryParse(s, out id) && _allItemsDic.ContainsKey(id); }).Select(s => uint.Parse(s).ToString()));
                return currentPositions != storedStr;
            }
            else
            {
                // With nothing stored, the comparison is against the default shown set, which is
                // also what was loaded into the right list in that case.
                string rightStr = string.Join(",", _rightDefaultList.Select(dr => dr.ID)).TrimEnd(',');
                return currentPositions != rightStr;
            }
        }


        /// <summary>
        /// Returns false only when the dialog result is neither Yes nor No. Otherwise the edits are
        /// saved on Yes or dropped by reloading from config on No, and it returns true; it also
        /// returns true when nothing changed. The type argument only prefixes the prompt text.
        /// </summary>
        public bool CheckHasUnSave(string type)
        {
            if (IsConfigChanged())
            {
                var result = DialogWindowShow.Show($"{type}盘口设置已修改，是否修改保存后内容？", "保存设置", "保存", "取消", null);
                if (result == StandardDialogResult.Yes)
                {
                    SavePositionItem();
                }
                else if (result == StandardDialogResult.No)
                {
                    SetDefaultShowItemsCollection();
                }
                else
                {
                    return false;
                }
            }
            return true;

        }

        /// <summary>
        /// Writes the selected IDs, in the control's order, to the config model picked by the
        /// futures flag, then shows a success tip. It writes even when nothing differs from the
        /// stored value.
        /// </summary>
        private void SavePositionItem()
        {
            string posstr = string.Join(",", _dragSettingCtl.SelectItems.Select(dr => dr.ID)).TrimEnd(',');
            if (!_isFutures)
            {
                ConfigAccessor.SetProperty<Flight.Base.OptionPositionItemsConfigModel, string>(s => s.PositionItems.PositionItemsID, posstr);
            }
            else
            {
                ConfigAccessor.SetProperty<Flight.Base.PositionItemsConfigModel, string>(s => s.PositionItems.PositionItemsID, posstr);
            }
            MessageTipWindowShow.GlobalTipShow("已保存", TipIconKeys.Success);
        }
    }

    /// <summary>
    /// Module entry that reports the FuturesMiniTrendNew widget key and builds a new
    /// FuturesMiniTrendNewWidget on each CreateWidget call.
    /// </summary>
    public class FuturesMiniTrendNewModule : Weldalio.Sdk.ModuleModel.ViewableModule
    {
        public FuturesMiniTrendNewModule() : base() { }
        public override string WidgetKey
        {
            get { return Weldalio.Sdk.ModuleModel.WidgetKeys.FuturesMiniTrendNew; }
        }
        public override Weldalio.Sdk.ModuleModel.Widget CreateWidget()
        {
            return new FuturesMiniTrendNewWidget();
        }
    }
}
