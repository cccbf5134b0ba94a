/*
 * Shows bubbles one at a time. Enqueue shows a bubble at once when none is showing; otherwise it
 * appends the bubble to a first-in-first-out list. The Closed event of every enqueued bubble
 * drives the queue: when the showing bubble closes, the next queued one is shown, and a queued
 * bubble that closes early is dropped from the list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace Weldalio.UI.Controls
{
    internal class BubbleSequenceManager
    {
        /// <summary>
        /// Waiting bubbles in arrival order; index 0 is shown next.
        /// </summary>
        List<BubbleWrapper> _bubbleWrappers = new List<BubbleWrapper>();
        /// <summary>
        /// The single bubble on screen, or null when nothing is showing.
        /// </summary>
        BubbleWrapper _bubbleCurrentShowing;

        public void Enqueue(BubbleWrapper bubbleWrapper)
        {
            if (_bubbleCurrentShowing is not null) _bubbleWrappers.Add(bubbleWrapper);
            else ShowBubble(bubbleWrapper);

            // The handler is attached even when the bubble was shown straight away, so its closing
            // still advances the queue.
            BindBubbleWrapperClose(bubbleWrapper);
        }

        public void BindBubbleWrapperClose(BubbleWrapper bubbleWrapper)
        {
            bubbleWrapper.Closed += OnBubbleCurrentShowingClosed;
        }

        private void OnBubbleCurrentShowingClosed(object sender, EventArgs e)
        {
            if (sender is not BubbleWrapper bubble) return;

            // Detached first, so each bubble is handled once.
            bubble.Closed -= OnBubbleCurrentShowingClosed;
            if (bubble == _bubbleCurrentShowing)
            {
                if (_bubbleWrappers.Count > 0)
                {
                    var wrapper = _bubbleWrappers[0];
                    _bubbleWrappers.RemoveAt(0);
                    ShowBubble(wrapper);
                }
                else _bubbleCurrentShowing = null;
            }
            else _bubbleWrappers.Remove(bubble);
        }

        internal void ShowBubble(BubbleWrapper bubbleWrapper)
        {
            if (_bubbleCurrentShowing is not null)
            {
                _bubbleCurrentShowing.Close();
                _bubbleCurrentShowing = null;
            }
            _bubbleCurrentShowing = bubbleWrapper;
            _bubbleCurrentShowing.InternalShow();
        }

    }


}
