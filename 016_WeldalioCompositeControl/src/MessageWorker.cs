/*
 * Stacks toast windows, showing at most MaxShowNumber at once and holding extra messages in a
 * first-in, first-out queue. A new message over the limit is queued and makes the oldest window
 * start leaving. When a window raises PositionMoveDown, it is removed and closed, the remaining
 * windows slide down, and the next waiting message is shown. RequestID matches each event to the
 * window that raised it.
 */
using Flight.Base;
using Weldalio.Core.DataModel;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media.Animation;

namespace Weldalio.CompositeControl
{
    public class MessageWorker : UIElement
    {
        #region 提示信息
        // 窗口的高度(尽量缩小高度，可以更加流畅)
        private static double WINDOW_Height = 70;

        // 每个提示窗口直接的距离
        private static double WINDOW_MARGIN = 5;

        // 提示窗口向下移动的动画时间
        private static double MOVE_DOWN_TIMESPAN = 500;

        // 请求序号
        private static int requestID;

        // 正在展示的窗口
        public readonly static List<SuccessTipWindow> QueueWindow = new List<SuccessTipWindow>();

        // 超出一定展示数量的队列
        public readonly static Queue<Tuple<BrokerAccount, string, string, MessageTipType>> QueueWaitingMsg = new Queue<Tuple<BrokerAccount, string, string, MessageTipType>>();

        // 最大同时显示的成功提示
        private static int MaxShowNumber = 2;

        // 监控器
        public readonly static Storyboard Storyboard = new Storyboard();

        public static void SetResult(BrokerAccount account, string title, string message, MessageTipType tipType)
        {
            try
            {
                // For example, with two windows A and B shown, a message C is queued and A starts
                // to leave. When A reports back, C opens in slot 1 next to B.
                if (QueueWindow.Count >= MaxShowNumber)
                {
                    // 如果同时弹出的框框达到了上限，则这个放入待机队列，等待随后一个框框关闭的时候重新弹出

                    var msgTuple = new Tuple<BrokerAccount, string, string, MessageTipType>(account, title, message, tipType);
                    QueueWaitingMsg.Enqueue(msgTuple);

                    // 主动填装进去的，需要强制关闭第一个
                    MakeFirstWindowDisappear();
                }
                else
                {
                    // QueueWindow.Count is passed as the new window's slot, counted from 0.
                    var successTipWindow = new SuccessTipWindow(QueueWindow.Count, account, title, message, tipType);
                    // Interlocked gives each window a distinct ID, which Window_PositionMoveDown
                    // uses to find it again.
                    successTipWindow.RequestID = Interlocked.Increment(ref requestID);

                    // 动画播放完了之后需要重新排位
                    successTipWindow.PositionMoveDown += Window_PositionMoveDown;

                    // 记录
                    QueueWindow.Add(successTipWindow);

                    // 然后播放从右侧弹出的动画
                    successTipWindow.MoveLeftAnimation();
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "MessageWorker.SetResult", ex.ToString());
            }
        }
        #endregion

        #region 暂停播放关闭动画
        /// <summary>
        /// 暂停播放关闭动画
        /// </summary>
        internal static void PauseStoryboard()
        {
            // Every child must be a Storyboard, because each one is cast and paused without a
            // check.
            foreach (var item in Storyboard.Children)
            {
                var storyBoard = item as Storyboard;
                storyBoard.Pause();
            }
        }
        #endregion

        #region 继续播放关闭动画
        internal static void ResumeStoryboard()
        {
            foreach (var item in Storyboard.Children)
            {
                var storyBoard = item as Storyboard;
                storyBoard.Resume();
            }
        }
        #endregion

        #region 动画播放完了之后需要重新排位
        private static void Window_PositionMoveDown(SuccessTipWindow obj)
        {
            // 释放掉关闭的窗口
            var targetWindow = QueueWindow.Find(x => x.RequestID == obj.RequestID);
            if (targetWindow != null)
            {
                QueueWindow.Remove(targetWindow);
                // Unsubscribing before Close keeps a closed window from reaching this handler
                // again.
                targetWindow.PositionMoveDown -= Window_PositionMoveDown;
                targetWindow.Close();
            }

            // 触发操作正在展示的展示框下移动
            OnPositionMoveDown();

            // 如果信息队列与待展示队列之和的数量已经超过了要求展示的数量
            // 则从过量的准备展示的数量中选择一个
            if (QueueWindow.Count + QueueWaitingMsg.Count > MaxShowNumber)
            {
                MakeFirstWindowDisappear();
            }
        }

