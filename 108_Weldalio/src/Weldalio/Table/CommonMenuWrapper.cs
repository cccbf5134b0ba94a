using Weldalio.CompositeControl;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Table
{
    /// <summary>
    /// The tables' common menus: the mark menu (the number and colour marks, the note, the clearing of
    /// marks) on the program's mark manager, and the "add to my block" submenu.
    /// </summary>
    public class CommonMenuWrapper : ICommonMenuInterface
    {
        private static IMarkManager MarkManager => WeldalioContextHelper.MarkManager;

        public UserControl GetNewMarkControl()
        {
            return new CheckSettingControl();
        }

        /// <summary>The menu shows the first selected security's number and colour marks as chosen.</summary>
        public void OnMarkMenuShow(UserControl markControl, List<Security> listSecurities)
        {
            if (!(markControl is CheckSettingControl control) || MarkManager == null) return;
            var security = listSecurities?.FirstOrDefault();
            var numberMark = security == null ? null : MarkManager.GetNumberMarkInfo(security);
            var colorMark = security == null ? null : MarkManager.GetColorMarkInfo(security);
            control.number_check.set_active_number(numberMark == null ? -1 : MarkManager.ValidateNumberMarks.ToList().IndexOf(numberMark));
            control.color_check.set_active_color(colorMark == null ? -1 : MarkManager.ValidateColorMarks.ToList().IndexOf(colorMark));
        }

        /// <summary>
        /// A click on a number or colour sets that mark on the selected securities (a click on the
        /// mark they have clears it); "clear" clears both marks; "note" opens the first security's
        /// note. True when the click was an entry (the menu closes), false otherwise.
        /// </summary>
        public bool OnMarkMenuClick(UserControl markControl, List<Security> listSecurities, FrameworkElement target, IMenuFunctionHandler menuFunctionHandler)
        {
            var info = target?.Tag as check_info ?? (target?.Parent as FrameworkElement)?.Tag as check_info;
            if (info == null || MarkManager == null || listSecurities == null || listSecurities.Count == 0) return false;
            switch (info.m_type)
            {
                case check_type.number_type:
                    var numberMark = MarkManager.ValidateNumberMarks.ElementAtOrDefault(info.m_index);
                    if (numberMark == null) return false;
                    bool numberSet = Equals(MarkManager.GetNumberMarkInfo(listSecurities[0]), numberMark);
                    listSecurities.ForEach(security => MarkManager.SetNumberMark(security, numberSet ? null : numberMark));
                    break;
                case check_type.color_type:
                    var colorMark = MarkManager.ValidateColorMarks.ElementAtOrDefault(info.m_index);
                    if (colorMark == null) return false;
                    bool colorSet = Equals(MarkManager.GetColorMarkInfo(listSecurities[0]), colorMark);
                    listSecurities.ForEach(security => MarkManager.SetColorMark(security, colorSet ? null : colorMark));
                    break;
                case check_type.recover_type:
                    listSecurities.ForEach(security =>
                    {
                        MarkManager.SetNumberMark(security, null);
                        MarkManager.SetColorMark(security, null);
                    });
                    break;
                case check_type.StickyNote_Type:
                    TableStaticFunction.ShowStickyWindow(listSecurities[0], null);
                    return true;
                default:
                    return false;
            }
            MarkManager.Save();
            return true;
        }

        public void InitStockBlockItems(MenuItem menuItem, Func<List<Security>> func)
        {
            TableStaticFunction.InitStockBlockItems(menuItem, func);
        }
    }
}
