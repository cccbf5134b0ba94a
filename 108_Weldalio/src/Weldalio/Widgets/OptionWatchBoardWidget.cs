/*
 * Wraps the option watch board control as a widget and passes through its configuration and DIY
 * flag. It forwards the control's security messages to its own event and ties the data feed to the
 * shared watch assist data manager.
 */
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.CompositeControl;
using Weldalio.CompositeControl.OptionControl;
using Weldalio.Sdk;
using Weldalio.CompositeControl.WatchAssist;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 期权看盘表部件
    /// </summary>
    public class OptionWatchBoardWidget : Widget, IDiyConfig, IDisposable,IDiyWidget, IChangeCodeNotify
    {
        /// <summary>
        /// 期权看盘表
        /// </summary>
        private OptionWatchBoardCtl _optionWatchBoardCtl;
        public OptionWatchBoardWidget(LayoutWindow ownerWindow)
        {
            _optionWatchBoardCtl = new OptionWatchBoardCtl(ownerWindow);
            _optionWatchBoardCtl.SendProcessMessage += SendProcessMessageEvent;
            this.Child = _optionWatchBoardCtl;
        }
        public event SendSecurityInfoMessage SendProcessMessage;
        private void SendProcessMessageEvent(Weldalio.Core.Security security, KeyboardElfResultCastArgs _args = null)
        {
            // Only the security is forwarded; any keyboard result arguments received are replaced
            // with null.
            SendProcessMessage?.Invoke(security, null);
        }

        public void SetConfig(string config)
        {
            _optionWatchBoardCtl?.SetConfigJson(config);
        }
        public string GetConfig()
        {
            return _optionWatchBoardCtl?.ConfigJson;
        }

        public bool IsDiyWidget
        {
            get
            {
                // No null check; the control is always created in the constructor.
                return this._optionWatchBoardCtl.IsDiy;
            }
            set
            {
                this._optionWatchBoardCtl.IsDiy = value;
            }
        }

        public override bool isLogicSealMember
        {
            get
            {
                // Always true; the setter discards assigned values.
                return true;
            }

            set
            {
            }
        }

        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
            // The control's subscriber is added to the shared manager when the feed starts and
            // removed again in StopDataFeed, so the two calls are expected in pairs.
            WatchAssistDataManage.GetInstance().AddSubscriber(_optionWatchBoardCtl.DataSubscriber);
        }

        public override void StopDataFeed()
        {
            WatchAssistDataManage.GetInstance().RemoveSubscriber(_optionWatchBoardCtl.DataSubscriber);
        }

        public override void Dispose()
        {
            this.Dispose(true);
            // Finalization is suppressed after the base disposal has run.
            GC.SuppressFinalize(this);
        }

        public virtual void Dispose(bool disposing)
        {
            // Runs the base disposal whatever the disposing value is.
            base.Dispose();
        }
    }
}
