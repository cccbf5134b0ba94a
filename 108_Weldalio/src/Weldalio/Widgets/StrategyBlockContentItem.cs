/*
 * A list item that shows one strategy block's name, looked up by BlockID, inside a
 * StrategyEditControl. On first load it hooks the edit control's save, delete and button-click
 * callbacks and reads the name from the local strategy manager. A save renames the block there and
 * then reads the name back. It takes part in dragging through dragable and DragControl.
 */
using System;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    //策略列表Item

    class StrategyBlockContentItem : ListBoxItem, IDragMoveAble
    {
        private StrategyEditControl EditControl { get; } = new StrategyEditControl()
        {
            Margin = new Thickness(22, 0, 0,0),
        };
        private bool _dragable = true;

        public Guid BlockID { get; }
        public string BlockName { get; private set; }

        public bool dragable
        {
            // False while the name is being edited, so a press in the text box does not start a
            // drag.
            get => !EditControl.IsEdit && _dragable;
            set => _dragable = value;
        }

        public FrameworkElement DragControl
        {
            get
            {
                // Builds a fresh, non-editable copy with the same BlockID and current width each
                // time; the copy loads its own name when it loads.
                var item = new StrategyBlockContentItem(BlockID);
                item.EditControl.SetForegroundKey(BrushKeys.Gray10);
                item.EditControl.CanEdit = false;
                item.Width = ActualWidth;
                return item;
            }
        }

        public StrategyBlockContentItem(Guid blockID) : base()
        {
            SetResourceReference(StyleProperty, typeof(ListBoxItem));
            BlockID = blockID;
            EditControl.SetTextMaxLength(255);
            EditControl.SetTextMinWidth(180);
            EditControl.SetFontSizeKey(FontKeys.Smaller);
            Padding = new Thickness(0);
            Content = EditControl;

            Loaded += StrategyBlockContentItem_Loaded;
        }

        //刷新数据
        private void RefreshData()
        {
            // If no block is found, the name and text stay as they were.
            var block = ((IStrategyBlockSetable)LocalStrategyManager.Instanse).GetBlock(BlockID);
            if (block != null)
            {
                BlockName = block.Name;
                EditControl.Text = BlockName;
            }
        }

        private void StrategyBlockContentItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes a later reload leave the callbacks hooked only once.
            Loaded -= StrategyBlockContentItem_Loaded;
            EditControl.SaveEvent += SaveStrategyBlock;
            EditControl.DeleteEvent += DeleteStrategyBlock;

            EditControl.RenameBtnClickEvent += StrategyBlockRenameBtnClick;
            EditControl.DeleteBtnClickEvent += StrategyBlockDeleteBtnClick;
            RefreshData();
        }
        //保存修改
        private void SaveStrategyBlock()
        {
            var newname = EditControl.Text;
            // Leaving edit without a change skips the rename.
            if (BlockName == newname)
            {
                return;
            }
            ((IStrategyBlockSetable)LocalStrategyManager.Instanse).RenameBlock(BlockID, newname);
            RefreshData();
        }
        //删除策略
        private void DeleteStrategyBlock()
        {
            ((ILocalStrategyOther)LocalStrategyManager.Instanse).DeleteBlockWithMessage(BlockID, (Window)null);
        }

        //重命名策略
        private void StrategyBlockRenameBtnClick()
        {
            // Only records a usage action with a fixed code and labels; the block is not changed.
            WeldalioBratenor.Current.SendActionNew(28945, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "自选", "策略板块", "本地策略.重命名策略");
        }
        //删除策略
        private void StrategyBlockDeleteBtnClick()
        {
            WeldalioBratenor.Current.SendActionNew(28946, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "自选", "策略板块", "本地策略.删除策略");
        }

        /// <summary>
        /// Deselecting cancels editing, and through the IsEdit setter that raises the save.
        /// </summary>
        public void RefreshSelectState()
        {
            if(IsSelected)
            {
                EditControl.SetForegroundKey(BrushKeys.Gray10);
            }
            else
            {
                EditControl.IsEdit = false;
                EditControl.SetForegroundKey(BrushKeys.Gray8);
            }
        }
    }
}