        private static void OnPositionMoveDown()
        {
            // 强制其他展示出来的框框往下移动
            PositionAnimation();

            if (QueueWaitingMsg.Any())
            {
                var firstMsgTuple = QueueWaitingMsg.Dequeue();

                // 从第一个开始弹出消息框
                var successTipWindow = new SuccessTipWindow(QueueWindow.Count, firstMsgTuple.Item1, firstMsgTuple.Item2, firstMsgTuple.Item3, firstMsgTuple.Item4);
                successTipWindow.RequestID = Interlocked.Increment(ref requestID);

                successTipWindow.PositionMoveDown += Window_PositionMoveDown;

                QueueWindow.Add(successTipWindow);
                successTipWindow.MoveLeftAnimation();
            }
        }
        #endregion

        #region 如果正在显示的框框大小变化，则需要通过调整位置是下面的移动
        private static void PositionAnimation()
        {
            try
            {
                if (!QueueWindow.Any())
                {
                    return;
                }

                // 确定上边界
                var workHeight = SystemParameters.WorkArea.Bottom;

                foreach (var item in QueueWindow)
                {
                    // A window whose Top plus 75 (height 70 and margin 5) reaches the bottom of
                    // the work area is skipped. For example, with a bottom of 1040, a window at
                    // Top 970 gives 1045 and does not move.
                    if (item.Top + WINDOW_Height + WINDOW_MARGIN >= workHeight)
                    {
                        // 已经超出屏幕，不移动
                        continue;
                    }

                    // 当移动下来的时候不超过屏幕的下检，则移动
                    var moveDown = new DoubleAnimation
                    {
                        From = 0,
                        To = (item.Height - WINDOW_Height),
                        Duration = new Duration(TimeSpan.FromMilliseconds(MOVE_DOWN_TIMESPAN))
                    };

                    var storyDown = new Storyboard();
                    storyDown.Children.Add(moveDown);

                    Storyboard.SetTarget(moveDown, item.BorderMain);
                    Storyboard.SetTargetProperty(moveDown, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.Y)"));

                    storyDown.Begin();
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "MessageWorker.PositionAnimation", ex.ToString());
            }
        }
        #endregion

        #region 使最前面的宣布离开屏幕
        /// <summary>
        /// 使最前面的宣布离开屏幕
        /// </summary>
        internal static void MakeFirstWindowDisappear(SuccessTipWindow firstWindow = null, TimeSpan? beginTime = null)
        {
            try
            {
                beginTime = beginTime == null ? new TimeSpan(0) : beginTime;
                // The calls in this class only reach this point with at least one window shown.
                firstWindow = firstWindow == null ? QueueWindow.First() : firstWindow;

                if (firstWindow == null)
                {
                    return;
                }

                // The flag makes repeated requests for the same window, such as several messages
                // queued while it is already leaving, do nothing.
                if (firstWindow.IsReadyToDisappear)
                {
                    return;
                }

                firstWindow.IsReadyToDisappear = true;

                // If the window has no closing storyboard yet, MoveDownAnimation handles the
                // closing. If its storyboard is active, it was paused through the shared
                // Storyboard, so everything there is resumed. Otherwise the storyboard restarts
                // after beginTime.
                if (!firstWindow.StoryDown.Children.Any())
                {
                    firstWindow.MoveDownAnimation(beginTime, EventArgs.Empty);
                }
                else
                {
                    if (firstWindow.StoryDown.GetCurrentState() == ClockState.Active)
                    {
                        ResumeStoryboard();

                        return;
                    }
                    else
                    {
                        firstWindow.StoryDown.BeginTime = beginTime;
                        firstWindow.StoryDown.Begin();
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "MessageWorker.MakeFirstWindowDisappear", ex.ToString());
            }
        }
        #endregion
    }
}
