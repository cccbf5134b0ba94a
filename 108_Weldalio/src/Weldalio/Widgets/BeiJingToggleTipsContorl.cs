/*
 * Shows a one-line tip when the assigned security is on the NewThreeBoardA market and has a linked
 * code in the "Stock_144_GZ_BJ" link table. Each assignment of Security recomputes the tip on the
 * calling thread, then applies text, tag and visibility through the dispatcher, discarding the
 * result if Security changed in between. Clicking the tip searches the linked code, keeps the
 * match in the same parent market, switches to the quotation page and runs the keyboard-elf
 * command with it. Hovering underlines the tip.
 */
using Weldalio.Context.Misc;
using Weldalio.UI.Controls;
using Weldalio.Sdk.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Controls;
using Weldalio.Sdk;
using System.Windows.Media;
using Weldalio.DataModel.Business;

namespace Weldalio.Widgets
{
    internal class BeiJingToggleTipsContorl : Widget, ISecuritySettable
    {
        private Security _security;
        public Security Security
        {
            get
            {
                return _security;
            }
            set
            {
                _security = value;
                // Every assignment refreshes, even when the same security is set again.
                StartDataFeed();
            }
        }
        private TextLabel ToggleTbk { get; }

        public override bool isLogicSealMember { get; set; }

        public BeiJingToggleTipsContorl(ViewableModule parent_module) : base(parent_module)
        {
            ToggleTbk = new TextLabel { Padding = new Thickness(3, 1, 0, 1) };
            this.SetBorderBrushKey("Brush.L2");
            this.BorderThickness = new Thickness(0, 1, 0, 0);
            DockPanel mainPanel = new DockPanel { LastChildFill = false };
            mainPanel.AddChild(ToggleTbk, System.Windows.Controls.Dock.Left);
            ToggleTbk.SetForegroundKey("Brush.Blue6");
            ToggleTbk.SetFontSizeKey("FontSize.Smaller");
            ToggleTbk.MouseMove += ToggleTbk_MouseMove;
            ToggleTbk.MouseLeave += ToggleTbk_MouseLeave;
            ToggleTbk.MouseLeftButtonUp += ToggleTbk_MouseLeftButtonUp;

            this.Child = mainPanel;
        }

        private async void ToggleTbk_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The tag holds the linked security stored by RefreshData; before any successful
            // lookup it is null and the click does nothing.
            var linkSecurity = ToggleTbk.Tag as Security;
            if (!Security.IsNullOrBad(linkSecurity))
            {
                // The search is by code alone, so results can come from several markets and are
                // filtered on the next line.
                var searchResult = new SearchLikeSecurityReplyData(await NewProtocol.DataCenter.RequestFuzzySecurityV2(new List<string> { linkSecurity.Code.ToString() }));
                var targetSecurity = searchResult.securities.FirstOrDefault(it => it.Market.ParentMarket == linkSecurity.Market.ParentMarket && it.Code == linkSecurity.Code);
                if (!Security.IsNullOrBad(targetSecurity))
                {
                    var cmdArgs = new KeyboardElfResultCastArgs { new_security = targetSecurity };
                    // The page is switched first, then the command is executed with the main
                    // window as its target.
                    ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage);
                    ConsoleCommands.keyboard_elf_result_cast.command.Execute(cmdArgs, Application.Current.MainWindow);
                }
            }
        }

        private void ToggleTbk_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ToggleTbk.show_underline = true;
        }
        private void ToggleTbk_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ToggleTbk.show_underline = false;
        }
        private void RefreshData()
        {
            // These defaults mean any failed check below leaves the widget hidden with no link.
            var visable = Visibility.Hidden;
            var sec = Security;
            var txt = string.Empty;
            Security linkSecurity = null;
            if (!Security.IsNullOrBad(sec) && sec.Market.IsOneOf(Markets.NewThreeBoardA))
            {
                // With no matching key, FirstOrDefault yields a default pair whose Value is null,
                // which the empty check below catches.
                var linkinfo = StockLinkClass.instance.GetStockLink("Stock_144_GZ_BJ").FirstOrDefault(it => it.Key == sec.Code.ToString()).Value;
                if (!string.IsNullOrEmpty(linkinfo))
                {
                    // The link value must split on ':' into exactly two parts, which become the
                    // two constructor arguments of the linked security.
                    var infos = linkinfo.Split(':');
                    if (infos.Count() == 2)
                    {
                        visable = Visibility.Visible;
                        linkSecurity = new Security(infos[0], infos[1]);
                        // One text says the code has already switched, the other says this is the
                        // old code; both end with the linked code.
                        if (SecurityToBlock.instance.IsBeiJingToggle(sec))
                        {
                            txt = "已切换代码，股票代码为" + linkSecurity.Code;
                        }
                        else
                        {
                            txt = "当前为旧代码，新代码为" + linkSecurity.Code;
                        }
                    }
                }
            }
        
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A newer assignment has already queued its own refresh, so this stale result is
                // dropped.
                if (sec != Security)
                {
                    return;
                }
                // Without a link, the previous text and tag stay in place and only the visibility
                // changes.
                if (!Security.IsNullOrBad(linkSecurity))
                {
                    ToggleTbk.Text = txt;
                    ToggleTbk.Tag = linkSecurity;
                }
                this.Visibility = visable;
            }));
        }

        /// <summary>
        /// There is no subscription: starting just refreshes once, and stop and market changes do
        /// nothing.
        /// </summary>
        public override void StartDataFeed()
        {
            RefreshData();
        }
        public override void StopDataFeed()
        {
        }
        public override void MarketChanged(string market)
        {
        }
    }
}
