/*
 * Drives a dialog for naming a new block. It suggests a name not yet in BlockStockManager's block
 * list and checks the text box on every edit, writing any problem into WarnText. On the left
 * button it asks for a new block id, pairs that id with the typed name, shows a tip, and closes
 * the dialog after a 500 ms colour fade. WarnText links validation and confirmation: the base
 * click handler acts only while WarnText is empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Sdk.Tip;
using Weldalio.UI.StandardWindows;
using Jalsavan.Sdk;
using System.Text.RegularExpressions;
using System.Windows.Media.Animation;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 新建板块总控制器
    /// </summary>
    public class CreateNewBlockCtrl
    {
        /// <summary>
        /// 板块名字
        /// </summary>
        public string DefaultName = null;

        /// <summary>
        /// Stays Blocks.bad until a confirmed left-button click replaces it with the block built
        /// from the new id and the typed name.
        /// </summary>
        public Block Block = Blocks.bad;

        /// <summary>
        /// Created anew on each successful click and faded from red to transparent; the end of that
        /// animation is what closes the dialog.
        /// </summary>
        public SolidColorBrush ForgroudBrush;

        /// <summary>
        /// 重命名窗体
        /// </summary>
        public DialogWindow ReNameWindow { get; } = new DialogWindow(DialogWindowType.OkCancel);

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public CreateNewBlockCtrl()
        {
            Init();
        }


        /// <summary>
        /// 使用默认的构造函数
        /// </summary>
        /// <param name="name"></param>
        public CreateNewBlockCtrl(string name)
        {
            // Must be assigned before Init runs, because Init reads DefaultName to choose the
            // suggested name.
            DefaultName = name;
            Init();
        }

        private void Init()
        {
            ReNameWindow.TbkNameTip.SetUIText("CreateNewBlockCtrl.TipInputBlockName");
            // Runs on every text change, including the assignment at the end of Init. WarnText is
            // left empty only when the text passes four checks in this order: forbidden
            // characters, then empty, then longer than 20, then equal to an existing block name.
            // For example, "a:b" reports the special-character warning even though it is short and
            // unique.
            ReNameWindow.TbReName.TextChanged += (o, e) => {
                    ReNameWindow.MaxNameLength = 20;
                    var textLength = ReNameWindow.TbReName.Text.Length;

                    Func<string, bool> re = delegate (string par) { return Regex.IsMatch(ReNameWindow.TbReName.Text, par); };
                    // The character class matches a backslash, slash, colon, asterisk, angle
                    // bracket or pipe anywhere in the text.
                    if (re(@"[\\/:*<>|]"))
                    {
                        ReNameWindow.WarnText = "不能包含特殊字符";
                    }
                    else if (textLength <= 0)
                    {
                        ReNameWindow.WarnText = "名称不能为空";
                    }
                    else if (textLength > 20)
                    {
                        ReNameWindow.WarnText = "板块名称过长";
                    }
                    else if (IsNameRepeat(ReNameWindow.TbReName.Text))
                    {
                        ReNameWindow.WarnText = "板块名称重复";
                    }
                    else
                    {
                        ReNameWindow.WarnText = string.Empty;
                    }
            };
            var blockList = BlockStockManager.current.GetBlockList();
            var number = blockList.Count;
            // With three stored blocks the default suggestion is 板块4; a non-empty DefaultName
            // replaces it.
            var blockName = "板块" + (number + 1).ToString();
            var tipBlockName = blockName;
            if (!string.IsNullOrEmpty(DefaultName))
            {
                tipBlockName = DefaultName;
                blockName = tipBlockName;
            }
            // A taken suggestion gets one-character suffixes. Bytes 0x41 to 0x5A give A to Z. At
            // 0x5A the counter is set to 0x60, so the loop's increment continues at 0x61 with a to
            // z, then on up to 0xFF, whose characters depend on Encoding.Default. If 板块4 and 板块4A
            // are taken, the suggestion becomes 板块4B. If every candidate is taken, the last one
            // tried is kept.
            if (IsNameRepeat(tipBlockName))
            {
                for (var i = 0x41; i <= 0xFF; i++)
                {
                    var b = new Byte[0x1];
                    b[0] = (Byte)i;
                    var s = System.Text.Encoding.Default.GetString(b);
                    tipBlockName = blockName + s;
                    if (!IsNameRepeat(tipBlockName))
                    {
                        break;
                    }
                    if (i == 0x5A)
                    {
                        i = 0x60;
                    }
                }
            }
            // The handler above is already attached, so this assignment validates the suggestion
            // and WarnText matches it from the start.
            ReNameWindow.TbReName.Text = tipBlockName;
            // OnLeftButtonClick is virtual, so a subclass receives the click through this single
            // subscription.
            ReNameWindow.OnLeftButtonClick += OnLeftButtonClick;
        }

        /// <summary>
        /// 判断板块名称是否重复
        /// </summary>
        /// <param name="name"></param>
        private bool IsNameRepeat(string name)
        {
            // Re-reads the block list on every call and compares names by exact, case-sensitive
            // equality; an empty list never reports a repeat.
            var blockList = BlockStockManager.current.GetBlockList();
            foreach (var item in blockList)
            {
                if (item.name == name)
                {
                    return true;
                }
            }
            return false;
        }

        protected virtual void OnLeftButtonClick()
        {
            if (string.IsNullOrEmpty(ReNameWindow.WarnText))
            {
                // Only the id of this block is used. If it comes back bad, the dialog closes
                // without a DialogResult and Block stays bad.
                var newBlock = BlockStockManager.current.GetNewBlock(0);
                if (newBlock.IsBad)
                {
                    ReNameWindow.Close();
                    return;
                }
                // Disabled before the fade starts, so the button cannot request a second block
                // during the 500 ms.
                ReNameWindow.BtnLeft.IsEnabled = false;
                Block = new Block(newBlock.id, ReNameWindow.TbReName.Text);
                if (!Block.IsBad)
                {
                    TippBox.Show("", $"{Block.name}新建成功", ReNameWindow.TbReName, System.Windows.Controls.Primitives.PlacementMode.Bottom);

                    ForgroudBrush = new SolidColorBrush(Colors.Red);
                    ColorAnimation colorAnimation = new ColorAnimation()
                    {
                        From = Colors.Red,
                        To = Colors.Transparent,
                        Duration = TimeSpan.FromMilliseconds(500),
                        BeginTime = TimeSpan.FromMilliseconds(0),

                    };
                    // Closing waits for the fade's Completed event, so the dialog stays open about
                    // half a second after the tip appears.
                    colorAnimation.Completed += (sender2, e2) =>
                     {
                         ReNameWindow.DialogResult = StandardDialogResult.Yes;
                         ReNameWindow.Close();
                     };
                    ForgroudBrush.BeginAnimation(SolidColorBrush.ColorProperty, colorAnimation);
                    
                   
                }
                else
                {
                    // If the rebuilt block is bad, the dialog still closes with Yes, but without
                    // the tip or the fade.
                    ReNameWindow.DialogResult = StandardDialogResult.Yes;
                    ReNameWindow.Close();
                }
            }
        }
    }
}
