/*
 * Reuses the new-block dialog to rename an existing block. It keeps the block's id, writes the
 * typed name back through BlockStockManager.UpdateNameToBlock, and closes after the same 500 ms
 * fade as the base class.
 */
using System;
using Weldalio.Core;
using Weldalio.Sdk.Tip;
using Weldalio.UI.StandardWindows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 修改板块名字
    /// </summary>
    public class RenameBlockCtrl : CreateNewBlockCtrl
    {
        /// <summary>
        /// The base default constructor has already run Init with no DefaultName, so its suggested
        /// name is replaced here. Setting the text runs the base validation again on the block's
        /// current name.
        /// </summary>
        public RenameBlockCtrl(Block block)
        {
            Block = block;
            DefaultName = block.name;
            ReNameWindow.TbReName.Text = DefaultName;
        }
        /// <summary>
        /// 左键被点击
        /// </summary>
        protected override void OnLeftButtonClick()
        {
            if (string.IsNullOrEmpty(ReNameWindow.WarnText))
            {
                // If Block is bad, the button is still disabled, no update happens and the dialog
                // stays open.
                ReNameWindow.BtnLeft.IsEnabled = false;
                if (!Block.IsBad)
                {
                    // Built with the same id, so both the stored block and this controller's Block
                    // carry the typed name.
                    Block = new Block(Block.id, ReNameWindow.TbReName.Text);
                    BlockStockManager.current.UpdateNameToBlock(Block.id, Block.name);
                    TippBox.Show("", $"{Block.name}修改成功", ReNameWindow.TbReName, System.Windows.Controls.Primitives.PlacementMode.Bottom);

                    ForgroudBrush = new SolidColorBrush(Colors.Red);
                    ColorAnimation colorAnimation = new ColorAnimation()
                    {
                        From = Colors.Red,
                        To = Colors.Transparent,
                        Duration = TimeSpan.FromMilliseconds(500),
                        BeginTime = TimeSpan.FromMilliseconds(0),

                    };
                    colorAnimation.Completed += (sender2, e2) =>
                    {
                        ReNameWindow.DialogResult = StandardDialogResult.Yes;
                        ReNameWindow.Close();
                    };
                    ForgroudBrush.BeginAnimation(SolidColorBrush.ColorProperty, colorAnimation);
                }
            }
        }
    }
}
