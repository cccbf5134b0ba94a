/*
 * A text block, trimmed with an ellipsis by default, that attaches an EllipseBehavior on each
 * Loaded event and detaches it on Unloaded, so the full-text tooltip tracks changes only while the
 * block is in the visual tree. The behavior is created once and reused across load cycles.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.CompositeControl;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// 新建显示文本类
    /// </summary>
    public class ShowTipTextBlock : TextBlock
    {
        private EllipseBehavior behavoior;
        public ShowTipTextBlock()
        {
            this.TextTrimming = TextTrimming.CharacterEllipsis;
            this.Loaded += LoadedTextBlock;
            this.Unloaded += UnLoadedTextBlock;
        }

        private void LoadedTextBlock(object obj, EventArgs e)
        {
            if (behavoior == null)
            {
                behavoior = new EllipseBehavior();
            }
            (behavoior as EllipseBehavior).Attach(this);
        }

        private void UnLoadedTextBlock(object obj, EventArgs e)
        {
            if (behavoior != null && !behavoior.isHasDetached)
            {
                (behavoior as EllipseBehavior).Detach();
            }
        }
    }
}
