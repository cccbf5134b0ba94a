using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table.BaseModel;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The windows of the user's strategy picks: the save window (108's LocalStrategySaveWidget under
    /// WidgetKeys.LocalStrategySave) and the questions before a group or block is deleted. They are
    /// the program's manager's (Instanse) alone, in a class of their own, so that the manager's logic
    /// loads without PresentationFramework.
    /// </summary>
    public partial class LocalStrategyManager
    {
        private static LocalStrategyManager CreateInstanse()
        {
            return new WithWindows(() => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName() ?? string.Empty, "LocalStrategy.json"));
        }

        private sealed class WithWindows : LocalStrategyManager, ILocalStrategyOther
        {
            public WithWindows(Func<string> path) : base(path)
            {
            }

            /// <summary>Opens the save window with the picks to save; the user names them and chooses their group.</summary>
            public void ShowStrategySaveWindow(string blockName, ICollection<Security> securities, ICollection<IDDtos> defs = null)
            {
                var widget = ModuleHost.CreateWidget(WidgetKeys.LocalStrategySave);
                if (widget is ILocalStrategySettable settable)
                {
                    settable.BlockName = blockName;
                    settable.Securities = securities;
                    settable.Defs = defs;
                }
                new NotifyBox().MakeNotifyWindow(widget, 320, 360, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "保存本地策略").ShowDialog();
            }

            public void DeleteGroupWithMessage(Guid groupId, Window own = null)
            {
                if (GetGroup(groupId) != null && Controls.WeldalioExpander.Confirm("确定要删除该分组及其中的策略吗?\r\n删除之后不可恢复。", "Common.DialogDelete", "Common.DialogCancel"))
                {
                    DeleteGroup(groupId);
                }
            }

            public void DeleteBlockWithMessage(Guid blockId, Window own = null)
            {
                if (GetBlock(blockId) != null && Controls.WeldalioExpander.Confirm("确定要删除该策略吗?\r\n删除之后不可恢复。", "Common.DialogDelete", "Common.DialogCancel"))
                {
                    DeleteBlock(blockId);
                }
            }
        }
    }
}
