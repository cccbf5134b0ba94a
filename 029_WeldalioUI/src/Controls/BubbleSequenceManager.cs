/*
 * Shows bubble wrappers one at a time, in the order they arrive. Enqueue shows a wrapper at once
 * when nothing is showing, and otherwise appends it to a waiting list. The Closed handler is
 * hooked on every enqueued wrapper. When the current bubble closes, the handler shows the head of
 * the waiting list. A waiting wrapper that closes before its turn is dropped from the list.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.UI.Controls
{
    /*
    以队列的方式顺序展示BubbleWrapper. 用户关闭一个之后，就展示下一个.
    */
    class BubbleSequenceManager
    {
        /// <summary>
        /// 当前正在显示的BubbleWrapper
        /// </summary>
        private BubbleWrapper _bubbleCurrentShowing;
        /*
        其余的BubbleWrapper在List里面头尾相连.
        */
        private List<BubbleWrapper> _bubbleWrappers = new List<BubbleWrapper>();

        /// <summary>
        /// 如果当前没有显示的BubbleWrapper, 则直接Show.
        /// </summary>
        /// <param name="bubbleWrapper"></param>
        public void Enqueue(BubbleWrapper bubbleWrapper)
        {
            if (this._bubbleCurrentShowing != null)
            {
                this._bubbleWrappers.Add(bubbleWrapper);
            }
            else
            {
                this.ShowBubble(bubbleWrapper);
            }
            // Hooked in both branches, so a wrapper that is still waiting can be removed if it
            // closes early.
            bubbleWrapper.Closed += OnBubbleCurrentShowingClosed;
        }

        /// <summary>
        /// 自动展示下一个Bubble
        /// </summary>
        private void OnBubbleCurrentShowingClosed(object sender, EventArgs e)
        {
            var currentBubble = sender as BubbleWrapper;
            if (currentBubble == null) return;
            currentBubble.Closed -= OnBubbleCurrentShowingClosed;
            // Example: enqueuing A, B and C shows A with [B, C] waiting. Closing B leaves [C],
            // closing A shows C, and closing C sets the current bubble to null.
            if (currentBubble == this._bubbleCurrentShowing)
            {
                if (this._bubbleWrappers.Count > 0)
                {
                    var bubbleWrapperNext = this._bubbleWrappers[0];
                    this._bubbleWrappers.RemoveAt(0);
                    ShowBubble(bubbleWrapperNext);
                }
                else
                {
                    this._bubbleCurrentShowing = null;
                }
            }
            else
            {
                this._bubbleWrappers.Remove(currentBubble);
            }
        }

        private void ShowBubble(BubbleWrapper bubbleWrapper)
        {
            this._bubbleCurrentShowing = bubbleWrapper;
            this._bubbleCurrentShowing.InternalShow();
        }
    }
}
