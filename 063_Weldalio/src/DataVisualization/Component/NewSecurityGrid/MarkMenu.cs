/*
 * A right-click submenu that sets or clears number marks, color marks and text notes on the grid's
 * selected securities. The host passes the selection in through OnNotifyContextMenuOpening.
 * Opening the submenu copies the stored marks of that selection into the embedded
 * CheckSettingControl. A mouse-up inside that control is turned into a check_info that describes
 * what was clicked. That choice is then applied across the selected securities through
 * SelfStockManager, saved, and reported to the host with a SetStarChange event, and the text-mark
 * choice also opens a reused StickyMenu note window.
 */
using Weldalio.Bratenor;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Util;
using System.Collections.Generic;
using System.Linq;
using jalsavan.quote.front;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using jalsavan.quote.dm;
using jalsavan.core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.CompositeControl;

namespace Weldalio.DataVisualization.Component
{
    namespace NewSecurityGrid
    {
        /// <summary>
        /// Submenu component for the paint grid. All user interaction goes through its single child
        /// item, whose header is the check control.
        /// </summary>
        public class MarkMenu : MenuItem, IPaintGridMenuItem
        {
            #region 成员
            /// <summary>
            /// Holds the selection handed over when the context menu opens. It is the caller's list
            /// object itself, not a copy. It starts empty so both handlers can loop over it before
            /// any opening.
            /// </summary>
            private List<Security> _selectedSecurities = new List<Security>();

            /// <summary>
            /// The check control shown as the child item's header. Its number_check and color_check
            /// parts are read for the current index and written when a mark is cleared.
            /// </summary>
            private CheckSettingControl _mCheckItem;

            /// <summary>
            /// Created on the first text-mark click and reused for every later one.
            /// </summary>
            private StickyMenu _stickyMenu;
            #endregion

            #region 属性
            private string _headerTextKey = "SecurityGrid.Mark";
            public string HeaderTextKey
            {
                get
                {
                    return _headerTextKey;
                }

                set
                {
                    _headerTextKey = value;
                    // Calling SetHeaderText after storing the key keeps the visible header in line
                    // with the key.
                    this.SetHeaderText(value);
                }
            }

            public PaintGridComponentType ComponentType
            {
                get { return PaintGridComponentType.SubMenu; }
            }

            public bool IsNeedReverseNotify { get; set; }

            public IPaintGridOuterDataProvider DataProvider
            {
                get; set;
            }
            public IPaintGridContainer Containers { get; set; }

            public List<PaintGridEventType> NeededEvents
            {
                get; set;
            }

            public ISecurityGrid SecurityGrid { get; set; }
            #endregion

            #region 构造函数
            public MarkMenu()
            {
                // Assigning the field back to the property runs the setter, which applies the
                // default header text.
                HeaderTextKey = _headerTextKey;
                var mMarkMenuItem = new MenuItem();
                _mCheckItem = new CheckSettingControl();
                // These two brush keys are overridden in the child item's own resources, so
                // lookups inside it resolve to transparent.
                mMarkMenuItem.Resources["Brush.T2"] = Brushes.Transparent;
                mMarkMenuItem.Resources["Brush.L3"] = Brushes.Transparent;
                mMarkMenuItem.Header = _mCheckItem;
                // Uses PreviewMouseUp rather than Click because the handler must see which element
                // inside the check control was under the mouse.
                mMarkMenuItem.PreviewMouseUp += SubItem_CheckMenu;
                this.Items.Add(mMarkMenuItem);
                // Each time the submenu opens, the control is refreshed from the stored marks.
                this.SubmenuOpened += new RoutedEventHandler(MarkMenu_Click);
            }
            #endregion
            #region 接口
            public void OnNotifyContextMenuOpening(List<Security> selectedSecurities, Block block)
            {
                _selectedSecurities = selectedSecurities;
            }

            #endregion

