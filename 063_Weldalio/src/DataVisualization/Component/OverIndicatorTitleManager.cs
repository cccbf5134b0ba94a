/*
 * Manages the single title strip shown for an overlaid indicator on a chart. OverlapTitle events
 * add, remove or update an OverlapTitleControl in the element mask's top area. The control's
 * delete, hide and show callbacks are turned back into OverlapTitle notices to the host. Each
 * callback also sets the trendKLineHandler's checked or visible flag, calls its UpdateXmlDocument,
 * and then calls WeldalioBratenor.Current.SendActionNew. Every title is stored under one fixed
 * key, so at most one is tracked at a time.
 */
using System;
using System.Collections.Generic;
using Weldalio.DataVisualization.Interface;

using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.DataModel.Business;

namespace Weldalio.DataVisualization.Component
{
    public class OverIndicatorTitleManager : IChartFunction, ITrendOverIndicatorFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        /// <inheritdoc/>
        public ComponentType componentType => ComponentType.OverIndicatorTitleManager;
        /// <inheritdoc/>
        public IOuterDataProvider DataProvider { get; set; }
        /// <inheritdoc/>
        public IGetContainer Containers { get; set; }

        public bool IsNeedReverseNotify { get; set; } = true;

        /// <summary>
        /// Only OverlapTitle is subscribed, and OnNotifyCustomizedEvent ignores any other type it
        /// is handed anyway.
        /// </summary>
        public List<EventType> NeededEvents { get; set; }
            = new List<EventType>()
        {
            EventType.OverlapTitle,
        };

        /// <summary>
        /// Must be assigned before a title's delete, hide or show callback fires while a title is
        /// tracked, because those handlers use it directly.
        /// </summary>
        public ITrendOverIndicator trendKLineHandler { get; set; }

        /// <summary>
        /// Keyed only by _overIndicatorTitle, so it holds zero or one control; RemoveComponent
        /// empties it.
        /// </summary>
        private Dictionary<string, OverlapTitleControl> titleDic
            = new Dictionary<string, OverlapTitleControl>();

        private string _overIndicatorTitle = "OverIndicatorTitle";
        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (EventType.OverlapTitle != type)
            {
                return;
            }
            // The args are read as OverlapTitleArgs and overlapTitleType picks add, remove or
            // update; any other type value passes through with no effect.
            var args = e as OverlapTitleArgs;
            if (args.overlapTitleType == OverlapTitleType.Add)
            {
                 // Double-click on the title is turned off and the control is docked at the top of
                 // the element mask; it then replaces whatever the dictionary held under the key.
                 var title = new OverlapTitleControl(args.security, args.titleMsg, args.brushKey, false)
                {
                    Margin = new Thickness(8, 2, 0, 0),
                };
                 title.TitleDoubleClick = false;
                 Containers.GetElementMask().AddTopControl(title, Dock.Top, false);
                titleDic[_overIndicatorTitle] = title;
                // The constructor receives only the message, so when the line starts hidden
                // UpdateTitle is called again to pass the hidden flag.
                if (args.OverlapLineHide) {
                    titleDic[_overIndicatorTitle].UpdateTitle(args.titleMsg, args.OverlapLineHide);
                }
                title.DeleteAction += NotifyDeleteTitleControl;
                title.HideAction += NotifyHideTitleControl;
                title.ShowAction += NotifyShowTitleControl;
            }
            else if (args.overlapTitleType == OverlapTitleType.Remove)
            {
                // Remove does nothing when no title is tracked.
                if (titleDic.ContainsKey(_overIndicatorTitle))
                {
                    Containers.GetElementMask().RemoveTopControl(titleDic[_overIndicatorTitle]);
                    titleDic.Remove(_overIndicatorTitle);
                }
            }
            else if (args.overlapTitleType == OverlapTitleType.Update)
            {
                if (titleDic.ContainsKey(_overIndicatorTitle))
                {
                    // Update keeps the control's own OverlapLineHide state and swaps only the
                    // message text.
                    titleDic[_overIndicatorTitle].UpdateTitle(args.titleMsg, titleDic[_overIndicatorTitle].OverlapLineHide);
                }
            }
        }
        /// <inheritdoc/>
        public void RemoveComponent()
        {
            // Each control is taken off the mask inside the loop, and the dictionary is cleared
            // only after it, because removing entries during foreach would throw.
            foreach (var item in titleDic)
            {
                Containers.GetElementMask().RemoveTopControl(item.Value);
            }
            titleDic.Clear();
        }
        /// <inheritdoc/>
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            // This component needs no quote fields, so an empty list is returned whatever
            // isOnlySubQuotes is.
            var quotes = new List<QuoteField>();
            return quotes; 
        }
        /// <inheritdoc/>
        public void RegistComponent()
        {
            
        }

        /// <summary>
        /// 通知删除标题
        /// </summary>
        private void NotifyDeleteTitleControl(Security security)
        {
            // The host notice and the handler update happen only while a title is tracked; the
            // SendActionNew call below runs in either case.
            if (titleDic.ContainsKey(_overIndicatorTitle))
            {
                var deleteArgs = new OverlapTitleArgs(OverlapTitleType.Remove, security);
                // The host receives a Remove notice for the security, and the unchecked state is
                // then persisted through UpdateXmlDocument.
                this.NotifyHostEvent?.Invoke(EventType.OverlapTitle, null, deleteArgs);
                this.trendKLineHandler.OverIndicatorChecked = false;
                this.trendKLineHandler.UpdateXmlDocument();
            }
            WeldalioBratenor.Current.SendActionNew(24920, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "分时", "指标叠加", "关闭" });
        }

        /// <summary>
        /// 通知隐藏标题
        /// </summary>
        private void NotifyHideTitleControl(Security security,List<string> titleMsg)
        {
            if (titleDic.ContainsKey(_overIndicatorTitle))
            {
                // Marks the overlay hidden and persists that state, then tells the host with a
                // NoticeHide that carries the title messages.
                this.trendKLineHandler.OverIndicatorVisible = false;
                this.trendKLineHandler.UpdateXmlDocument();
                var noticeArgs = new OverlapTitleArgs(OverlapTitleType.NoticeHide, security, titleMsg);
                this.NotifyHostEvent?.Invoke(EventType.OverlapTitle, null, noticeArgs);
            }
            WeldalioBratenor.Current.SendActionNew(24921, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "分时", "指标叠加", "隐藏" });
        }
        /// <summary>
        /// 通知显示标题
        /// </summary>
        private void NotifyShowTitleControl(Security security, List<string> titleMsg, string brushKey)
        {
            if (titleDic.ContainsKey(_overIndicatorTitle))
            {
                // Mirrors the hide path: it marks the overlay visible, persists that, and sends
                // NoticeShow with the messages and the brush key.
                this.trendKLineHandler.OverIndicatorVisible = true;
                this.trendKLineHandler.UpdateXmlDocument();
                var show = new OverlapTitleArgs(OverlapTitleType.NoticeShow, security, titleMsg, brushKey);
                this.NotifyHostEvent?.Invoke(EventType.OverlapTitle, null, show);
            }
            WeldalioBratenor.Current.SendActionNew(24922, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "分时", "指标叠加", "显示" });
        }
    }
}
