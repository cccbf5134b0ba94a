using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// The trend chart's danmaku (bullet comments): a canvas over the chart's plot on which 041's DanmakuView plays
    /// the security's comments while the danmaku is open (DanmakuInstance, "danmaku/is_open"), and the comments the
    /// danmaku widget sends (ConsoleCommands.DanmakuSendCommand: the user's own text with its colour index, or an
    /// advert's AdvertisingDanmuInfo).
    /// </summary>
    public class DanmakuControl : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        public ComponentType componentType => ComponentType.Danmaku;
        public IOuterDataProvider DataProvider { get; set; }
        public IGetContainer Containers { get; set; }
        public bool IsNeedReverseNotify { get; set; }
        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public List<EventType> NeededEvents { get; set; } = new List<EventType>
        {
            EventType.SecurityChanged,
            EventType.IsVisibleChanged,
            EventType.MasterChartSizeChanged,
        };

        private readonly Canvas _canvas = new Canvas { ClipToBounds = true };
        private DanmakuView _view;
        private FrameworkElement _host;
        private Security _security = Security.BadSecurity;

        public DanmakuControl()
        {
            ConsoleCommands.DanmakuSendCommand.command_binding.Executed += OnSend;
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            switch (type)
            {
                case EventType.SecurityChanged:
                    _security = (e as SecurityChangedArgs)?.NewSecurity ?? Security.BadSecurity;
                    if (_view != null)
                    {
                        _view.security = _security;
                    }
                    break;
                case EventType.IsVisibleChanged:
                    if ((e as IsVisibleChangedArgs)?.IsVisible == true)
                    {
                        Show();
                    }
                    else
                    {
                        _view?.hide();
                    }
                    break;
                case EventType.MasterChartSizeChanged:
                    Resize();
                    break;
            }
        }

        /// <summary>
        /// The view is made once the chart stands in its page (its host is the chart group widget around the mask); the
        /// shown chart's canvas becomes the one the comments are drawn on, and the danmaku opens where the user left it open.
        /// </summary>
        private void Show()
        {
            Canvas mask = Containers?.GetComponentsContainer()?.AsCanvas();
            if (mask == null)
            {
                return;
            }
            if (_view == null)
            {
                Widget widget = mask.GetNearestParentWithType<Widget>();
                if (widget == null)
                {
                    return;
                }
                _host = widget;
                mask.Children.Add(_canvas);
                _view = new DanmakuView(widget) { security = _security };
                DanmakuInstance.instance.list_all_canvas.Add(_canvas);
                DanmakuInstance.instance.dic_wid_to_danmaku_view[_host] = _view;
            }
            DanmakuInstance.instance.cur_danmaku_canvas = _canvas;
            DanmakuInstance.instance.target_element = _canvas;
            Resize();
            DanmakuInstance.instance.show_danmaku(false);
        }

        private void Resize()
        {
            Canvas mask = Containers?.GetComponentsContainer()?.AsCanvas();
            if (mask == null || _view == null)
            {
                return;
            }
            _canvas.Width = mask.ActualWidth;
            _canvas.Height = mask.ActualHeight;
            _view.set_size(mask.ActualWidth, mask.ActualHeight);
        }

        /// <summary>A sent comment plays on the shown chart at once, as the user's own (no security check).</summary>
        private void OnSend(object sender, ExecutedRoutedEventArgs e)
        {
            if (_view == null || DanmakuInstance.instance.cur_danmaku_canvas != _canvas)
            {
                return;
            }
            if (e.Parameter is KeyValuePair<string, string> text)
            {
                _view.add_one_uesr_message(text.Key, new DanmakuItem { type = "1", content = text.Key, font_obj = text.Value, security = _security }, true);
            }
            else if (e.Parameter is AdvertisingDanmuInfo advert)
            {
                _view.add_one_uesr_message(advert.Content, new AdvertisingDanmuItem { type = "1", content = advert.Content, font_obj = "0", Action = advert.ClickAction, security = _security }, true);
            }
        }

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void RegistComponent()
        {
            Show();
        }

        public void RemoveComponent()
        {
            ConsoleCommands.DanmakuSendCommand.command_binding.Executed -= OnSend;
            _view?.hide();
            if (_host != null)
            {
                DanmakuInstance.instance.dic_wid_to_danmaku_view.Remove(_host);
                DanmakuInstance.instance.list_all_canvas.Remove(_canvas);
            }
        }
    }
}
