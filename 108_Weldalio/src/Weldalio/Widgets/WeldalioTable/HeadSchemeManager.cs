/*
 * Manages table column schemes: each instance maps Fields back to their header items, and static
 * helpers save a header list as a board's scheme, move one header behind another and show a modal
 * tip. Boards that IsSelfStockBoardType accepts are saved on a background task, which turns a
 * default scheme into a new custom one. Other boards are updated by board type immediately, or get
 * a new user scheme when none exists.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Table.BaseModel;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;


namespace Weldalio.Widgets.WeldalioTable
{
    /// <summary>
    /// 表头管理器
    /// 主要是产生新的列方案，修改方案中列的顺序，添加列
    /// </summary>
    public class HeadSchemeManager
    {
        /// <summary>
        /// 维护旧字段转换新字段的Dictionary
        /// </summary>
        public Dictionary<Field, IDDtos> DicFieldIDToIDDtos = new Dictionary<Field, IDDtos>();

        /// <summary>
        /// 根据idDtos字典
        /// </summary>
        /// <param name="ListAllHeaderItems"></param>
        public void InitDicitionary(List<IDDtos> ListAllHeaderItems)
        {
            // The dictionary is never cleared here, so keys from an earlier call that are missing
            // from the new list stay in it.
            foreach (var item in ListAllHeaderItems)
            {
                var field = TableFieldHelper.GetFieldFromIDDtos(item);
                // The indexer overwrites instead of throwing, so when two items give equal fields
                // the later item wins.
                DicFieldIDToIDDtos[field] = item;
            }
        }

        /// <summary>
        /// 更新方案
        /// </summary>
        public static void UpdateSchemeOrder(GridIdentity currentGridBoardType, List<IDDtos> listIDDtos)
        {
            if (list_head_scheme_manager.instance.IsSelfStockBoardType(currentGridBoardType?.HeadGroupUniqueID))
            {
                SchemeDto data = list_head_scheme_manager.instance.GetSchemeById(currentGridBoardType?.HeadGroupUniqueID);
                // When no scheme matches a self-stock board, nothing is saved or created.
                if (data != null)
                {
                    // 如果是默认方案，先生成新的方案，然后转成自定义方案
                    if (data.IsDefault)
                    {
                        // The task is not awaited: the method returns at once, and callers go on
                        // to rebuild the view before the scheme is stored.
                        Task.Run(async () =>
                        {
                            var favoriteType = list_head_scheme_manager.instance.favorite_type;
                            // Compared before AddScheme runs, so the check uses the scheme ID as
                            // it was before the new scheme was added.
                            var isNeedReset = favoriteType == data.ID;
                            data.IDDtos = listIDDtos;
                            await GroupHeader.AddScheme(data);
                            data.IsDefault = false;
                            currentGridBoardType.HeadGroupUniqueID = data.ID;
                            if (isNeedReset)
                            {
                                list_head_scheme_manager.instance.SetInUsed(data.ID, false);
                            }
                            list_head_scheme_manager.instance.save();
                        });
                    }
                    // 如果是自定义方案修改数据
                    else
                    {
                        // ids is the caller's header list itself, not a copy, so the task stores
                        // whatever order that list holds when it runs.
                        var ids = listIDDtos;
                        Task.Run(async () =>
                        {
                            data.IDDtos = ids;
                            await GroupHeader.UpdateHeaderGroup(data).ConfigureAwait(false);
                            list_head_scheme_manager.instance.save();
                        });
                    }

                    return;
                }
            }
            else
            {
                SchemeDto data = list_head_scheme_manager.instance.GetSchemeById(currentGridBoardType?.BoardType.ToString());
                if (data != null)
                {
                    // Unlike the self-stock path, this update and save run synchronously on the
                    // caller's thread.
                    data.IDDtos = listIDDtos;
                    list_head_scheme_manager.instance.UpdateScheme(data);
                    list_head_scheme_manager.instance.save();
                    return;
                }
                else if (currentGridBoardType?.BoardType != null && currentGridBoardType.BoardType != GridBoardTypes.SelfStockPool)
                {
                    // A missing scheme is created only for boards with a board type other than
                    // SelfStockPool.
                    SchemeDto scheme = SchemeDto.CreateNewSchemeDto(currentGridBoardType?.BoardType.ToString(), string.Empty, "-1", "user", listIDDtos);
                    list_head_scheme_manager.instance.AddScheme(scheme, currentGridBoardType.BoardType.Value);
                }
            }
        }

        /// <summary>
        /// 调整列字段顺序
        /// </summary>
        /// <param name="listAllHeadItems"></param>
        /// <param name="iddtoAfter"></param>
        /// <param name="iddtoSrc"></param>
        public static void ModifyHeadItems(List<IDDtos> listAllHeadItems, IDDtos iddtoAfter, IDDtos iddtoSrc)
        {
            // Example: in [A,B,C,D], moving iddtoSrc B after iddtoAfter D removes B to give
            // [A,C,D], finds D at 2 and inserts at 3, giving [A,C,D,B]. An absent iddtoAfter gives
            // -1, so the item goes first; an absent iddtoSrc is not removed, so the list grows.
            listAllHeadItems.Remove(iddtoSrc);
            int indexAfter = listAllHeadItems.IndexOf(iddtoAfter);
            listAllHeadItems.Insert((indexAfter + 1 > listAllHeadItems.Count) ? listAllHeadItems.Count - 1 : (indexAfter + 1), iddtoSrc);
        }


        /// <summary>
        /// 显示序号之前列改变不能改变提示
        /// </summary>
        public static void ShowColumnChangeTip()
        {
            MessageBoxControl messageBoxCtrl = new MessageBoxControl("当前列不可排在序号之前", message_box_button_type.ok);
            messageBoxCtrl.text_area.set_ui_text("WeldalioTable.ColumnChangeTip");

            WeldalioWindow module_window = new WeldalioWindow()
            {
                Content = messageBoxCtrl,
                Width = 310,
                Height = 170,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            module_window.HideMaxAndMinBtn();
            module_window.Focus();
            module_window.SetTitleContentByKey("Common.Tip");
            module_window.Loaded += (sender1, e1) =>
            {
                module_window.Title = "提示";
                module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
            };

            // ShowDialog blocks until the user closes the box, so the calling drag handler returns
            // only after that.
            module_window.ShowDialog();
        }
    }
}
