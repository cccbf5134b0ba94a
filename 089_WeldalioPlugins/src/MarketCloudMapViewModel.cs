/*
 * Builds and refreshes a three-level treemap of market blocks, sub-industries and stocks, and
 * keeps a small tooltip table in step with the node under the mouse. StartDataFeed loads the whole
 * tree from the cloud endpoint, and a five-minute timer then refreshes the values of existing
 * nodes in place; tree changes are always made on the UI dispatcher. Selection, tooltip, click and
 * hide messages arrive through the tree map's event aggregator and are handled here or re-raised
 * as .NET events. The colour field and area field chosen by the user decide which values nodes
 * display and weigh, which tooltip cells are shown, and which realtime fields are requested. The
 * shared tooltip cells in _tipsItems are both shown through Cells and written by the realtime
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.Plugins.ViewModel;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using static Weldalio.UI.Theme;

namespace Weldalio.Plugins
{
    /// <summary>
    /// Message for a combo-box choice; HandlerSelectEvent ignores it when DataId is null, and
    /// ignores the Market type.
    /// </summary>
    public class SelectedEvent
    {
        public ComboxType Type { get; set; }

        public string SelectedName { get; set; }

        public QuoteField DataId { get; set; }
    }

    public class RequestRealDataEvent
    {
        public TreeNode<IconNodeViewModel> NodeData { get; set; }
    }

    public class ShowTipsDataEvent
    {
        public TreeNode<IconNodeViewModel> NodeData { get; set; }

        public Point MousePosition { get; set; }
    }


    public class RequestTipsDataEvent
    {
        public TreeNode<IconNodeViewModel> NodeData { get; set; }
    }

    public class HideTipsEvent
    {
    }

    /// <summary>
    /// Published by this view model with NodeData left unset, after data loads, selection changes
    /// and icon toggles.
    /// </summary>
    public class RefreshEvent
    {
        public TreeNode<IconNodeViewModel> NodeData { get; set; }
    }

    public class DoubleClickEvent
    {
        public TreeNode<IconNodeViewModel> NodeData { get; set; }
    }

    public class ClickEvent
    {
        public TreeNode<IconNodeViewModel> NodeData { get; set; }
    }


    public class RefreshDataEvent
    {
    }

    public sealed class MarketCloudMapViewModel : ViewModeBase, IDisposable
    {
        /// <summary>
        /// Its GradientColorType is switched between Percentage and Million by SetColorSelectId.
        /// </summary>
        private GradientColorPaletteViewModel _colorPaletteViewModel = new GradientColorPaletteViewModel();

        /// <summary>
        /// Its EventAggregator is the one every subscription and publication in this class goes
        /// through.
        /// </summary>
        private NestedTreeMapViewModel multiLevelTreeMapViewModel = new NestedTreeMapViewModel();

        /// <summary>
        /// Passed to every node model built here; its DisplayKey and WeightKey follow the colour
        /// and area selections.
        /// </summary>
        private readonly DataKeyManager _dataKeyManager = new DataKeyManager();
        /// <summary>
        /// One cell per tooltip field, keyed by field; every list given to Cells holds these same
        /// instances, so writing a value here updates what is shown.
        /// </summary>
        private readonly Dictionary<QuoteField, FieldCellViewModel> _tipsItems = new Dictionary<QuoteField, FieldCellViewModel>();
        /// <summary>
        /// Latest realtime values per security from tooltip requests, overwritten on each request
        /// and read back by HandleDisplayValue.
        /// </summary>
        private readonly Dictionary<Security, Dictionary<QuoteField, object>> _tipsData = new Dictionary<Security, Dictionary<QuoteField, object>>();

        private List<FieldCellViewModel> _cells;
        /// <summary>
        /// The same five fields that InitTipsItems makes cells for; HandleDisplayValue copies only
        /// these.
        /// </summary>
        private readonly List<QuoteField> _requestFields;
        /// <summary>
        /// Must stay one of the five _tipsItems keys, since tooltip code indexes _tipsItems with it
        /// and would throw KeyNotFoundException otherwise; the same holds for _colorField.
        /// </summary>
        private QuoteField _areaField;
        private QuoteField _colorField;
        private readonly QuoteField _nameField;
        private readonly DispatcherTimer _requestTimer;

        public MarketCloudMapViewModel()
        {
            _colorField = QuoteFields.rise_percentage;
            _areaField = QuoteFields.market_capitalization;
            _nameField = QuoteFields.security_name;


            // Runs before the field list and cells exist, which works because the handlers only
            // run when messages arrive later.
            SubscribeEvent();
            _requestFields = new List<QuoteField>
                {
                    QuoteFields.security_name,
                    QuoteFields.rise_percentage,
                    QuoteFields.market_capitalization,
                    QuoteFields.transaction_amount,
                    QuoteFields.DDE_MONEY,
                };

            InitTipsItems();

            _requestTimer = new DispatcherTimer();
            // 300 seconds matches the five-minute freshness window in ParseData, so each tick
            // finds most leaves due again.
            _requestTimer.Interval = TimeSpan.FromSeconds(300);
            _requestTimer.Tick += RequestTimerOnTick;
        }

        private void RequestTimerOnTick(object sender, EventArgs e)
        {
            // Runs the refresh on the thread pool; RequestDataAsync moves tree changes back to the
            // dispatcher itself.
            Task.Run(async () => { await RequestDataAsync(true); });
        }

        #region SubscribeEvents

        private void SubscribeEvent()
        {
            // Subscriptions go to the aggregator of the tree map view model present now;
            // UnSubscribeEvent removes them from whichever one is current when it runs, so both
            // must be the same instance.
            var aggregator = GetEventAggregator();
            aggregator.Subscribe<SelectedEvent>(HandlerSelectEvent);
            aggregator.Subscribe<RequestTipsDataEvent>(HandlerRequestTipsEvent);
            aggregator.Subscribe<HideTipsEvent>(HandlerHideTipsEvent);
            aggregator.Subscribe<DoubleClickEvent>(HandlerDoubleClickEvent);
            aggregator.Subscribe<ClickEvent>(HandlerClickEvent);
        }

        public void UnSubscribeEvent()
        {
            var aggregator = GetEventAggregator();
            aggregator.Unsubscribe<SelectedEvent>(HandlerSelectEvent);
            aggregator.Unsubscribe<RequestTipsDataEvent>(HandlerRequestTipsEvent);
            aggregator.Unsubscribe<HideTipsEvent>(HandlerHideTipsEvent);
            aggregator.Unsubscribe<DoubleClickEvent>(HandlerDoubleClickEvent);
            aggregator.Unsubscribe<ClickEvent>(HandlerClickEvent);
        }

        private void HandlerHideTipsEvent(HideTipsEvent @event)
        {
            // Puts "-" back in only the cells now in Cells, not in every tooltip cell.
            ResetTipItems();
        }

        public event EventHandler<SelectedEvent> SelectedEventHandler;

        public event EventHandler<DoubleClickEvent> DoubleClickEventHandler;

        private void HandlerDoubleClickEvent(DoubleClickEvent objClickEvent)
        {
            // Re-raises aggregator messages as a .NET event so a host can react without
            // subscribing to the aggregator.
            DoubleClickEventHandler?.Invoke(this, objClickEvent);
        }

        public event EventHandler<ClickEvent> ClickEventHandler;

        private void HandlerClickEvent(ClickEvent objClickEvent)
        {
            ClickEventHandler?.Invoke(this, objClickEvent);
        }

        #endregion

        public void InitTipsItems()
        {
            _tipsItems.Clear();
            _tipsItems.Add(QuoteFields.security_name, new FieldCellViewModel { FieldName = "名称", FieldValue = "-", Field = QuoteFields.security_name});
            _tipsItems.Add(QuoteFields.rise_percentage, new FieldCellViewModel { FieldName = "涨跌幅", FieldValue = "-", Field = QuoteFields.rise_percentage});
            _tipsItems.Add(QuoteFields.market_capitalization, new FieldCellViewModel { FieldName = "总市值", FieldValue = "-", Field = QuoteFields.market_capitalization });
            _tipsItems.Add(QuoteFields.transaction_amount, new FieldCellViewModel { FieldName = "成交额", FieldValue = "-", Field = QuoteFields.transaction_amount });
            _tipsItems.Add(QuoteFields.DDE_MONEY, new FieldCellViewModel { FieldName = "主力净额", FieldValue = "-", Field = QuoteFields.DDE_MONEY });

            // The shown cells are name, colour field and area field, in that order, picked from
            // the shared dictionary.
            var cellViewModels = new List<FieldCellViewModel>
            {
                _tipsItems[QuoteFields.security_name],
                _tipsItems[_colorField],
                _tipsItems[_areaField],
            };
            Cells = cellViewModels;
        }

        private void ResetTipItems()
        {
            foreach (var cell in Cells)
            {
                cell.FieldValue = "-";
            }
        }

        /// <summary>
        /// Copies a value only when a tooltip cell exists for the field and the node holds a value
        /// for it; otherwise the cell keeps what it had, such as "-" after a reset.
        /// </summary>
        private void RefreshField(IconNodeModel model, QuoteField field)
        {
            if (_tipsItems.TryGetValue(field, out var fieldCellViewModel)
                && model.NodeDataDirectory.TryGetValue(field, out var val)
            )
            {
                fieldCellViewModel.FieldValue = val;
            }
        }

        private void HandlerRequestTipsEvent(RequestTipsDataEvent obj)
        {
            var selectNode = obj.NodeData;
            if (selectNode != null)
            {
                // Nodes directly under the root are blocks with no security, so their tooltip is
                // filled from values already stored on the node rather than from a realtime
                // request.
                if (selectNode.ParentIsRoot())
                {
                    var list = new List<QuoteField>();
                    list.Add(QuoteFields.security_name);
                    list.Add(_colorField);
                    list.Add(_areaField);

                    var iconNodeModel = selectNode.Value.NodeModel;
                    RefreshField(iconNodeModel, _nameField);
                    RefreshField(iconNodeModel, _colorField);
                    RefreshField(iconNodeModel, _areaField);

                    var cellViewModels = list.Select(field =>
                    {
                        return _tipsItems[field];
                    }).ToList();
                    Cells = cellViewModels;
                }
                else
                {
                    // Stocks and sub-industries need a realtime request, which runs off the UI
                    // thread; the result is applied back on the dispatcher.
                    Task.Run(async () =>
                    {
                        var fieldCellViewModels = await RequestTipsDataAsync(selectNode);
                        await Application.Current.Dispatcher
                            .BeginInvoke(new Action(() =>
                            {
                                // A null result, returned for a bad or missing security, leaves
                                // the tooltip with no rows.
                                Cells = fieldCellViewModels ?? new List<FieldCellViewModel>();

                                var iconNodeModel = selectNode.Value.NodeModel;
                                var formattedValueText = iconNodeModel.IconNodeInfo.FormattedValueText;
                                // Stamping the node as just updated makes ParseData skip this leaf
                                // in batch refreshes for the next five minutes, so the fresher
                                // realtime value is not overwritten.
                                iconNodeModel.UpdateTime = DateTime.Now;

                                // Converts the colour cell's current value to the label text and
                                // re-lays it out within the node's size before the tree map
                                // redraws.
                                string textConvert = FieldTextConverter.Convert(iconNodeModel.NodeSecurity, _colorField,
                                    new Dictionary<Field, object> { [_colorField] = _tipsItems[_colorField].FieldValue });
                                formattedValueText.GetFormattedText(textConvert, formattedValueText.MaxTextWidth, formattedValueText.MaxTextHeight,
                                    true);
                                multiLevelTreeMapViewModel.RefreshNode();
                            }));
                    });
                }


            }
        }

        public void SetColorSelectId(QuoteField dataId)
        {
            // Any field other than rise percentage or main net money keeps the Percentage
            // gradient.
            var colorType = GradientColorType.Percentage;

            if (dataId == QuoteFields.rise_percentage)
            {
                colorType = GradientColorType.Percentage;
            }
            else if (dataId == QuoteFields.DDE_MONEY)
            {
                colorType = GradientColorType.Million;
            }

            // The key manager is only touched on a real change, but the palette type and refresh
            // message are applied every time.
            if (_colorField != dataId)
            {
                _colorField = dataId;
                _dataKeyManager.DisplayKey = _colorField;
            }

            ColorPaletteViewModel.GradientColorType = colorType;
            GetEventAggregator().Publisher(new RefreshEvent());
        }

        public void SetAreaSelectId(QuoteField dataId)
        {
            if (_areaField != dataId)
            {
                _areaField = dataId;
                _dataKeyManager.WeightKey = _areaField;
            }

            GetEventAggregator().Publisher(new RefreshEvent());
        }

        public GradientColorPaletteViewModel ColorPaletteViewModel
        {
            get => _colorPaletteViewModel;
            set
            {
                _colorPaletteViewModel = value;
                OnPropertyChanged();
            }
        }

        public NestedTreeMapViewModel MultiLevelTreeMapViewModel
        {
            get => multiLevelTreeMapViewModel;
            set
            {
                multiLevelTreeMapViewModel = value;
                OnPropertyChanged();
            }
        }


        public List<FieldCellViewModel> Cells
        {
            get => _cells;
            set
            {
                _cells = value;
                OnPropertyChanged();
            }
        }

        private TreeNode<IconNodeViewModel> _rootNodeValue;

        /// <summary>
        /// Created lazily by GetRootNode and reused, so every load and refresh works on the same
        /// root.
        /// </summary>
        private TreeNode<IconNodeViewModel> _rootNode
        {
            get => _rootNodeValue;
            set
            {
                _rootNodeValue = value;
                OnPropertyChanged();
            }
        }

        private void HandlerSelectEvent(SelectedEvent obj)
        {
            // Messages without a field are dropped before any handling.
            if (obj.DataId == null) return;

            switch (obj.Type)
            {
                case ComboxType.Market:
                {
                    break;
                }
                case ComboxType.Area:
                {
                    // Listeners are told only when the choice differs from the current field, and
                    // they are called before the new field is stored; SetAreaSelectId still runs,
                    // so a refresh is published either way.
                    if (_areaField != obj.DataId)
                    {
                        SelectedEventHandler?.Invoke(this, obj);
                    }

                    SetAreaSelectId(obj.DataId);
                    break;
                }
                case ComboxType.Color:
                {
                    if (_colorField != obj.DataId)
                    {
                        SelectedEventHandler?.Invoke(this, obj);
                    }

                    SetColorSelectId(obj.DataId);
                    break;
                }
            }
        }

        private IEventAggregator GetEventAggregator() => MultiLevelTreeMapViewModel.EventAggregator;

        /// <summary>
        /// The root is a node with no security whose name entry is the localised whole-market
        /// title; it carries the current name, colour and area keys.
        /// </summary>
        private TreeNode<IconNodeViewModel> GetRootNode()
        {
            if (_rootNode != null)
            {
                return _rootNode;
            }

            var rootViewModel = new IconNodeViewModel();
            var iconNodeModel = new IconNodeModel(_dataKeyManager)
            {
                NameKey = _nameField,
                DisplayKey = _colorField,
                WeightKey = _areaField
            };

            iconNodeModel.NodeDataDirectory[_nameField] = "A股全图".GetCurrentLanguageText();
            rootViewModel.NodeModel = iconNodeModel;

            _rootNode = new TreeNode<IconNodeViewModel>(rootViewModel);
            _rootNode.SetRoot(true);

            return _rootNode;
        }

        public async Task<List<FieldCellViewModel>> RequestTipsDataAsync(TreeNode<IconNodeViewModel> nodeNode)
        {
            // Bad or null securities return null without a request; the caller turns that into an
            // empty tooltip.
            var security = nodeNode.Value.NodeModel.NodeSecurity;
            if (Security.IsNullOrBad(security))
            {
                return null;
            }

            var requestList = new List<QuoteField>
            {
                QuoteFields.security_name,
                _colorField,
                _areaField
            };

            var reply = await DataCenter.Current.RequestRealtimeV2(security, requestList);
            var realtimeReplyData =
                new RealtimeReplyData(reply, requestList, null);

            var dataDictionary = new Dictionary<QuoteField, object>();
            // Collects, from the reply, whatever values exist for any of the five tooltip fields;
            // fields missing from the reply are skipped, and their cells keep their old values.
            foreach (var item in _tipsItems)
            {
                if (!realtimeReplyData.data.TryGetValue(security,
                    out var securityDataDictionary)) continue;
                if (!securityDataDictionary.TryGetValue(item.Key, out var val)) continue;

                dataDictionary[item.Key] = val;
            }

            // The tip data, tip cells and node dictionaries are written on the UI thread, where
            // the timed tree update writes them too.
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                _tipsData[security] = dataDictionary;
                HandleDisplayValue(security, nodeNode, requestList);
            });

            // The returned cells are the shared instances, already updated by HandleDisplayValue
            // on the dispatcher.
            return requestList.Select(field =>
            {
                return _tipsItems[field];
            }).ToList();
        }

        /// <summary>
        /// Requires _tipsData to hold an entry for the security, which RequestTipsDataAsync stores
        /// just before calling it. String values only set the tooltip cell; double values also
        /// update the node's display text and raw value, and other types are ignored.
        /// </summary>
        public void HandleDisplayValue(Security security, TreeNode<IconNodeViewModel> nodeNode, List<QuoteField> quoteFields)
        {
            var model = nodeNode.Value.NodeModel;
            foreach (var quote in _requestFields)
            {
                if (!_tipsData[security].TryGetValue(quote, out var value))
                {
                    continue;
                }

                if (value is string text)
                {
                    _tipsItems[quote].FieldValue = text;
                    continue;
                }

                if (value is not double val)
                {
                    continue;
                }

                var strVal =
                    FormatDisplayValue(quote, val);

                _tipsItems[quote].FieldValue = val;
                model.DisplayDataDirectory[quote] = strVal;
                model.NodeDataDirectory[quote] = val;
            }
        }

        /// <summary>
        /// Builds a node model bound to the shared key manager and appends it to the given parent.
        /// The Tag is the security's text, or null when there is no security.
        /// </summary>
        public TreeNode<IconNodeViewModel> AddChildNode(TreeNode<IconNodeViewModel> rootNode,
            object nameKey, object valueKey, object weightKey, Security security, bool showBackGround = true)
        {
            var rootViewModel = new IconNodeViewModel();
            var iconNodeModel = new IconNodeModel(_dataKeyManager)
            {
                NameKey = nameKey,
                DisplayKey = valueKey,
                WeightKey = weightKey,
                IsShowNode = showBackGround,
                NodeSecurity = security,
                Tag = security?.ToString()
            };
            rootViewModel.NodeModel = iconNodeModel;
            

            var treeNode = new TreeNode<IconNodeViewModel>(rootViewModel);
            rootNode.AddChild(treeNode);

            return treeNode;
        }

        /// <summary>
        /// Only removes the aggregator subscriptions; the timer is controlled by StartDataFeed and
        /// StopDataFeed.
        /// </summary>
        public void Dispose()
        {
            UnSubscribeEvent();
        }

        public void StartDataFeed()
        {
            // The first load uses update mode too; with an empty root the child count differs from
            // the block count, for example 0 against 30, so ParseData rebuilds the whole tree.
            Task.Run(async () =>
            {
                await RequestDataAsync(true);
            });
                
            // In mock mode only this single load runs, with no timed refreshes.
            if(!IsMock)
                _requestTimer.Start();
        }

        public void StopDataFeed()
        {
            _requestTimer.Stop();
        }
        
        private static bool IsMock => PluginMask.ShowMask;

        public async Task RequestDataAsync(bool updateData = false)
        {
            // Fetched before the request so update and rebuild both work on the one shared root.
            var rootNode = GetRootNode();
            try
            {
                CloudMapResponse response = await CloudData.PostToCloudAsync(IsMock);
                // A non-zero status or missing data leaves the tree as it was.
                if (response.StatusCode == 0 && response.Data != null)
                {
                    await Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        ParseData(rootNode, response.Data, updateData);
                        MultiLevelTreeMapViewModel.DataModel.TreeData = rootNode;
                    });
                }
            }
            catch (Exception e)
            {
                Logger.Error($"发生未知错误：");
                Logger.Error(e.Message);
            }

            // Published after success, failure or an exception alike.
            GetEventAggregator().Publisher(new RefreshEvent());
        }


        public void ParseData(TreeNode<IconNodeViewModel> rootNode, IndustryData industryData, bool updateData = false)
        {
            var quoteFields = new List<QuoteField>();

            // The position of each known indicator name decides which value in a block's list
            // belongs to which field. Unknown names keep their position with no field, and
            // ParseNodeData skips their values. ParseNodeData requires each value list to be no
            // longer than this field list.
            foreach (var quoteName in industryData.Indicators)
            {
                switch (quoteName)
                {
                    case "turnover":
                    {
                        quoteFields.Add(QuoteFields.transaction_amount);
                        break;
                    }

                    case "total_market_value":
                    {
                        quoteFields.Add(QuoteFields.market_capitalization);
                        break;
                    }

                    case "main_net_inflow":
                    {
                        quoteFields.Add(QuoteFields.DDE_MONEY);
                        break;
                    }

                    case "price_change_ratio_pct":
                    {
                        quoteFields.Add(QuoteFields.rise_percentage);
                        break;
                    }

                    default:
                    {
                        quoteFields.Add(null);
                        break;
                    }
                }
            }

            // Update mode changes values of existing nodes only. Blocks, sub-industries or stocks
            // that have no matching node are skipped, not added, and a change in block count
            // triggers a full rebuild instead.
            if (updateData)
            {
                if (industryData.Data.Count != rootNode.Children.Count)
                {
                    rootNode.Children.Clear();

                    foreach (var blockData in industryData.Data)
                    {
                        CreateNewNode(quoteFields, rootNode, blockData);
                    }

                    Logger.Error("数量不一致");

                    return;
                }

                foreach (var blockData in industryData.Data)
                {
                    // Blocks are matched by the BlockId that CreateNewNode stored in Tag; lower
                    // levels are matched by their parsed security.
                    var secondLevelNode = rootNode.Children.FirstOrDefault(n =>
                        n.Value.NodeModel.Tag.ToString() == blockData.BlockId);
                    if (secondLevelNode == null)
                    {
                        continue;
                    }

                    ParseNodeData(secondLevelNode.Value.NodeModel, quoteFields, blockData.Value);
                    foreach (var subIndustry in blockData.SubIndustry.Where(industry => industry.Code != null))
                    {
                        var security = ParseSecurity(subIndustry.Code);

                        var thirdLevelNode = secondLevelNode.Children.FirstOrDefault(n =>
                            n.Value.NodeModel.NodeSecurity == security);

                        if (thirdLevelNode == null)
                        {
                            continue;
                        }

                        var thirdLevelNodeModel = thirdLevelNode.Value.NodeModel;
                        ParseNodeData(thirdLevelNodeModel, quoteFields, subIndustry.Value);

                        foreach (var stock in subIndustry.SubStock.Where(stock => stock.Code != null))
                        {
                            security = ParseSecurity(stock.Code);
                            var leafNode = thirdLevelNode.Children.FirstOrDefault(n =>
                                n.Value.NodeModel.NodeSecurity == security);

                            if (leafNode == null)
                            {
                                continue;
                            }

                            var nodeModel = leafNode.Value.NodeModel;
                            // A leaf stamped within the last five minutes is left alone. For
                            // example, a leaf created at time t is refreshed by a tick at t plus
                            // 300 seconds and a few milliseconds, because t is then earlier than
                            // the cutoff.
                            if (nodeModel.UpdateTime >= DateTime.Now.AddMinutes(-5))
                            {
                                continue;
                            }

                            // Batch updates are stamped as already due, so only tooltip
                            // refreshes hold a leaf back.
                            nodeModel.UpdateTime = DateTime.Now.AddMinutes(-5);
                            ParseNodeData(nodeModel, quoteFields, stock.Value);
                        }
                    }
                }
            }
            else
            {
                rootNode.Children.Clear();
                foreach (var blockData in industryData.Data)
                {
                    CreateNewNode(quoteFields, rootNode, blockData);
                }
            }
        }

        private void CreateNewNode(List<QuoteField> quoteFields, TreeNode<IconNodeViewModel> rootNode, IndustryBlock blockData)
        {
            // Block nodes have no security, so AddNode needs a non-null block name for its
            // fallback. The Tag is then changed from null to the block id used for matching in
            // update mode.
            var secondLevelNode = AddNode(rootNode, blockData.Name, blockData.Value,
                quoteFields, null);
            secondLevelNode.Value.NodeModel.Tag = blockData.BlockId;
            // Entries without a code are dropped, and their stocks with them.
            foreach (var subIndustry in blockData.SubIndustry.Where(industry => industry.Code != null))
            {
                Security security = ParseSecurity(subIndustry.Code);

                var thirdLevelNode = AddNode(secondLevelNode, subIndustry.Name,
                    subIndustry.Value, quoteFields, security);

                foreach (var stock in subIndustry.SubStock.Where(stock => stock.Code != null))
                {
                    security = ParseSecurity(stock.Code);

                    AddNode(thirdLevelNode, stock.Name, stock.Value, quoteFields, security);
                }
            }
        }

        /// <summary>
        /// A code with exactly one colon, such as "AB:123", gives a security with "AB" as its first
        /// part and "123" as its second. No colon or more than one colon gives BadSecurity.
        /// </summary>
        private static Security ParseSecurity(string code)
        {
            var security = Security.BadSecurity;
            var split = Regex.Split(code, ":");
            if (split.Length == 2)
            {
                security = new Security(split.First(), split.Last());
            }

            return security;
        }

        private TreeNode<IconNodeViewModel> AddNode(TreeNode<IconNodeViewModel> node,
            string name, List<double?> dataList, List<QuoteField> quoteFields, Security security)
        {
            var threeLevelNode =
                AddChildNode(node, _nameField, _colorField, _areaField, security);

            var iconNodeModel = threeLevelNode.Value.NodeModel;

            // Without a name, the node shows the security's code instead.
            iconNodeModel.NodeDataDirectory[_nameField] =
                name ?? security.Code.ToString();
            // New nodes count as fresh, which postpones their first batch value update by five
            // minutes.
            iconNodeModel.UpdateTime = DateTime.Now;

            ParseNodeData(threeLevelNode.Value.NodeModel, quoteFields, dataList);
            return threeLevelNode;
        }

        /// <summary>
        /// The value at position i goes to quoteFields[i]. Null values are still stored, raw as
        /// null and displayed as "-".
        /// </summary>
        private static void ParseNodeData(IconNodeModel model, List<QuoteField> quoteFields, List<double?> dataList)
        {
            int index = 0;
            foreach (var data in dataList)
            {
                var quoteField = quoteFields[index];
                if (quoteField != null)
                {
                    var displayValue = FormatDisplayValue(quoteField, data);


                    model.DisplayDataDirectory[quoteField] = displayValue;
                    model.NodeDataDirectory[quoteField] = data;
                }

                index++;
            }
        }

        private static string FormatDisplayValue(QuoteField quote, double? value)
        {
            if (value == null)
            {
                return "-";
            }

            var valueFormatted = string.Empty;
            var valueUnit = string.Empty;
            // value is known to be non-null here, so the NaN fallback in the expression never
            // applies.
            if (double.IsNaN(value ?? double.NaN))
            {
                return "-";
            }

            if (quote == QuoteFields.rise_percentage)
            {
                // Two decimals with a sign and percent: 1.234 gives "+1.23%", -0.5 gives "-0.50%",
                // and 0 gives "0.00%".
                return ((double) value > 0) ? $"+{value.Value:F2}%" : $"{value.Value:F2}%";
            }

            // FormatOutput scales the number and returns a format string and unit through the out
            // parameters; these replace the empty initial values.
            var outputDouble = ((double) value).FormatOutput(out valueFormatted, out valueUnit);
            var retS = outputDouble.ToString(valueFormatted) + valueUnit;
            return retS;
        }
        
        private bool _isShowAppIcon = false;

        /// <summary>
        /// Each set pushes the flag to the tree map style and asks for a redraw.
        /// </summary>
        public bool IsShowAppIcon
        {
            get => _isShowAppIcon;
            set
            {
                _isShowAppIcon = value;
                OnPropertyChanged();
                ShowIcon(_isShowAppIcon);
            }
        }

        public void ShowIcon(bool isShowIcon)
        {
            MultiLevelTreeMapViewModel.StyleModel.IsShowIcon = isShowIcon;
            var aggregator = GetEventAggregator();
            // Without an aggregator the style flag is still stored, but no redraw is requested.
            if (aggregator == null)
            {
                return;
            }

            GetEventAggregator().Publisher(new RefreshEvent());
        }
    }
}