            #region 自己的逻辑
            private void SubItem_CheckMenu(object sender, MouseButtonEventArgs e)
            {
                // Nothing is done until the host has set SecurityGrid.
                if (SecurityGrid == null)
                    return;
                var widget = SecurityGrid as Widget;
                if (e.MouseDevice.Target != null)
                {
                    FrameworkElement element = e.MouseDevice.Target as FrameworkElement;
                    // The cancel and text-mark entries are plain TextBlocks, recognised by
                    // comparing their text with the localized strings. Each click gives them a
                    // fresh check_info Tag, so the shared code below can treat them like the other
                    // entries.
                    if (element != null && element.GetType() == typeof(TextBlock))
                    {
                        if ((element as TextBlock).Text == Weldalio.Sdk.Helpers.TryFindAppStringResource("SecurityGrid.CancelMark"))
                        {
                            element.Tag = new check_info() { m_type = check_type.cancel_mark };
                        }
                        else if ((element as TextBlock).Text == Weldalio.Sdk.Helpers.TryFindAppStringResource("SecurityGrid.MarkText"))
                        {
                            element.Tag = new check_info() { m_type = check_type.text_mark };
                        }
                    }
                    // A click that lands on an untagged Border is moved up to its nearest Label,
                    // and that Label's Tag is checked instead.
                    if (element != null && element.Tag == null && element.GetType() == typeof(Border))
                    {
                        element = element.GetNearestParentWithType<Label>();
                    }
                    // Only an element tagged with check_info counts as a choice. Anything else
                    // falls to the else branch below.
                    if (element != null && element.Tag != null && element.Tag.GetType() == typeof(check_info))
                    {
                        check_info ci = element.Tag as check_info;
                        int index = 0;
                        if (ci.m_type == check_type.text_mark)
                        {
                            // Text marks open the note window before the loop. The loop has no
                            // branch for them, so they only lead on to the save and the host
                            // notification.
                            ShowStickyWindow(widget);
                        }
                        bool needSaveNoteFlag = false;
                        foreach (var mSelectedSecurity in _selectedSecurities)
                        {
                            int func_index = _mCheckItem.number_check.cur_index;
                            int color_index = _mCheckItem.color_check.cur_index;
                            if (ci.m_type == check_type.number_mark)
                            {
                                // Clicking the number already shown toggles it off. The mark is
                                // deleted for the security being processed and the control is
                                // cleared. Then break leaves the loop, so the remaining securities
                                // keep their marks and no action is reported. For example, with 3
                                // shown, clicking 3 clears it, while clicking 5 sets 5 on each
                                // selected security.
                                if (func_index == ci.m_index)
                                {
                                    Weldalio.Sdk.SelfStockManager.instance.delete_number_check(mSelectedSecurity.ToString(), true);
                                    _mCheckItem.number_check.active_number = -1;
                                    break;
                                }
                                else
                                {
                                    Weldalio.Sdk.SelfStockManager.instance.set_number_check(mSelectedSecurity.ToString(), ci.m_index, false);
                                }
                                Weldalio.Sdk.BratenorControl.SendActionInPage(24970, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "标记", "数字标记", "右键" });
                            }
                            else if (ci.m_type == check_type.color_mark)
                            {
                                // Color marks follow the same toggle rule as number marks, using
                                // the color index.
                                if (color_index == ci.m_index)
                                {
                                    Weldalio.Sdk.SelfStockManager.instance.delete_color_check(mSelectedSecurity.ToString(), true);
                                    _mCheckItem.color_check.active_color = -1;
                                    break;
                                }
                                else
                                {
                                    Weldalio.Sdk.SelfStockManager.instance.set_color_check(mSelectedSecurity.ToString(), ci.m_index, false);
                                }
                                Weldalio.Sdk.BratenorControl.SendActionInPage(24944, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "标记", "颜色标记", "右键" });
                            }
                            else if (ci.m_type == check_type.cancel_mark)
                            {
                                // Cancel clears the number mark, the color mark and the note title
                                // for each security. It also sets needSaveNoteFlag so the note
                                // files are updated once after the loop.
                                Weldalio.Sdk.SelfStockManager.instance.delete_number_check(mSelectedSecurity.ToString(), false);
                                _mCheckItem.number_check.active_number = -1;
                                Weldalio.Sdk.SelfStockManager.instance.delete_color_check(mSelectedSecurity.ToString(), false);
                                _mCheckItem.color_check.active_color = -1;
                                StickyHelper.DeleteNoteSecuritySpareTitle(mSelectedSecurity, false);
                                needSaveNoteFlag = true;
                                Weldalio.Sdk.BratenorControl.SendActionInPage(24890, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "标记", "取消标记", "右键" });
                            }
                            index++;
                        }
                        // The color UI refresh is raised once after the loop, not once per
                        // security.
                        if (ci.m_type == check_type.color_mark)
                        {
                            Jalsavan.Sdk.ConsoleEvents.InvokeChangeColorUI();
                        }
                        if (needSaveNoteFlag)
                        {
                            StickyHelper.update_wait_files();
                            Weldalio.Sdk.SelfStockManager.instance.save();
                        }
                        // The mark store is saved for every recognised choice. The host then
                        // receives SetStarChange with the data provider's first selected security
                        // so it can redraw.
                        Weldalio.Sdk.SelfStockManager.instance.save();
                        NotifyHostEvent?.Invoke(PaintGridEventType.SetStarChange, null, new RequestSecuritiesArgs() { SelectedSecurity = DataProvider.SelectedSecurities.FirstOrDefault() });
                    }
                    else
                    {
                        // Marking the event handled keeps clicks on unrecognised parts of the
                        // control from going further.
                        e.Handled = true;
                    }
                }
                else
                {
                    e.Handled = true;
                }


            }
            /// <summary>
            /// The loop writes the same two fields for each security, so with several selected the
            /// control ends up showing the marks of the last one. An empty selection leaves the
            /// control unchanged.
            /// </summary>
            private void MarkMenu_Click(object sender, RoutedEventArgs e)
            {
                if (_mCheckItem != null)
                {
                    // set currnet status
                    foreach (var mSelectedSecurity in _selectedSecurities)
                    {
                        int number_index = Weldalio.Sdk.SelfStockManager.instance.get_number_check(mSelectedSecurity.ToString());
                        _mCheckItem.number_check.active_number = number_index;
                        number_index = Weldalio.Sdk.SelfStockManager.instance.get_color_check(mSelectedSecurity.ToString());
                        _mCheckItem.color_check.active_color = number_index;
                    }

                }
            }

            private void ShowStickyWindow(Widget widget)
            {
                if (widget != null)
                {
                    if (_stickyMenu == null)
                    {
                        _stickyMenu = new StickyMenu();
                    }
                    // The single StickyMenu is pointed at the first selected security each time
                    // and shown over the grid's owner window.
                    _stickyMenu.SelectedSecurity = _selectedSecurities.FirstOrDefault();
                    _stickyMenu.ShowStickyWindow(widget.GetOwnerWindow());
                    Weldalio.Sdk.BratenorControl.SendActionInPage(24945, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "文字标记", "右键" });
                }
            }
            #endregion

            #region 事件
            public event GridNotifyHostEventHandler NotifyHostEvent;

            /// <summary>
            /// This menu reacts to no customized events, and RegistComponent and RemoveComponent
            /// have nothing to set up or release.
            /// </summary>
            public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
            {

            }

            public void RegistComponent()
            {

            }

            public void RemoveComponent()
            {

            }
        }
        #endregion
    }
}
