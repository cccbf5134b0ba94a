/*
 * Keeps a table's header items: a lookup from field to header item, a static step that moves one
 * item to sit right after another in the ordered list, and a static modal tip saying the current
 * column cannot be placed before the serial-number column.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using System.Windows;
using Weldalio.Table.BaseModel;
namespace Weldalio.Table
{
    /// <summary>
    /// 表头管理机构
    /// 负责表头管理
    /// </summary>
    public class HeadSchemeManager
    {
        public Dictionary<Field, IDDtos> DicFieldIDToIDDtos = new Dictionary<Field, IDDtos>();

        /// <summary>
        /// Adds or overwrites one entry per item, keyed by the field derived from it; if two items
        /// give the same field the later one wins, and existing entries are kept.
        /// </summary>
        public void InitDicitionary(List<IDDtos> ListAllHeaderItems)
        {
            foreach (IDDtos dto in ListAllHeaderItems)
            {
                Field field = TableFieldHelper.GetFieldFromIDDtos(dto);
                DicFieldIDToIDDtos[field] = dto;
            }
        }

        /// <summary>
        /// Removes the source first so the anchor's index comes from the shortened list: [A,B,C]
        /// moving C after A gives [A,B], then inserts at 1 for [A,C,B]; an absent anchor gives
        /// IndexOf -1 and the item goes to the front.
        /// </summary>
        public static void ModifyHeadItems(List<IDDtos> listAllHeadItems, IDDtos iddtoAfter, IDDtos iddtoSrc)
        {
            listAllHeadItems.Remove(iddtoSrc);
            var index = listAllHeadItems.IndexOf(iddtoAfter);
            listAllHeadItems.Insert(index + 1 > listAllHeadItems.Count ? listAllHeadItems.Count - 1 : index + 1, iddtoSrc);
        }

        public static void ShowColumnChangeTip()
        {
            // BeginInvoke queues the dialog on the UI thread and returns at once, so callers are
            // not blocked by the modal window.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                WeldalioWindow module_window = new WeldalioWindow(false, false);
                module_window.Width = 310;
                module_window.Height = 170;
                module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                MessageBoxControl userControl = new MessageBoxControl("当前列不可排在序号之前",message_box_button_type.OK);
                module_window.Content = userControl;
                module_window.Focus();
                module_window.Owner = Application.Current.MainWindow;
                module_window.ShowInTaskbar = false;
                module_window.HideMaxAndMinBtn();
                module_window.SetTitleContentByKey("Common.Tip");
                module_window.Loaded += (object sender1, RoutedEventArgs e1) =>
                {
                    module_window.Title = "提示";
                    module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                };
                module_window.ShowDialog();
            }));
        }
    }
}
