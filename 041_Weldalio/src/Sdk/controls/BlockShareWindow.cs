using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// The block share window (板块股分享). Opened on a block's list with the stocks to share, it shows them and
    /// makes their share code to copy: a HuaCode document of function BlockShare (the header that HuaCodeHead
    /// reads, then the block and one item per stock in the form of the project's other share codes). Opened on
    /// a received code (LoadDataFromHuaCodeXml), it shows the stocks that the sharer sent.
    /// </summary>
    public class BlockShareWindow : WeldalioWindow
    {
        private static readonly string Function = HRemoteFuctions.BlockShare.ToString();

        public Block block;
        public List<Security> securities = new List<Security>();

        /// <summary>The sharer's shown name when the window opens a received code; null when it shares.</summary>
        private string _sharer;

        public BlockShareWindow()
        {
            Width = 420;
            Height = 360;
            Loaded += (sender, e) => Content = CreateContent();
        }

        /// <summary>
        /// Reads the stocks (and the block) of a received BlockShare code. False when the text is no such code
        /// or holds no stock, so the caller does not show the window.
        /// </summary>
        public Task<bool> LoadDataFromHuaCodeXml(string data, string name)
        {
            securities = new List<Security>();
            try
            {
                var doc = new XmlDocument();
                doc.LoadXml(data);
                var root = doc.SelectSingleNode("HuaCode");
                if (root?.Attributes["Function"]?.Value != Function)
                    return Task.FromResult(false);
                var blockNode = root.SelectSingleNode("Block");
                if (blockNode == null)
                    return Task.FromResult(false);
                int.TryParse(blockNode.Attributes["id"]?.Value, out int id);
                block = new Block(id, blockNode.Attributes["name"]?.Value ?? string.Empty);
                foreach (XmlNode item in blockNode.SelectNodes("item"))
                {
                    string market = item.Attributes["weldalio_market"]?.Value;
                    string code = item.Attributes["code"]?.Value;
                    if (string.IsNullOrEmpty(market) || string.IsNullOrEmpty(code))
                        continue;
                    var security = new Security(market, code);
                    if (!security.IsBad && !securities.Contains(security))
                        securities.Add(security);
                }
            }
            catch (XmlException ex)
            {
                Logger.Info("BlockShare: not a share code, " + ex.Message);
                return Task.FromResult(false);
            }
            _sharer = name;
            return Task.FromResult(securities.Count > 0);
        }

        /// <summary>
        /// The share code of the block and its stocks, signed with the user's account.
        /// </summary>
        private string CreateHuaCode()
        {
            var doc = new XmlDocument();
            var root = doc.CreateElement("HuaCode");
            root.SetAttribute("Version", "1");
            root.SetAttribute("User", Helpers.GetCurUserName() ?? string.Empty);
            root.SetAttribute("Function", Function);
            root.SetAttribute("Product", System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name ?? string.Empty);
            root.SetAttribute("Compress", "None");
            root.SetAttribute("Encode", "None");
            doc.AppendChild(root);
            var blockElement = doc.CreateElement("Block");
            if (block != null)
            {
                blockElement.SetAttribute("id", block.id.ToString());
                blockElement.SetAttribute("name", block.name ?? string.Empty);
            }
            foreach (var security in securities ?? Enumerable.Empty<Security>())
            {
                var item = doc.CreateElement("item");
                item.SetAttribute("weldalio_market", security.Market.ToString());
                item.SetAttribute("code", security.Code.ToString());
                blockElement.AppendChild(item);
            }
            root.AppendChild(blockElement);
            return doc.OuterXml;
        }

        private FrameworkElement CreateContent()
        {
            var panel = new DockPanel { LastChildFill = true };
            string blockName = block?.name;
            var title = new TextBlock
            {
                Margin = new Thickness(10, 10, 10, 0),
                TextWrapping = TextWrapping.Wrap,
                Text = _sharer == null ? blockName : string.Format("{0}: {1}", _sharer, blockName),
            };
            DockPanel.SetDock(title, Dock.Top);
            panel.Children.Add(title);
            if (_sharer == null)
            {
                var copy = new HuaCodeCopySharedControl(CreateHuaCode()) { Height = 120 };
                DockPanel.SetDock(copy, Dock.Bottom);
                panel.Children.Add(copy);
            }
            var list = new ListBox { Margin = new Thickness(10) };
            foreach (var security in securities ?? Enumerable.Empty<Security>())
                list.Items.Add(security.Market + " " + security.Code);
            panel.Children.Add(list);
            return panel;
        }
    }
}
