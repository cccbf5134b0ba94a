/*
 * Shows a set of quote fields for one security as a grid of title/value items on a DrawingBoard,
 * whose column count follows the board's width. Assigning fields rebuilds the items from the
 * status-board configuration under _Key and restarts the data feed. Assigning a security from
 * another market group or board first reloads those fields. Starting the feed awaits a one-off
 * real-time request and draws it, then subscribes to pushes that redraw the board on the UI
 * thread. When IsDataFromSuperTradeCache is set, both network paths are skipped and values come
 * from the super trade cache at CurTime instead.
 */
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Cache;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.DataModel.Business;
using Weldalio.Core.Extension;
using Weldalio.Table;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Weldalio.Widgets.NewFieldGrid
{
    public class HeapGrid : Widget, ISecuritySettable, IFieldsSettable, ISetFields,INewThemeColorChangedInterface,ITradeInterface
    {
        /// <summary>
        /// Target width of one item. MainGrid_SizeChanged divides the board width by it to choose
        /// the column count.
        /// </summary>
        public double DefaultMinItemWidth { get; set; } = 130;
        public double ItemMaxWidth { get; set; } = 200;

        public event OnCheckChanged  OnCheckHappened;

        /// <summary>
        /// Starts at two columns. DefaultSpacing is the gap subtracted once per column boundary
        /// when the item width is computed.
        /// </summary>
        DrawingBoard drawingBoard { get; set; } = new DrawingBoard()
        {
            Margin = new Thickness(4, 0, 4, 0),
            ColumnCount = 2,
            DefaultSpacing = 8
        };
        #region Properties


        /// <summary>
        /// Starts as BadSecurity, so the first valid security assigned is compared against it in
        /// the Security setter.
        /// </summary>
        Weldalio.Core.Security _security = Weldalio.Core.Security.BadSecurity;

        ICollection<Field> _fields;
        /// <summary>
        /// Every assignment, even of the same collection, rebuilds the board items with the current
        /// _Key and then restarts the data feed.
        /// </summary>
        public ICollection<Field> fields
        {
            get { return _fields; }
            set
            {
                _fields = value;
                ReSetChildren(_Key);

                RestartDataFeed();
            }
        }

        /// <summary>
        /// Builds one board item per field, taking its format and colour key from the user's
        /// definitions for key. When a field has none there, it falls back to
        /// MustAddFieldDefinitions.
        /// </summary>
        void ReSetChildren(string key)
        {
            var fs = fields.ToList();
            // The extra KCB/CYB fields are shown only for a KCB or CYB security, when the change
            // did not come from the user, when the board is not shrunk and when the data is not
            // from the super trade cache.
            if(IsKcbOrCyb && !IsUserOperation && GetUserStatus != UserStatus.Shrink && !IsDataFromSuperTradeCache)
                fs.AddRange(localfields);

            int index = 0;
            List<DrawingBoardItem> items = new List<DrawingBoardItem>();
            foreach (var item in fs)
            {
                var dbitem = new DrawingBoardItem() { field = item, Title = item.DisplayName };
                var definition = StatusBoardXmlLoader.StatusBoardInstance.ReadUserConfig.CurrentQuotationDefinitions[key].FirstOrDefault(it => it.id == item.FieldID);
                if (definition == null)
                {
                    StatusBoardXmlLoader.StatusBoardInstance.MustAddFieldDefinitions.TryGetValue(item,out definition);
                    // A field with no definition anywhere abandons the whole rebuild, and the
                    // board keeps its previous items.
                    if (definition == null) return;
                }
                dbitem.fieldValueFormat = definition.m_format;
                dbitem.forgroudKey = definition.m_color;
                items.Add(dbitem);
                index++;
                // When shrunk, only three rows are kept: with 2 columns the loop stops after 6
                // items.
                if (GetUserStatus == UserStatus.Shrink && index >= 3 * drawingBoard.ColumnCount) break;
            }
            drawingBoard.Items = items;
        }
        private bool IsKcb
        {
            get
            {
                return SecurityToBlock.instance.IsKCBSecurity(Security);
            }
        }

        private bool IsCyb
        {
            get
            {
                return SecurityToBlock.instance.IsCYBSecurity(Security);
            }
        }
        public bool IsKcbOrCyb
        {
            get
            {
                return IsKcb || IsCyb;
            }
        }
        public string _Key = QuotationLayoutKeys.SHSZ;
        public Weldalio.Core.Security Security
        {
            get
            {
                return _security;
            }
            set
            {
                if (!Security.IsNullOrBad(value))
                {
                    // Both checks must hold: the old and new markets map to the same
                    // get_market_group value, and both securities are KCB or both are CYB.
                    var isKcbOrCybSame = new List<bool>
                    {
                        get_market_group(_security.Market) == get_market_group(value.Market),
                        SecurityToBlock.instance.IsKCBSecurity(_security) && SecurityToBlock.instance.IsKCBSecurity(value) || SecurityToBlock.instance.IsCYBSecurity(_security) && SecurityToBlock.instance.IsCYBSecurity(value)
                    }.TrueForAll(it=> it);
                    

                    // For such a switch the field set stays valid, so only the security and the
                    // feed change.
                    if (isKcbOrCybSame)
                    {
                        _security = value;
                        RestartDataFeed();
                        return;
                    }
                    // The must-add fields are rebuilt here, then trimmed below by board.
                    localfields = StatusBoardXmlLoader.StatusBoardInstance.MustAddFieldDefinitions.Keys.Select(it=> it as QuoteField).ToList();
                    // The new security must be stored before IsKcb and IsCyb, because both read
                    // the Security property.
                    _security = value;
                    if (IsKcb)
                    {
                        localfields.Remove(QuoteFields.IsEarningCYB);
                        localfields.Remove(QuoteFields.IsXieYi);
                        localfields.Remove(QuoteFields.IsReg);
                    }
                    else if (IsCyb)
                    {
                        localfields.Remove(QuoteFields.IsEarning);
                    }
                    // On first use of _Key, the system configuration's definitions, status and
                    // addable definitions are registered in the user configuration, so later reads
                    // of the user configuration for this key succeed.
                    if (!StatusBoardXmlLoader.StatusBoardInstance.ReadUserConfig.CurrentQuotationDefinitions.ContainsKey(_Key))
                    {
                        var cds = StatusBoardXmlLoader.StatusBoardInstance.ReadSystemConfig.CurrentQuotationDefinitions[_Key];
                        StatusBoardXmlLoader.StatusBoardInstance.ReadUserConfig.CurrentQuotationDefinitions.Add(_Key, cds);
                        UserStatus theStatus = StatusBoardXmlLoader.StatusBoardInstance.ReadSystemConfig.Status[_Key];
                        StatusBoardXmlLoader.StatusBoardInstance.ReadUserConfig.Status.Add(_Key, theStatus);
                        var cads = StatusBoardXmlLoader.StatusBoardInstance.ReadSystemConfig.CanAddQuotationDefinitions[_Key];
                        StatusBoardXmlLoader.StatusBoardInstance.ReadUserConfig.CanAddQuotationDefinitions.Add(_Key, cads);
                        // Assigning fields in either branch triggers ReSetChildren and
                        // RestartDataFeed.
                        fields = cds.ToFields();
                    }
                    else fields = StatusBoardXmlLoader.StatusBoardInstance.ReadUserConfig.CurrentQuotationDefinitions[_Key].ToFields();
                }
            }
        }

        private List<Weldalio.Core.Protocols.DataPushJob> push_jobs = new List<Weldalio.Core.Protocols.DataPushJob>();

        /// <summary>
        /// Always reports false, and assignments are ignored.
        /// </summary>
        public override bool isLogicSealMember
        {
            get { return false; }
            set { }
        }

        public HeapGrid(ViewableModule parent_module)
            : base(parent_module)
        {
            this.Child = drawingBoard;
            drawingBoard.SizeChanged += MainGrid_SizeChanged;
        }

        /// <summary>
        /// Recomputes columns and item width from the new width. For example, at 400 px, 400/130
        /// rounds to 3 columns with item width (400 − 2·8)/3 = 128. At 325 px, 2.5 rounds to even,
        /// giving 2 columns. Any width below 260 is held at 2 columns.
        /// </summary>
        private void MainGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            e.Handled = true;

            var width = e.NewSize.Width;

            var calcColCount = Math.Max(2, (int)Math.Round(width / DefaultMinItemWidth));
            ColActualCount = Math.Max(1, calcColCount);
            drawingBoard.BeginEdit();
            // Spacing and the divisor both use the new column count.
            drawingBoard.ItemWidth = (width - (ColActualCount - 1) * drawingBoard.DefaultSpacing) / Math.Max(1, calcColCount); ;
            drawingBoard.DrawingBoardFontKeys = FontKeys.Normal;
            // When the column count changes, the existing items are assigned back so the Items
            // setter runs again with the new column count.
            if (drawingBoard.ColumnCount != ColActualCount)
            {
                drawingBoard.ColumnCount = ColActualCount;
                if (drawingBoard.Items != null)
                {
                    drawingBoard.Items = drawingBoard.Items;
                }
            }
            drawingBoard.EndEdit();
        }

        /// <summary>
        /// Nothing is fetched until the widget is loaded. The snapshot request is awaited before
        /// subscribing, so the full values are drawn before pushes are hooked up.
        /// </summary>
        public override async void StartDataFeed()
        {
            if (this.IsLoaded)
            {
                drawingBoard.DrawingBoardFontKeys = FontKeys.Normal;

                await do_request();
                do_subscription();
            }
        }

        /// <summary>
        /// Stops every job before clearing the list, so no handler keeps drawing after the feed
        /// ends.
        /// </summary>
        public override void StopDataFeed()
        {
            this.push_jobs?.Stop();

            this.push_jobs.Clear();
        }


        /// <summary>
        /// Restarts only when the security's market text contains market starting at its second
        /// character.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (!Security.IsNullOrBad(_security)
                && _security.Market.ToString().IndexOf(market) == 1)
            {
                RestartDataFeed();
            }
        }

        /// <summary>
        /// Maps a market to a group number used to decide whether a new security can keep the
        /// current fields. A bad market gives −1 and anything unlisted gives 0. Foreign exchange
        /// and precious metal both give 9, so switching between them counts as the same group.
        /// </summary>
        private static int get_market_group(Weldalio.Core.Market market)
        {
            if (market.IsBad) return -1;

            if (market == Markets.ShanghaiIndex
                || market == Markets.ShenzhenIndex
                || market == Markets.UZZI)
            {
                return 1;   // A 股 指数
            }
            else if (market.IsOneOf(Markets.UsaNyse,
                                    Markets.UsaAmes,
                                    Markets.UsaNasdaqQ,
                                    Markets.UsaNasdaqS))
            {
                return 2;   // 美股
            }
            else if (market == Markets.JalsavanIndex || market == Markets.JalsavanTreeIndustry)
            {
                return 3;   // 自编指数以及行业指数 包括 两市细分
            }
            else if (market.IsOneOf(
                Markets.HongkongStock,
                Markets.HongkongStockG,
                Markets.HongkongFund,
                Markets.HongkongB,
                Markets.HongkongD,
                Markets.HongkongW,
                Markets.USKM,
                Markets.USKG,
                Markets.UZKM,
                Markets.USKT,
                Markets.UZKT))
            {
                return 4;   // 港股、科创板、创业板
            }
            else if (market.IsOneOf(Markets.HongkongIndex, Markets.USKI, Markets.UZKI))
            {
                return 5;   // 港股指数、科创板指数、创业板指数
            }
            else if (market == Markets.UsaIndex)
            {
                return 6;   // 美股指数
            }
            else if (market.IsDomesticFuture())
            {
                return 7;   // 国内期货
            }
            else if (market == Markets.ShenzhenFund
                || market == Markets.ShanghaiFund)
            {
                return 8;   // 沪深基金
            }
            else if (market == Markets.BasicForeignExchange || market == Markets.ReverseForeignExchange
                     || market == Markets.CrossForeignExchange)
            {
                return 9;   // 外汇
            }
            else if(market == Markets.PreciousMetal)
            {
                return 9;
            }
            else if (market == Markets.ForeignFutures
                || market == Markets.SpecialFutures)
            {
                return 10;  // 外期 / 特殊期货
            }
            
            return 0;
        }

        #endregion

        /// <summary>
        /// Goes through the fields setter, so the board is rebuilt and the feed restarted.
        /// </summary>
        public void UpdateFileds(ICollection<Field> fields)
        {
            this.fields = fields;
        }

        /// <summary>
        /// Assembles the requested field list from fields, plus localfields for KCB or CYB. It adds
        /// prev_close when absent, and ZGZF for a KZZ security. In cache mode the board is drawn
        /// from the super trade cache and no request is sent. Otherwise the reply is drawn only if
        /// it has an entry for the current security.
        /// </summary>
        private async System.Threading.Tasks.Task do_request()
        {
            var fs = this.fields?.Select(it => it as QuoteField).ToList();
            if (fs == null) return;

            if (IsKcbOrCyb) fs.AddRange(localfields);
            if (fs.Find(p => p == QuoteFields.prev_close) == null) fs.Add(QuoteFields.prev_close);

            if (SecurityToBlock.instance.IsKZZSecurity(Security))
            {
                if (fs.Find(p => p == QuoteFields.ZGZF) == null) fs.Add(QuoteFields.ZGZF);
            }
            if (IsDataFromSuperTradeCache)
            {
                UpdateDataBySuperTradeCurTime();
                return;
            }
            var cache = new Weldalio.Core.RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Weldalio.Core.Security>() { _security }, fs), fs);

            Dictionary<Field, object> data;
            if (cache.Data.Count > 0 && cache.Data.TryGetValue(this.Security, out data))
            {
                await Done_UI(data);
            }
        }

        private async System.Threading.Tasks.Task Done_UI(Dictionary<Field, object> cache)
        {
            await drawingBoard.Update(this.Security, cache);
        }

        /// <summary>
        /// Earlier jobs are stopped and cleared first, so repeated starts do not leave duplicate
        /// on_pushed handlers. New jobs are created only while the widget is visible.
        /// </summary>
        private void do_subscription()
        {
            if (IsDataFromSuperTradeCache) return;

            this.push_jobs?.Stop();
            this.push_jobs.Clear();
            var fs = this.fields?.Select(field => field as QuoteField).ToList();
            if (fs == null) return;
            fs.AddRange(localfields);

            if (this.IsVisible)
            {
                var jobs = NewProtocol.DataCenter.SubscribeRealtimeV2(new List<Weldalio.Core.Security>() { _security }, fs);
                foreach (var job in jobs) job.Pushed += on_pushed;

                this.push_jobs.AddRange(jobs);
            }
        }

        /// <summary>
        /// Must-add fields for the current security's board, filled by the Security setter when the
        /// security changes group or board.
        /// </summary>
        List<QuoteField> localfields;


        /// <summary>
        /// Ignores pushes that do not include the current security. It rebuilds the same field list
        /// as do_request, without prev_close, to decode the push. Dispatcher.Invoke runs the redraw
        /// on the widget's UI thread.
        /// </summary>
        private void on_pushed(DataPushJob push_job, DataResponse rsp_v2)
        {
            if (!(rsp_v2 as DataResponseV2).AsPushChanged().ContainsKey(this.Security)) return;
            var fs = this.fields.Select(it => it as QuoteField).ToList();
            if (IsKcbOrCyb) fs.AddRange(localfields);

            if (SecurityToBlock.instance.IsKZZSecurity(Security))
            {
                if (fs.Find(p => p == QuoteFields.ZGZF) == null) fs.Add(QuoteFields.ZGZF);
            }

            var push_data = new Api.Quotes.GenericSubscribePushData(rsp_v2 as DataResponseV2, fs);
            var datalist = push_data.find_data_by_security(_security);

            if (datalist == null) return;
            Dispatcher.Invoke(async () =>
            {
                await drawingBoard.Update(Security, datalist);
            });
        }

        /// <summary>
        /// Last column count computed from the width, applied to the board only when it differs.
        /// </summary>
        private int ColActualCount = 0;

        /// <summary>
        /// Read on each access from the user configuration for the current _Key. It decides shrink
        /// behaviour in ReSetChildren.
        /// </summary>
        public UserStatus GetUserStatus
        {
            get
            {
                return StatusBoardXmlLoader.StatusBoardInstance.ReadUserConfig.Status[_Key];
            }
        }
        /// <summary>
        /// When true, requests and subscriptions are skipped, and data comes from the super trade
        /// cache at CurTime.
        /// </summary>
        public bool IsDataFromSuperTradeCache { get; set; }
        private DateTime _CurTime;
        /// <summary>
        /// Each assignment redraws at the new time, which does nothing unless cache mode is on.
        /// </summary>
        public DateTime CurTime
        {
            get { return _CurTime; }
            set
            {
                _CurTime = value;
                UpdateDataBySuperTradeCurTime();
            }
        }

        /// <summary>
        /// Requested fields missing from the cache are added with null values, so every field gets
        /// an entry when the board is updated.
        /// </summary>
        private void UpdateDataBySuperTradeCurTime()
        {
            if (!IsDataFromSuperTradeCache) return;

            var fs = this.fields?.Select(it => it as QuoteField).ToList();
            if (fs == null) return;

            var cache = SuperTradeCache.instance.GetData(Security, CurTime, fs).ConvertToObjectDic();
            foreach (var f in fs)
            {
                if (!cache.ContainsKey(f))
                    cache[f] = null;
            }
            UpdateDataWithoutUnderline(cache);
        }

        /// <summary>
        /// When true, ReSetChildren leaves out the KCB/CYB must-add fields.
        /// </summary>
        public bool IsUserOperation;
        private void UpdateDataWithoutUnderline(Dictionary<Field, object> data)
        {
            this.drawingBoard.UpdateWithoutUnderline(Security, data);
        }

        /// <summary>
        /// Raises OnCheckHappened with 1 and keeps only the first three rows of definitions. For
        /// example, 3 columns and 20 definitions give 9 fields. Min keeps GetRange within range
        /// when there are fewer.
        /// </summary>
        public void HideLayout()
        {
            OnCheckHappened?.Invoke(1);
            var fs = StatusBoardXmlLoader.StatusBoardInstance.ReadUserConfig.CurrentQuotationDefinitions[_Key].ToFields().ToList();
            fields = fs.GetRange(0, Math.Min(fs.Count, 3 * drawingBoard.ColumnCount));
        }

        /// <summary>
        /// Raises OnCheckHappened with 0 and restores the full definition list for _Key.
        /// </summary>
        public void OPenLayout()
        {
            OnCheckHappened?.Invoke(0);
            fields = StatusBoardXmlLoader.StatusBoardInstance.ReadUserConfig.CurrentQuotationDefinitions[_Key].ToFields();
        }
        /// <summary>
        /// The key is always stored, but fields are reloaded only when the user configuration
        /// already has it. Otherwise the current items stay until a Security change registers the
        /// key.
        /// </summary>
        public void SetFields(string Key)
        {
            _Key = Key;
            if (StatusBoardXmlLoader.StatusBoardInstance.ReadUserConfig.CurrentQuotationDefinitions.ContainsKey(_Key))
                fields = StatusBoardXmlLoader.StatusBoardInstance.ReadUserConfig.CurrentQuotationDefinitions[_Key].ToFields();
        }

        /// <summary>
        /// Redraws every item so the board picks up the new theme brushes.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            this.drawingBoard.ReplotAll();
        }
    }

}

namespace Weldalio.Widgets
{
    // Moved from SecurityHead.cs (out), the heap grid's check event.
    public delegate void OnCheckChanged(int id);
}
