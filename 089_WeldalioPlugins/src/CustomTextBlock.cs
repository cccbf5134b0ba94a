/*
 * A user control that lays out a fixed number of TextBlocks in a horizontal row and lets callers
 * style and fill them one by one or all at once. The count passed to the constructor fixes how
 * many blocks exist. The index-based setters silently ignore indices out of range, and
 * SetContentKeys applies only when the key list has exactly one entry per block.
 */
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 自定义TextBlock控件（包含若干TextBlock）
    /// </summary>
    public class CustomTextBlock : UserControl
    {
        /// <summary>
        /// Filled once in the constructor. List order matches the left-to-right order of the blocks
        /// in the panel.
        /// </summary>
        private readonly List<TextBlock> _textBlocks;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="count"></param>
        public CustomTextBlock(int count)
        {
            _textBlocks = new List<TextBlock>();
            StackPanel gridPanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };
            Content = gridPanel;
            for (int i = 0; i < count; i++)
            {
                TextBlock textBlock = new TextBlock()
                {
                    VerticalAlignment = VerticalAlignment.Center
                };
                gridPanel.Children.Add(textBlock);
                _textBlocks.Add(textBlock);
            }
        }

        /// <summary>
        /// 设置字体大小
        /// </summary>
        /// <param name="fontSize"></param>
        public void SetFontSize(string fontSize)
        {
            foreach (TextBlock textBlock in _textBlocks)
            {
                // A null or empty size leaves every block unchanged. The check runs once per block
                // but gives the same result each time.
                if (!string.IsNullOrEmpty(fontSize))
                {
                    textBlock.SetFontSizeKey(fontSize);
                }
            }
        }

        /// <summary>
        /// 按下标设置前景色
        /// </summary>
        /// <param name="index"></param>
        /// <param name="foregroundKey"></param>
        public void SetForegroundKeyByIndex(int index, string foregroundKey)
        {
            // Indices outside 0..Count-1 are ignored rather than throwing; for example, with 3
            // blocks an index of 3 or -1 returns without effect.
            if (_textBlocks.Count <= index || index < 0)
            {
                return;
            }

            _textBlocks[index].SetForegroundKey(foregroundKey);
        }

        /// <summary>
        /// 设置文本块内容键
        /// </summary>
        /// <param name="contentKeys"></param>
        public void SetContentKeys(List<string> contentKeys)
        {
            // A length mismatch skips every update; for example, 3 blocks and 2 keys changes
            // nothing at all.
            if (contentKeys.Count != _textBlocks.Count)
            {
                return;
            }

            for (int i = 0; i < contentKeys.Count; i++)
            {
                // A null or empty key leaves that block's current text in place, so callers can
                // update only some positions.
                if (!string.IsNullOrEmpty(contentKeys[i]))
                {
                    _textBlocks[i].set_ui_text(contentKeys[i]);
                }
            }
        }

        /// <summary>
        /// 按下标设置内容
        /// </summary>
        /// <param name="index"></param>
        /// <param name="content"></param>
        public void SetContentByIndex(int index, string content)
        {
            if (_textBlocks.Count <= index || index < 0)
            {
                return;
            }

            // Assigns literal text directly, unlike SetContentKeys, which passes each key through
            // set_ui_text.
            _textBlocks[index].Text = content;
        }
    }
}
