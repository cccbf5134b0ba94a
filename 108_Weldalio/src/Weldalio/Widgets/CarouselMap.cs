/*
 * Rotates one wrapped widget through a set of securities on a shared timer. Assigning Securities
 * builds a circular linked list, shows or collapses the widget, and registers with GlobalTimers
 * only when there are at least two entries. Each timer callback moves HeadNode one step, hands the
 * new security to the widget and fades it in through an opacity storyboard. Hovering over the
 * widget pauses the timer and leaving resumes it. ViewWidget must be set before Securities,
 * because the setter and the animation both use it as a UIElement.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 旋转木马图控件-封装了一个旋转木马图的控件
    /// </summary>
    /// <typeparam name="T">需要循环轮播的组件必须是 ISecuritySettable 的子类</typeparam>
    internal class CarouselMap<T> : ICarouselMapSettable, ISecuritiesSettable, ITimerCallBackSettable where T : ISecuritySettable
    {

        /// <summary>
        /// 定时器间隔时间
        /// </summary>
        public uint TimerElapsed { get; set; }

        /// <summary>
        /// Backing field. A null assignment to ViewWidget is ignored, so an earlier widget stays in
        /// place.
        /// </summary>
        private T _ViewWidget;
        
        /// <summary>
        /// 封装的组件
        /// </summary>
        internal T ViewWidget
        {
            get
            {
                return _ViewWidget;
            }
            set
            {
                if (value == null)
                {
                    return;
                }
                _ViewWidget = value;
                (ViewWidget as UIElement).MouseEnter += delegate (object e, MouseEventArgs s)
                {
                    // With zero or one security no timer is registered, so there is nothing to
                    // pause or resume.
                    if (Securities.Count <= 1)
                    {
                        return;
                    }

                    // Registration is not removed here, so the rotation resumes from the same node
                    // on MouseLeave.
                    GlobalTimers.Instance.PauseTimer(this);
                };

                (ViewWidget as UIElement).MouseLeave += delegate (object e, MouseEventArgs s)
                {
                    if (Securities.Count <= 1)
                    {
                        return;
                    }
                    GlobalTimers.Instance.ContinueTimer(this);
                };
            }
        }


        #region 内部链表组织结构

        private Node HeadNode { get; set; }

        #endregion



        /// <summary>
        /// 历史证券列表
        /// </summary>
        private ICollection<Security> _securities;
        /// <summary>
        /// 设置证券
        /// </summary>
        public ICollection<Security> Securities
        {
            get
            {
                return _securities;
            }
            set
            {
                _securities = value;
                // Unregisters first, so a shrink from several entries to one or none stops the
                // rotation. The setter expects a non-null collection because Count is read
                // straight away.
                if (value.Count < 2)
                {
                    StopDataFeed();
                }
                if (value.Count <= 0)
                {   /// 隐藏控件
                    (ViewWidget as UIElement).Visibility = System.Windows.Visibility.Collapsed;
                    return;
                }
                (ViewWidget as UIElement).Visibility = System.Windows.Visibility.Visible;
                // The list is rebuilt from the new collection each time, so the rotation restarts
                // at its first element.
                HeadNode = CreateLinkedList();

                ///刷新动画
                if (_securities.Count >= 2)
                {
                    InitStoryBoard();
                    StartDataFeed();
                }
                // The first security is shown immediately; later ones only appear on timer ticks.
                ViewWidget.Security = HeadNode.CurSecurity;
            }
        }

        /// <summary>
        /// 创建循环链表
        /// </summary>
        /// <returns></returns>
        private Node CreateLinkedList()
        {
            // The head stays null for an empty collection, and StartDataFeed and the callback both
            // treat that as nothing to rotate.
            Node head = null;
            if (Securities.Count <= 0)
            {
                return head;
            }
            // A single security gets a node whose Next is null, which is never followed because
            // the timer is not registered for fewer than two entries.
            if (Securities.Count == 1)
            {
                return new Node() { CurSecurity = Securities.First(), Next = null };
            }
            Node preNode = null;
            foreach (var security in Securities)
            {
                Node node = new Node();

                node.CurSecurity = security;
                if (preNode == null)
                {
                    head = node;
                }
                if (preNode != null)
                {
                    preNode.Next = node;
                }
                preNode = node;
            }

            // Closes the ring. For [A, B, C] the list is A→B→C→A with head A, so successive ticks
            // show B, C, A and so on.
            preNode.Next = head;
            return head;
        }



        #region 动画有关函数

        /// <summary>
        /// A single storyboard is created with the object and reused for every transition;
        /// GetHashCode also relies on it.
        /// </summary>
        private Storyboard storyboard1 = new Storyboard();

        DoubleAnimation KeyFarmes1;
        /// <summary>
        /// 初始化动画
        /// 实现切换动画
        /// </summary>
        private void InitStoryBoard()
        {

            // Animates Opacity from 0 to 1 over one second, so each newly shown security fades in.
            KeyFarmes1 = new DoubleAnimation()
            {
                From = 0,
                To = 1,
            };
            KeyFarmes1.Duration = new Duration(TimeSpan.FromSeconds(1));
            storyboard1.Children.Add(KeyFarmes1);
            Storyboard.SetTarget(KeyFarmes1, (ViewWidget as UIElement));
            Storyboard.SetTargetProperty(KeyFarmes1, new PropertyPath(UIElement.OpacityProperty));
        }
        #endregion




        #region 数据接口实现

        /// <summary>
        /// 启动数据查询(推送)
        /// </summary>
        public void StartDataFeed()
        {
            // Both guards are needed because the timer may only run when a ring of at least two
            // nodes exists.
            if (HeadNode == null || Securities == null) { return; }
            if (Securities.Count < 2) { return; }
            GlobalTimers.Instance.Registry(this, TimerElapsed);

        }

        /// <summary>
        /// 终止数据查询(推送)
        /// </summary>
        public void StopDataFeed()
        {
            GlobalTimers.Instance.UnRegistry(this);
        }
        #endregion

        /// <summary>
        /// The hash comes from the storyboard created with the object, so it stays stable for the
        /// object's whole lifetime.
        /// </summary>
        public override int GetHashCode()
        {
            return storyboard1.GetHashCode();
        }
        /// <summary>
        /// 定时器轮询业务逻辑 
        /// </summary>
        public void TimerElapedCallBack()
        {
            try
            {
                if (HeadNode == null)
                {
                    return;
                }
                // Advancing HeadNode itself means the current position is remembered between ticks
                // and across pause and resume.
                HeadNode = HeadNode.Next;
                ViewWidget.Security = HeadNode.CurSecurity;
                if (_securities.Count <= 0)
                {
                    return;
                }
                // The second argument makes the storyboard controllable. Restarting it on each
                // tick replays the fade for the new security.
                storyboard1.Begin((ViewWidget) as FrameworkElement, true);



            }
            catch (Exception ex)
            {
                // Any exception raised in the tick is logged as a warning and reported to the APM
                // centre with fixed widget and business names, so the timer callback does not let
                // it escape.
                string err = "HeadNode is null";
                Logger.Warning(err, true);
                WidgetStatisticInfo info =
                    new WidgetStatisticInfo
                    {
                        WidgetName = "BondLinkHsWidget",
                        Business = "TimerElapedCallBack",
                        Message = err
                    };
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(info, ex);
            }
        }
    }
}
