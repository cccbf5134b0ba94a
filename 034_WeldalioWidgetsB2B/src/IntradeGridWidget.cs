/*
 * Drives a WPF data grid that lists securities with their quotation fields. As the grid
 * auto-generates each column, the current column count indexes both head_list and _fields_array. A
 * builder is then chosen from the column's definition and field type, and the result goes into
 * both column maps. Showing the widget replays notices deferred while it was hidden and may cast
 * the follow code, while hiding it closes popups and clears the cell cache. CacheReply writes each
 * reply into data_table rows in securities order and blanks leftover rows, then either feeds
 * locally held option data read under local_locker or subscribes.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Control = System.Windows.Controls.Control;
using DataGridTextColumn = System.Windows.Controls.DataGridTextColumn;
using MenuItem = System.Windows.Controls.MenuItem;
using TextBlock = System.Windows.Controls.TextBlock;

namespace Weldalio.Widgets.B2B
{
    public partial class IntradeGridWidget :
        Widget,
        ISecuritiesSettable,
        IFieldsSettable,
        ISecurityCastable,
        IBlockSettable,
        ISecuritySettable,
        ISpecialTemp,
        ISecurityGridConfigurable,
        IMarketSupportable,
        IFunctionSettable,
        ILocalSecuritiesSettable,
        IIntradeBoardTypeSettable,
        IBelongsLocation,
        IConstituentStock,
        IGridConf,
        ISecondCastGroup,
        IIndexSettable,
        IScollToSpecifyIndex,
        IMainAndFollow,
        ISetStockPoolDataSettable,
        IShanghaiFuturesGettabe,
        IWeekEventLanguage,
        IIntradeLocalDataSettable,
        ISecuritiesChangedable,
        IGotoMainWindow,
        IFrozenColumnCountSettable,
        ILocalDataChanged,
        IIntradeQueryCountSettable,
        ISecurityGridVScrollPositionChanged,
        IIntradeGridMenuItems,
        IIntradeRequestFields,
        ISecurityGridConfig,
        ISetSecurityGridUI,
        IIntradeGridMouseEvents
    {
        /// <summary>
        /// Mutable, unlike system_step_count, which as a readonly field can be assigned only at its
        /// declaration or in a constructor of this class.
        /// </summary>
        private int step_count = 20; //请求数
        private readonly int system_step_count;

        /// <summary>
        /// Zero-based offset of the first displayed security: CacheReply numbers row i as
        /// visible_begin + 1 + i, so with visible_begin 40 the first row shows 41.
        /// </summary>
        public int visible_begin = 0;
        public int total_count = 0;
        /// <summary>
        /// Keyed by the column's position at generation time; HandleAutoGeneratingColumn writes the
        /// same column into this map and _column_disply_index, so right after generation both hold
        /// the same column for each index.
        /// </summary>
        private Dictionary<int, DataGridColumn> _column_index;
        private Dictionary<int, DataGridColumn> _column_disply_index;
        /// <summary>
        /// Holds a copy of the definition for each field whose column came from add_intrade_column
        /// or add_normal_column; the special column kinds return before this map is written.
        /// </summary>
        private Dictionary<Field, RelatedQuotationDefinition> m_conrol_columns_defs;
        private ScrollBar horizontal_bar;
        /// <summary>
        /// Set when a column named 排序 with id 0 is generated; CacheReply then writes the row number
        /// into cell 0 of each filled row.
        /// </summary>
        private bool is_has_index = false;
        private ScrollViewer scrollView;
        private ScrollBar hScrollBar;

        private List<CheckBox> list_radio;

        public event UpdateSecurityLabelHandle UpdateSecurityLabel;

        public event UpdateAverageHandle UpdateAvgHandle;

        public event AiSimilartyCollapsedDelegate AiSimilartyCollapsedEvent;

        public event futures_handler after_getting_futures;

        public event ScrollValueChanged VScrollValueChanged;

        public event OptionHorScrollMoved OptionHScrollMoved;

        public event SecuritiesChangedDelegate securities_changed;

        #region [variable]

        /// <summary>
        /// Getter returns true whatever is assigned, because the setter discards its value.
        /// </summary>
        public override bool isLogicSealMember
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        public Security _followcode;
        /// <summary>
        /// Read on each show in OnVisibleChanged: when valid and is_new_three_self is false it goes
        /// to check_cast_security, but on a multi-futures page only when is_futures_main is set.
        /// </summary>
        public Security followcode
        {
            get
            {
                return _followcode;
            }
            set
            {
                _followcode = value;
            }
        }

        /// <summary>
        /// Static, so every instance shares it, and replaceable through its public setter; maps ten
        /// numeric field ids to the display format of their values, each key being a decimal
        /// QuoteField with an empty name.
        /// </summary>
        public static Dictionary<Field, CodeFieldFormat> CodeFieldDic { get; set; } = new Dictionary<Field, CodeFieldFormat>()
        {
            {new QuoteField(900000 /*仓差*/, "", FieldDataType.DECIMAL, 1) , CodeFieldFormat.Number},
            {new QuoteField(900001 /*净持仓*/, "", FieldDataType.DECIMAL, 1) , CodeFieldFormat.Mark},
            {new QuoteField(900002 /*净持仓变化*/, "", FieldDataType.DECIMAL, 1) , CodeFieldFormat.Mark},
                  {new QuoteField(900007 /*净持仓金额*/, "", FieldDataType.DECIMAL, 1) , CodeFieldFormat.KiloAmount},

            {new QuoteField(900003 /*量比*/, "", FieldDataType.DECIMAL, 1) , CodeFieldFormat.DoubleDecimal},
            {new QuoteField(900005 /*多仓*/, "", FieldDataType.DECIMAL, 1) , CodeFieldFormat.Number},
            {new QuoteField(900006 /*多头增仓*/, "", FieldDataType.DECIMAL, 1) , CodeFieldFormat.Mark},
            {new QuoteField(900010 /*空仓*/, "", FieldDataType.DECIMAL, 1) , CodeFieldFormat.Number},
             {new QuoteField(900014 /*空仓变化*/, "", FieldDataType.DECIMAL, 1) , CodeFieldFormat.Mark},
             {new QuoteField(900111 /*推送时间*/, "", FieldDataType.DECIMAL, 1) , CodeFieldFormat.Mark},
        };



        #endregion

        /// <summary>
        /// When IsStockPool is set and this is not null, CacheReply passes it to NagativeStockReply
        /// after filling the rows.
        /// </summary>
        public RealtimeReplyData StockPoolData
        {
            get
            {
                return _StockPoolData;
            }
            set
            {
                _StockPoolData = value;
            }
        }

        #region 取得本地数据时的缓存
        private RealtimeReplyData _StockPoolData;
        /// <summary>
        /// Guards _localData: the LocalData setter replaces or clears it under the write lock, and
        /// CacheReply copies it under the read lock.
        /// </summary>
        private ReaderWriterLockSlim local_locker = new ReaderWriterLockSlim();
        private List<KeyValuePair<Security, Dictionary<Field, object>>> _localData;

        public List<KeyValuePair<Security, Dictionary<Field, object>>> LocalData
        {
            get { return _localData; }
            set
            {
                // Copies the incoming sequence first, so later changes to the caller's collection
                // do not reach _localData.
                List<KeyValuePair<Security, Dictionary<Field, object>>> data = value?.ToList();

                // Dispatcher.Invoke runs the swap synchronously on the UI thread, so the setter
                // returns only after the new data is in place.
                this.Dispatcher.Invoke(new Action(() =>
                {
                local_locker.EnterWriteLock();
                {
                    // A null value empties the current list instead of storing null, so readers
                    // keep working with the existing list instance.
                    if (data == null)
                    {
                        _localData.Clear();
                    }
                    else
                    {
                        _localData = data;
                    }
                }
                local_locker.ExitWriteLock();
                }));
            }
        }
        #endregion

        /// <summary>
        /// Notices that arrived while hidden: LanguageChangedEvent adds ThemeLanguageChanged at
        /// most once, and handle_nofify_messages replays and empties the list on the next show.
        /// </summary>
        private List<NotifyMessageCode> nofity_messages = new List<NotifyMessageCode>();
        private KeyboardElfResultCastArgs tempArgs;
        #region override

        private readonly DispatcherTimer RevertColumnTimer;
        private DispatcherTimer ColumnsCreateTimer;
        /// <summary>
        /// Records a mouse-click usage entry before navigating, so the entry is added before
        /// go_to_quotation_page runs.
        /// </summary>
        private void GoToQuotationPageEvent(object sender, MouseButtonEventArgs e)
        {
            // add BRATENOR user action
            BratenorData.add_cur_to_module_op(UsageRegister.user_op_goto_page, BratenorInputDevice.Mouse, BratenorUserInput.Click);

            go_to_quotation_page(sender, e);
        }

        private bool ColumnDisplayIndexChangedStop;

        private DataGridColumn DragedColumn = null;   //当前拖动的表头
        private Control DataGridIndicator = null;     //拖动时显示的大致表头
        private Popup _Dragedpopup = null;
        /// <summary>
        /// Forwards handlers straight to the grid's MouseDoubleClick, so they receive the grid's
        /// own sender and arguments.
        /// </summary>
        public event MouseButtonEventHandler GridMouseDoubleClickDelegate
        {
            add { this.data_grid.MouseDoubleClick += value; }
            remove { this.data_grid.MouseDoubleClick -= value; }
        }
        public event MouseButtonEventHandler GridMouseClickDelegate
        {
            add
            {
                // Adding any click handler first detaches GoToQuotationPageEvent, so a custom
                // handler replaces the default navigation on left-button release; removing it
                // later does not reattach the default.
                this.data_grid.MouseLeftButtonUp -= new MouseButtonEventHandler(GoToQuotationPageEvent);
                this.data_grid.MouseLeftButtonUp += value;
            }
            remove { this.data_grid.MouseLeftButtonUp -= value; }
        }

        private bool isMessageBoxControlShow = false;
        /// <summary>
        /// Relies on columns being generated in order: data_grid.Columns.Count before the add is
        /// the new column's index into head_list and _fields_array, so the third generated column
        /// reads head_list[2].
        /// </summary>
        private void HandleAutoGeneratingColumn(object obj, DataGridAutoGeneratingColumnEventArgs e)
        {
            DataGridTextColumn col = e.Column as DataGridTextColumn;
            // A column already registered as disabled is left as generated and is not entered into
            // the column maps.
            foreach (KeyValuePair<Field, DataGridColumn> pair in this.DisableColums)
            {
                if (Equals(pair.Value, col))
                {
                    return;
                }
            }
            int index = this.data_grid.Columns.Count;
            var def = head_list[index];
            var fieldOfColumn = _fields_array[index];

            col.Width = def.width;
            // Caps columns left of frozencolumncount at 160 wide; the security name branch below
            // applies the same cap to its replacement column.
            if (index < frozencolumncount)
            {
                col.MaxWidth = 160;
            }

            Theme.MakeCellStyleCopy();

            // The sort-number column is matched by both name and id, pinned against reordering,
            // and turns on row numbering through is_has_index.
            if (def.name == "排序" && def.id == 0)
            {
                this.is_has_index = true;
                e.Column.CanUserReorder = false;
            }
            // Remembers where the name column sits; both the name text and the id must match.
            if (def.name == "名称" && def.id == QuoteFields.security_name.FieldID)
            {
                Bell_ColumIndex = index;
            }
            // Each special case below replaces e.Column and returns early, so the order of these
            // checks decides which builder wins when a definition matches more than one.
            if (def.id == QuoteFields.JLR_NEW.FieldID)
            {
                e.Column = add_JLR_New_column2(def, def.width);

                _column_index[index] = e.Column;
                _column_disply_index[index] = e.Column;
                return;
            }
            // The overlap flag gets its own narrow, non-reorderable column only in the
            // ai_similiarty_type block; in other blocks it falls through to the later checks.
            if (def.id == QuoteFields.AISimiliartyIsOverlap.FieldID && _block == Blocks.ai_similiarty_type)
            {
                e.Column = add_ai_similarty_column(def, def.width);
                e.Column.CanUserReorder = false;
                _column_index[index] = e.Column;
                _column_disply_index[index] = e.Column;
                e.Column.MaxWidth = 30;
                return;
            }
            // A QuoteFields.zero field past the first column keeps the grid's generated column as
            // it is.
            if (index > 0 && fieldOfColumn.Equals(QuoteFields.zero))
            {
                _column_index[index] = e.Column;
                _column_disply_index[index] = e.Column;
                return;
            }
            // Left-aligned name columns get the security column unless the block is one of the two
            // AI similarity blocks, which fall through to the general builders.
            if (def.id == QuoteFields.security_name.FieldID && def.alignment == ColumnAlignment.Left && _block != Blocks.ai_similarty_belong_block_type && _block != Blocks.ai_similiarty_type)
            {
                e.Column = add_security_new_column(def);

                if (index < frozencolumncount)
                {
                    e.Column.MaxWidth = 160;
                }
                _column_index[index] = e.Column;
                _column_disply_index[index] = e.Column;
                return;
            }
            // Iwencai fields of type STR (compared through ToUpper, so case does not matter) whose
            // UI text contains 融资融券 use add_R_new_column; every other Iwencai field uses
            // add_iwencai_new_column.
            IwencaiField IF = fieldOfColumn as IwencaiField;//这个是判断是否是问财字段
            if (IF != null)//问财字段
            {
                if (IF.type != null && IF.type.ToUpper() == "STR"
                    && IF.ui_text.Contains("融资融券"))
                {
                    e.Column = add_R_new_column(def, def.width);
                }
                else
                {
                    e.Column = add_iwencai_new_column(def, def.width);
                }
                _column_index[index] = e.Column;
                _column_disply_index[index] = e.Column;
                return;
            }
            if (fieldOfColumn is IntradeField)
            {
                e.Column = add_intrade_column(def, fieldOfColumn, def.width);
            }
            else
            {
                e.Column = add_normal_column(def, fieldOfColumn, def.width);
            }
            _column_index[index] = e.Column;
            _column_disply_index[index] = e.Column;
            // Only this general path stores a definition copy, keyed by field, so a field used
            // twice keeps the later column's definition.
            this.m_conrol_columns_defs[fieldOfColumn] = def.Copy();// 记录
        }
        #endregion

        private bool isScrollBarDownFirstChange;
        private DataGridColumnHeader sort_column_header;
        private SortOrder sort_order_type;
        public int frozencolumncount;

        /// <summary>
        /// Sets both EnableBind flags to the new visibility value, so the self-stock and
        /// block-stock change handling follows whether the widget is shown.
        /// </summary>
        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool value = (bool)e.NewValue;
            this.EnableBindSelfStockChangedHandle = value;
            this.EnableBindBlockStockChangedHandle = value;

            if (value)
            {
                this.handle_nofify_messages();

                if (!Security.IsNullOrBad(this.followcode) && !is_new_three_self)
                {
                    if (is_futures_mutiples_page)
                    {
                        if (is_futures_main)
                        {
                            this.check_cast_security(this.followcode);
                        }
                    }
                    else
                    {
                        this.check_cast_security(this.followcode);
                    }
                }

                // After a clear, rows are rebuilt on show only if the table is empty and the
                // widget has height; isClear is reset either way.
                if (this.isClear)
                {
                    if (this.data_table.Rows.Count == 0 && this.ActualHeight > 0)
                    {
                        this.UpdateLayoutRows();
                    }
                    this.isClear = false;
                }
            }
            else
            {
                // Hiding closes popups and empties the cell cache, so cached cell values do not
                // survive a hide.
                this.HideAllPopups();
                cache.Clear();
            }
            // Runs on both show and hide.
            this.set_grid_focus();
        }
        private void handle_nofify_messages()
        {
            foreach (var code in nofity_messages)
            {
                if (code == NotifyMessageCode.ThemeLanguageChanged)
                {
                    // 刷新表头语言
                    handle_language_evnet();
                }
            }
            nofity_messages.Clear();
        }

        /// <summary>
        /// Rebuilds each header's text from the Field in its Tag, skipping fields whose display
        /// name contains 股票分类标记, then looks the text up in the current language.
        /// </summary>
        private void handle_language_evnet()
        {
            foreach (DataGridColumn col in data_grid.Columns)
            {
                if (col.Header is DataGridColumnHeader)
                {
                    var cell = col.Header as DataGridColumnHeader;
                    if (cell != null && cell.Content != null && cell.Content is TextBlock)
                    {
                        var tb = cell.Content as TextBlock;
                        var tag = cell.Tag as Field;
                        if (!(tag.GetFieldDisplayName().Contains("股票分类标记")))
                        {
                            tb.Text = tag.GetFieldDisplayName().Contains("股票分类标记") ? " " : tag.GetFieldDisplayName();
                            tb.Text = Theme.Languages.GetCurrentLanguageText(tb.Text, false);
                            // The arrow is appended after translation, so the lookup sees the bare
                            // name; ↓ marks Descending, and any other order gets ↑.
                            if (!string.IsNullOrEmpty(tb.Text) && tag.Equals(sort_field))
                            {
                                tb.Text += (sort_order_type == SortOrder.Descending ? "↓" : "↑");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the change at once when visible, otherwise queues it once for the next show;
        /// returns true in both cases.
        /// </summary>
        public bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
        {
            if (IsVisible)
            {
                handle_language_evnet();
            }
            else if (this.nofity_messages.IndexOf(NotifyMessageCode.ThemeLanguageChanged) == -1)
            {
                this.nofity_messages.Add(NotifyMessageCode.ThemeLanguageChanged);
            }
            return true;
        }
        /// <summary>
        /// Declared async void, so callers cannot await it and resume at its first await while the
        /// rest runs later on the captured context.
        /// </summary>
        public async void CacheReply(NotifyFieldsReplyArgs args)
        {
            // Works on a snapshot of securities; a null collection ends the method with the grid
            // untouched.
            List<Security> security_list = securities?.ToList();

            if (security_list == null)
            {
                return;
            }

            List<Field> show_fields = args.fields;
            int index = 0;
            foreach (Security security in security_list)
            {
                // Rows pair with securities by position; securities beyond the table's row count
                // are skipped.
                if (index < data_table.Rows.Count)
                {
                    DataRow row = data_table.Rows[index];

                    row.BeginEdit();
                    if (is_has_index)
                    {
                        if (row[0] != null && row[0] is CellData)
                        {
                            // The row-number cell is replaced only when IsValueNoChanged reports a
                            // different value, so an unchanged number is not rewritten on every
                            // reply.
                            if (!(row[0] as CellData).IsValueNoChanged((this.visible_begin + 1 + index).ToString(), BrushKeys.C2))
                            {
                                row[0] = new CellData((this.visible_begin + 1 + index).ToString(), BrushKeys.C2);
                            }
                        }
                        else
                        {
                            row[0] = new CellData((this.visible_begin + 1 + index).ToString(), BrushKeys.C2);
                        }
                    }
                    UpdateTableRow(security, row, data_table.fields, show_fields);

                    if (_backgroundDic.ContainsKey(security))
                    {
                        // ContainerFromIndex returns null for rows the grid has not realized, so
                        // only realized rows get their stored background key reapplied.
                        var temp = (DataGridRow)this.data_grid.ItemContainerGenerator.ContainerFromIndex(index);
                        if (temp != null)
                            temp.SetBackgroundKey(_backgroundDic[security]); //默认背景刷新
                    }

                    // The counter advances only for rows actually written, keeping the row number
                    // and container index in step with the security.
                    index++;
                    row.EndEdit();
                }
            }

            // Runs at most once per widget because the flag is set before the lookup; if the first
            // security is an option, the return below leaves CacheReply entirely, skipping the
            // steps after this block.
            if (is_quamevik_for_option && !_isLocateQuamevikForOption)
            {
                this._isLocateQuamevikForOption = true;
                if (security_list != null && security_list.Count != 0)
                {
                    Security temp = security_list[0];
                    if (temp.Market.IsOneOf(Markets.SHANGFOption, Markets.SHENFOption, Markets.IndexOption))
                        return;
                    // The kind is the code with digits removed, for example rb2410 gives rb; the
                    // first cached main contract with the same kind is chosen.
                    string kind = this.GetTypestr(temp);
                    var list1 = await MainContractClass.Getinstance().GetCacheMainContractSecutiry();
                    var mainCode = list1.Find(x => this.GetTypestr(x).Equals(kind));
                    if (mainCode != null && !Security.IsNullOrBad(mainCode))
                    {
                        // The matching row is found by comparing string forms, then selected by
                        // its index.
                        Security security = security_list.FirstOrDefault((x) =>
                        {
                            return x.ToString().Equals(mainCode.ToString());
                        });
                        if (!Security.IsNullOrBad(security))
                        {
                            this.data_grid.SelectedIndex = this.find_security_index(security);
                        }
                    }
                }
            }
            this.requestOptionArg();

            if (IsStockPool && StockPoolData != null)
            {
                NagativeStockReply(StockPoolData);
            }
            // Rows past the end of the security list would keep stale values: with 18 securities
            // and 20 items, any non-empty cell in rows 18 and 19 is reset to an empty
            // unchanged-brush cell.
            for (int i = security_list.Count; i < ((CollectionView)this.data_grid.Items).Count; i++)
            {
                var row = data_table.Rows[i];
                for (int j = 0; j < data_table.Columns.Count; j++)
                {
                    var data = row[j] as CellData;
                    if (data != null && !string.IsNullOrEmpty(data.ToString()))
                    {

                        //记录更新为"" 需要刷新 否者 会有黑点
                        row[j] = new CellData(string.Empty, BrushKeys.DataUnchanged);
                    }
                }
            }

            // Exercise-price option mode feeds rows from LocalData instead of subscribing.
            if (is_optionexeprice)
            {
                int i = 0;
                local_locker.EnterReadLock();
                List<KeyValuePair<Security, Dictionary<Field, object>>> optiondatas;
                try
                {
                    // Each entry's dictionary is copied under the read lock, so the row updates
                    // below run after the lock is released; if copying throws, optiondatas is null
                    // and no rows are updated.
                    optiondatas = LocalData.Select(it => new KeyValuePair<Security, Dictionary<Field, object>>(it.Key, it.Value.ToDictionary(fv => fv.Key, fv => fv.Value))).ToList();
                }
                catch
                {
                    optiondatas = null;
                }
                local_locker.ExitReadLock();
                if (optiondatas != null)
                {
                    foreach (var kp in optiondatas)
                    {
                        // Rows are numbered by their order in LocalData, starting at 0.
                        update_single_security_data(kp.Key, kp.Value, i++);
                    }
                }
            }
            else
            {
                await this.do_sub_subscribe();
            }
        }

        public string GetTypestr(Security code)
        {
            // Removes every ASCII digit and trims the rest; IgnoreCase has no effect on a
            // digit-only pattern.
            return Regex.Replace(code.Code.ToString(), @"[0-9]", "", RegexOptions.IgnoreCase).Trim();
        }

        private void UpdateTableRow(Security code, DataRow TargetRow, ICollection<Field> TargetFields, ICollection<Field> ShowFields, bool isPush = false)
        {
            // All cell writing goes through the shared GridCache; isPush defaults to false for
            // reply-driven updates.
            cache.UpdateTableRow(code, TargetRow, TargetFields, ShowFields, isPush);
        }

        private static readonly string ModifySchemeStr = "编辑表头项";
        private WebBrowser m_browser;
        private System.Windows.Controls.Image ie6_image;
        private Dictionary<IwencaiField, TextBlock> Iwencai_update_headers = new Dictionary<IwencaiField, TextBlock>();
        private List<IwencaiField> Iwencai_update_type_headers = new List<IwencaiField>();
        private TextBlock restore_head_text;
        private Label restore_combo;
        private ContextMenu DropContextMenu;
        private MenuItem add_stock_menu_item;
        private TopMostPopup popup_search;
        private WeldalioIcon sort_setting;
        private DoubleAnimation ShowSearchAnimation;
        private static double default_width = 0;
        private DockPanel root_layout_panel;
        private ContextMenu GridNormalMenu;
        private double preActualHeight;
        private Popup mini_trend_pop;
        private WeldalioPopUp _source_popup;
        private WeldalioPopUp _extrend_cell_popup;
        private CefWinformBrowser pop_browser_control;
        private DataGridCell precell;
        private WeldalioWindow window;
        private StackPanel PopNamePanel;
        private Popup PopName;
        private string source_url;
        private string hover_field;
        private bool IsInternaleApiSet;
        public Border _source_border;
        private HashSet<Security> MultiSelectSecurities;
        private bool UnNeedSelectedChanged;
        public Field _sort_field;
        public bool is_first_requset;
        public bool _is_belongs_location;
        public bool is_first_requset_selected_first;
        public bool is_set_main_focus_control;
        public bool is_set_secondary_focus_control;
        public bool IsNoSelectedChanged;
        private bool _isLocateOptionColumn;
        private bool _isLocateQuamevikForOption;
        private List<Security> list_sh_xiaogongmu;
        private List<Security> list_sz_xiaogongmu;
        private List<Security> list_jigouxiaogongmu;
        private System.Timers.Timer _timer;
        private System.Timers.Timer _bktimer;
        private System.Timers.Timer _requestOptionArgTimer;
        private List<QuoteField> optionArgFields;
        private GridCache cache;
        public ICollection<Security> _securities;
        private Action<List<CellChangeData>, bool> push_ui_cellchanged;
        private List<DataPushJob> push_jobs;
        private List<QuoteField> SubScribe_fields;
        public bool isNew;
        private static string CreateUrl = @"http://indicators.example/api/?reqtype=1&action={3}&userid={0}&indexid={1}&codelist={2}";
        private static string QueryUrl = @"http://indicators.example/api/?reqtype=2&userid={0}&indexid={1}&version=0&datetime=0(0-0)&version=0&rettype=4&datatype={2}&temp={3}";
        public int tempid;
        private bool isHasCheckTable = false;
        private bool isHasCreateTable = false;
        private List<CellChangeData> PushUIChangedList;
        private DispatcherOperation PushUIOperation;
        private object thisLock;
        private int Bell_ColumIndex;
        private GarvitiaDataGrid data_grid;
        private ScrollBar scroll_bar;
        /// <summary>
        /// head_list and _fields_array are read with the same index in HandleAutoGeneratingColumn,
        /// so both must follow the grid's column order.
        /// </summary>
        public RelatedQuotationDefinition[] head_list = null;
        public security_table data_table = null;
        private Field[] _fields_array = null;
        private List<Field> _request_list = null;
        private bool _is_need_calc_request_list = true;
        public bool is_need_request_after_repeat_keydown = false;
        private bool is_first_change = true;

        private List<Security> reqList_current = new List<Security>();
        private List<Security> reqList_main = new List<Security>();
        private List<Security> reqList_same = new List<Security>();

        public Security _security = null;
        private bool _EnableBindSelfStockChangedHandle;
        private bool _EnableBindBlockStockChangedHandle;
        public QuoteField defaultFiled;
        public Block _block;
        private bool _IsgotoMainWindow;
        private bool is_show_mini_trend;
        private bool is_industry_in_quotion_page;
        private bool is_auto_set_head_list;
        private bool is_futures_stock_link;
        private bool is_second_futures_stock_link;
        private bool is_MainContractorKind;
        private bool is_MainContractorList;
        private bool is_releted_page_linkage;
        private bool is_new_three_self;
        private bool is_new_three_new;
        private bool is_new_three_add;
        private bool is_sh_bond;
        private bool is_sz_bond;
        private bool is_quamevik_for_option;
        private bool is_calloption;
        private bool is_putoption;
        private bool is_optionexeprice;
        private bool _firstMoveOptionHScroll;
        private bool is_in_quotation_page;
        private bool is_float_horizontal_scrollbar;
        private bool is_futures_mutiples_page;
        private bool is_futures_main;
        private bool is_block_custom_sorting;
        private bool is_market_custom_sorting;
        private bool is_strategy_mode;
        private bool is_uk_market;
        private bool is_option_second;
        private List<Security> _local_securities;

        #region WidgetGroup
        protected WidgetGroup _SecondCastGroup;
        #endregion
        private int _index;
        private Tuple<bool, bool> _MainAndFollow;
        private int _GetVisibleBegin;
        private SortArgs _GetSortArgs;

        public scroll_bar_manager manager
        {
            get; set;
        }

        public Weldalio.Sdk.intrade_board_type m_b2b_board_type = Weldalio.Sdk.intrade_board_type.e_dafault;

        /// <summary>
        /// Background key per security, reapplied to that security's realized row each time
        /// CacheReply updates it.
        /// </summary>
        private Dictionary<Security, string> _backgroundDic = new Dictionary<Security, string>();//记录背景刷新项

        private bool isNeed_get_b2b_board_type = true;

        private bool is_mouse_click_checked = false;
        /// <summary>
        /// Columns listed here are skipped by HandleAutoGeneratingColumn, which keeps them out of
        /// both column maps.
        /// </summary>
        public Dictionary<Field, DataGridColumn> DisableColums = new Dictionary<Field, DataGridColumn>();
        public List<DataGridColumn> DisableWencaiColumnList = new List<DataGridColumn>();
        private int _FixedRowCount = 0;
        private string _FixedFontSize;
        private double _FixedRowHeight;
        private weldalio_function _weldalio_func;
    }
}
