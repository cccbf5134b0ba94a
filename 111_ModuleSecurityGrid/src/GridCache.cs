/*
 * Caches realtime values for a security grid in a DataTable with one row per Security and one
 * CellData column per requested field, and copies cells into the rows the grid displays.
 * RequestData sends QuoteField fields and all other fields as two separate requests. Each reply
 * writes rows under the _asyn lock and then queues DataReplyed or IwencaiDataReplyed on the WPF
 * dispatcher. A 2-second timer re-requests IwencaiField fields after the second reply. The fields
 * setter must run before any update because it creates the table. StopData cancels the requests,
 * aborts queued dispatcher work and resets the retry counters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using System.Text.RegularExpressions;
using Weldalio.Core;

namespace Module.SecurityGrid
{

    /// <summary>
    /// Carries a board_type, which defaults to board_sh_a, and two boolean flags.
    /// </summary>
    public class head_scheme_selected_change_EventArgs : EventArgs
    {
        public board_type type = board_type.board_sh_a;
        public bool isNew;
        public bool isPreChanging;
    }

    /// <summary>
    /// One lock, _asyn, is shared by the update methods, the retry path and StopData, because
    /// System.Timers.Timer raises Elapsed on a thread-pool thread.
    /// </summary>
    public class GridCache
    {
        object _asyn = new object();
        Security _securities;
        private SecurityGridWidget GridReleatedWidget;
        private DataTable table;

        /// <summary>
        /// Maps each field to its column position in table; column 0 holds the Security key, so
        /// field columns start at 1.
        /// </summary>
        private Dictionary<Field, int> DataColumnIndexs = new Dictionary<Field, int>();
        /// <summary>
        /// Holds the widget header definition paired with each field; its m_format, m_color and
        /// itext steer how reply values are turned into text and colour keys.
        /// </summary>
        private Dictionary<Field, RelatedQuotationDefinition> ColumnDefinitions = new Dictionary<Field, RelatedQuotationDefinition>();
        /// <summary>
        /// Copies of every IwencaiField among the columns; a copy's timestamp is replaced when a
        /// reply carries a different one for the header.
        /// </summary>
        private List<IwencaiField> iwencai_fields = new List<IwencaiField>();

        /// <summary>
        /// Retry timer; it is started only from the non-quote reply handler.
        /// </summary>
        private Timer _timer = new Timer();
        /// <summary>
        /// Ticks between retries: 1 retries on every tick, and 5 retries on every fifth tick, about
        /// every 10 seconds at the 2000 ms interval.
        /// </summary>
        private int time_try_count = 1;

        /// <summary>
        /// IwencaiField fields the last reply left unanswered, retried while time_try_count is 1.
        /// </summary>
        private List<IwencaiField> iwencai_retry_fields = new List<IwencaiField>();
        /// <summary>
        /// All IwencaiField fields of the last non-quote request, retried once time_try_count is
        /// greater than 1.
        /// </summary>
        private List<IwencaiField> iwencai_retry_full_fields = new List<IwencaiField>();
        private List<Security> request_securities = new List<Security>();
        /// <summary>
        /// Dispatcher calls queued for the reply events, kept so that StopData can abort the ones
        /// still pending.
        /// </summary>
        private List<DispatcherOperation> _ui_dispather_operations = new List<DispatcherOperation>();

        public QuotationReplyEventHandler DataReplyed;
        public QuotationReplyEventHandler IwencaiDataReplyed;
        public IwencaiHeaderEventHandler IwencaiHeaderUpdated;

        /// <summary>
        /// Timer ticks counted since SetReTryFields last ran or StopData reset it.
        /// </summary>
        private int retry_cout = 0;
        /// <summary>
        /// One requestor per request stream; each is cancelled before it is replaced and again in
        /// StopData.
        /// </summary>
        private Requestor data_requestor;
        private Requestor iwencai_requestor;
        private Requestor DoRetry_requestor;
        private GridState _state;

        /// <summary>
        /// The timer's interval and handler are set here, but the timer stays stopped until the
        /// first non-quote reply arrives.
        /// </summary>
        public GridCache(SecurityGridWidget releated)
        {
            GridReleatedWidget = releated;
            _timer.Interval = 2000;
            _timer.Elapsed += TimerIwencaiDoTryEventHandler;
        }

        public Security securities
        {
            set
            {
                lock (_asyn)
                {
                }
            }
        }

        /// <summary>
        /// Rebuilds the table from scratch; the "code" column is the primary key, so
        /// table.Rows.Find(security) locates a row. index is the 1-based position in value and
        /// pairs the field with head_list[index - 1]. A duplicate still advances index, so later
        /// fields stay aligned with head_list but the duplicate gets no column. Example with
        /// A,B,A,C: A is column 1 with head_list[0], B is column 2 with head_list[1], and C is
        /// column 3 with head_list[3], named "4".
        /// </summary>
        public ICollection<Field> fields
        {
            set
            {
                lock (_asyn)
                {
                    table = new DataTable();
                    int index = 1;

                    DataColumn code_column = new DataColumn("code", typeof(Security));
                    table.Columns.Add(code_column);
                    table.PrimaryKey = new DataColumn[] { code_column };

                    DataColumnIndexs.Clear();
                    ColumnDefinitions.Clear();
                    iwencai_fields.Clear();

                    foreach (Field field in value)
                    {
                        if (field is IwencaiField)
                        {
                            // This runs before the duplicate check, so a repeated IwencaiField is
                            // copied once for each time it appears.
                            iwencai_fields.Add((field as IwencaiField).copy());
                        }

                        if (DataColumnIndexs.ContainsKey(field))
                        {
                            index++;
                            continue;
                        }

                        // The column count before Add is exactly the position the new column will
                        // take.
                        DataColumnIndexs[field] = table.Columns.Count;
                        ColumnDefinitions[field] = GridReleatedWidget.head_list[index - 1];

                        DataColumn column = new DataColumn(index.ToString(), typeof(CellData));
                        table.Columns.Add(column);
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Appends columns for further fields without clearing the existing ones; defs is read in
        /// parallel with add_fields by position. start is the column count minus one, so with the
        /// key column plus three field columns (count 4) the first new field maps to 1 + 3 = 4. The
        /// table must already exist from the fields setter.
        /// </summary>
        public void add_more_fields(ICollection<Field> add_fields, RelatedQuotationDefinition[] defs)
        {
            int index = 1;
            int start = table.Columns.Count - 1;
            foreach (Field field in add_fields)
            {
                if (field is IwencaiField)
                {
                    iwencai_fields.Add((field as IwencaiField).copy());
                }

                if (DataColumnIndexs.ContainsKey(field))
                {
                    index++;
                    continue;
                }

                DataColumnIndexs[field] = index + start;
                ColumnDefinitions[field] = defs[index - 1];

                DataColumn column = new DataColumn((index + start).ToString(), typeof(CellData));
                table.Columns.Add(column);
                index++;
            }
        }

        void SetGridState(GridState state)
        {
            lock (_asyn)
            {
                _state = state;
            }
        }

        /// <summary>
        /// Stores the securities and both retry sets, keeping only the IwencaiField entries of
        /// fields (the unanswered ones) and full_fields (the whole request). Resetting retry_cout
        /// restarts the tick counting in TimerIwencaiDoTryEventHandler.
        /// </summary>
        protected void SetReTryFields(IEnumerable<Security> req_list, IEnumerable<Field> fields, IEnumerable<Field> full_fields)
        {
            lock (_asyn)
            {
                request_securities.Clear();
                request_securities.AddRange(req_list);

                iwencai_retry_fields.Clear();
                iwencai_retry_full_fields.Clear();

                foreach (var item in fields)
                {
                    if (item is IwencaiField)
                    {
                        iwencai_retry_fields.Add((item as IwencaiField));
                    }
                }

                foreach (var item in full_fields)
                {
                    if (item is IwencaiField)
                    {
                        iwencai_retry_full_fields.Add(item as IwencaiField);
                    }
                }

                retry_cout = 0;
            }
        }

        /// <summary>
        /// Returns a new list, so the caller can use it after the lock is released; time_try_count
        /// at or below 1 selects the unanswered fields, and any higher value selects the full set.
        /// </summary>
        protected List<Field> GetReTryFields()
        {
            lock (_asyn)
            {
                List<Field> res = new List<Field>();
                List<IwencaiField> usedFields = (time_try_count <= 1) ? iwencai_retry_fields : iwencai_retry_full_fields;
                res.AddRange(usedFields);
                return res;
            }
        }

        /// <summary>
        /// Cancels all earlier work through StopData, then sends the quote request. It includes
        /// only QuoteField entries that are not IsBad and whose id is not listed in
        /// list_head_scheme_manager.UnSurportIds.
        /// </summary>
        public void RequestData(IEnumerable<Security> securities, IEnumerable<Field> fields)
        {
            StopData();

            IEnumerable<Field> first_fields = fields.Where(item => item is QuoteField && !(item.IsBad) && !(list_head_scheme_manager.UnSurportIds.IndexOf(item.id) >= 0));
            var request_args = new RealtimeRequestArgs(securities, first_fields);
            data_requestor?.Cancel();
            data_requestor = DataService.Current.Provider.SendRequest(request_args);
            // Each replied security is written into its row before DataReplyed is queued. Without
            // an Application, null reaches add_dipacher_operation, which then only prunes its
            // list.
            data_requestor.RequestReplied((_, data) =>
            {
                var rreply_data = data as RealtimeReplyData;
                foreach (var pair in rreply_data.data)
                {
                    update_single_security_data(pair.Key, pair.Value);
                }

                add_dipacher_operation(Application.Current?.Dispatcher.BeginInvoke(DataReplyed));
            });

            // Every non-QuoteField field goes into the second request; when there are none, the
            // method returns without starting the retry timer.
            IEnumerable<Field> second_fields = fields.Where(item => !(item is QuoteField));

            if (second_fields.Count() <= 0)
            {
                return;
            }

            request_args = new RealtimeRequestArgs(securities, second_fields);
            iwencai_requestor?.Cancel();
            iwencai_requestor = DataService.Current.Provider.SendRequest(request_args);
            iwencai_requestor.RequestReplied((_, data) =>
            {
                var req_arg = request_args;
                var the_first_security = req_arg.securities.FirstOrDefault((se) => se.market.IsOneOfShanghaiShenzhenStockA);

                var rreply_data = data as RealtimeReplyData;
                var pos = 0;
                // Chooses the retry mode. If fields are missing, they are retried on every tick
                // (time_try_count 1). Otherwise the full set is retried on every fifth tick
                // (time_try_count 5). The timer is started in both cases.
                if (rreply_data.notReplyedFields.Count > 0)
                {
                    SetReTryFields(req_arg.securities, rreply_data.notReplyedFields, req_arg.fields);
                    time_try_count = 1;
                }
                else
                {
                    SetReTryFields(req_arg.securities, new List<Field>(), req_arg.fields);
                    time_try_count = 5;
                }
                _timer.Start();

                foreach (var pair in rreply_data.data)
                {
                    bool update_header = false;
                    // Header timestamps come from a single row: the first Shanghai/Shenzhen
                    // A-share security of the request, or the first reply pair when that security
                    // reports IsBad.
                    if ((the_first_security.IsBad && pos == 0) || the_first_security.Equals(pair.Key))
                    {
                        update_header = true;
                    }
                    update_single_security_iwencaidata(pair.Key, pair.Value, update_header);
                    pos++;
                }

                if (Application.Current != null)
                    add_dipacher_operation(Application.Current.Dispatcher?.BeginInvoke(IwencaiDataReplyed));
            });
        }

        /// <summary>
        /// Trace with time_try_count 1: retry_cout 1 passes both checks, so a request goes out on
        /// every tick. With 5: ticks 1 to 4 return, tick 5 sends (5 % 5 == 0), ticks 6 to 9 return,
        /// and tick 10 sends.
        /// </summary>
        void TimerIwencaiDoTryEventHandler(object sender, ElapsedEventArgs e)
        {
            ++retry_cout;
            if (retry_cout < time_try_count)
                return;

            if (time_try_count > 1 && retry_cout % time_try_count != 0)
                return;

            var re_fields = GetReTryFields();
            var request_args = new RealtimeRequestArgs(request_securities, re_fields);
            // The earlier retry is cancelled before the IsBad check, so an unusable request still
            // ends the outstanding one.
            DoRetry_requestor?.Cancel();
            if (request_args.IsBad)
                return;

            DoRetry_requestor = DataService.Current.Provider.SendRequest(request_args);
            DoRetry_requestor.RequestReplied((_, data) =>
            {
                var first_security = request_args.securities.FirstOrDefault((Security se) => se.market.IsOneOfShanghaiShenzhenStockA);

                var rreply_data = data as RealtimeReplyData;
                // After five ticks, or once nothing is missing, the mode switches to 5, and
                // GetReTryFields then returns the full set. This reply does not call
                // SetReTryFields, so the unanswered list stays as RequestData set it.
                if (retry_cout >= 5 || rreply_data.notReplyedFields.Count == 0)
                {
                    if (time_try_count != 5) time_try_count = 5;
                }

                foreach (var pair in rreply_data.data)
                {
                    // Retry replies never update header timestamps, because updateHeader keeps its
                    // false default.
                    update_single_security_iwencaidata(pair.Key, pair.Value);
                }

                if (Application.Current != null)
                    add_dipacher_operation(Application.Current.Dispatcher?.BeginInvoke(IwencaiDataReplyed));
            });
        }

        public bool IsHasCheckNameBlock
        {
            set
            {
                lock (_asyn)
                {
                    _IsHasCheckNameBlock = value;
                }
            }
        }

        /// <summary>
        /// Keeps only entries whose Status is not Completed, so the list does not grow with every
        /// reply. A null operation only triggers this pruning.
        /// </summary>
        public void add_dipacher_operation(DispatcherOperation operation)
        {
            lock (_asyn)
            {
                var del_list = _ui_dispather_operations.Where((item) => item.Status != DispatcherOperationStatus.Completed).ToList();
                _ui_dispather_operations.Clear();
                _ui_dispather_operations = del_list;
                if (operation != null)
                    _ui_dispather_operations.Add(operation);
            }
        }

        #region 股票名称显示控制
        bool _IsHasCheckNameBlock = false;
        #endregion
        /// <summary>
        /// Recolours an existing name cell without new quote data. It keeps the old text,
        /// recomputes the colour key, the check number and the sticky note, and adds the row first
        /// if it is missing.
        /// </summary>
        public void reset_check_name_data(Security replied_security)
        {

            string security_name = string.Empty;
            var target_row = table.Rows.Find(replied_security);
            if (target_row == null)
                target_row = table.Rows.Add(new object[] { replied_security });

            List<Field> update_field_list = new List<Field>();

            target_row.BeginEdit();

            Field field = QuoteField.security_name;

            // With no security_name column there is no name cell to recolour.
            if (!DataColumnIndexs.ContainsKey(field))
                return;

            int index = DataColumnIndexs[field];
            RelatedQuotationDefinition field_def = ColumnDefinitions[field];
            if (field.Equals(QuoteField.security_name))
            {
                // The converter's key wins; otherwise self-stock members get Brush.TextHighlight
                // and all others get Brush.SecurityName.
                var security_color = (security_color_converter.GetSecurityColorKey(replied_security));
                if (string.IsNullOrEmpty(security_color))
                {
                    security_color = DataService.Current.Provider.selfstock.contains(replied_security)
                                                    ? "Brush.TextHighlight" : "Brush.SecurityName";
                }
                CellData old_name = target_row[index] as CellData;
                // A name cell that was never filled has no text to keep, so nothing is written.
                if (old_name == null)
                    return;

                CellData new_name = new CellData(old_name.value, security_color);

                var checkNumber = SelfStockManager.instance.get_number_check(replied_security.ToString());
                // get_number_check is shifted by one for display, so 0 shows "1"; a negative
                // result shows an empty string.
                CellData number_data = new CellData(checkNumber >= 0 ? (checkNumber + 1).ToString() : string.Empty
                                                , security_color_converter.GetSecurityCheckColorKey(replied_security));
                new_name.extra = number_data;
                if (ini_file.IsWriteContent(Helpers.GetCurUserName(), replied_security))
                {
                    // The extra value is either a number of at least 1 or empty here, so a note is
                    // attached only when no check number is shown.
                    if ((new_name.extra)?.value == "-1" || string.IsNullOrEmpty((new_name.extra)?.value))
                    {
                        new_name.extra.Lbl_StickyNote = ini_file.GetSecurityContents(Helpers.GetCurUserName(), replied_security);
                    }
                }
                target_row[index] = new_name;
            }

            target_row.EndEdit();
        }

        /// <summary>
        /// Writes a full quote reply into the security's row, creating the row on first sight. Any
        /// exception cancels the row edit and is swallowed, which discards the cell changes of this
        /// call; a row added here stays in the table.
        /// </summary>
        public void update_single_security_data(Security replied_security, Dictionary<Field, FieldValue> fields_data)
        {
            lock (_asyn)
            {
                DataRow target_row = null;
                try
                {
                    target_row = table.Rows.Find(replied_security);
                    if (target_row == null)
                        target_row = table.Rows.Add(new object[] { replied_security });

                    if (fields_data.ContainsKey(QuoteField.security_name))
                    {
                        // A bad name value writes only the code into the full_code column, when
                        // that column exists, and returns before any other field is written.
                        if (fields_data[QuoteField.security_name].IsBad)
                        {
                            if (DataColumnIndexs.ContainsKey(QuoteField.full_code))
                            {
                                int code_index = DataColumnIndexs[QuoteField.full_code];
                                CellData code_data = new CellData(replied_security.code.ToString(),
                                                                                            DataService.Current.Provider.selfstock.contains(replied_security)
                                                                                            ? "Brush.TextHighlight" : "Brush.SecurityName");

                                target_row[code_index] = code_data;
                            }

                            return;
                        }
                        else
                        {
                            // A good name is also recorded in trader_instance's security-to-name
                            // map.
                            trader_instance.instance.m_sec_to_name[replied_security] = (fields_data[QuoteField.security_name].ValueAs<string>());
                        }
                    }

                    List<Field> update_field_list = new List<Field>();

                    target_row.BeginEdit();

                    // Fields that have no column are ignored. full_code cells show the bare code,
                    // name cells get the check number and note, and every other cell is formatted
                    // and coloured with its column definition.
                    foreach (var pair in fields_data)
                    {
                        Field field = pair.Key;
                        if (!DataColumnIndexs.ContainsKey(field))
                            continue;

                        int index = DataColumnIndexs[field];
                        RelatedQuotationDefinition field_def = ColumnDefinitions[field];
                        if (field.Equals(QuoteField.full_code))
                        {
                            CellData cell_data = new CellData(replied_security.code.ToString(),
                                                            DataService.Current.Provider.selfstock.contains(replied_security)
                                                            ? "Brush.TextHighlight" : "Brush.SecurityName");
                            target_row[index] = cell_data;
                        }
                        else if (field.Equals(QuoteField.security_name))
                        {
                            var security_color = (security_color_converter.GetSecurityColorKey(replied_security));
                            if (string.IsNullOrEmpty(security_color))
                            {
                                security_color = DataService.Current.Provider.selfstock.contains(replied_security)
                                                                ? "Brush.TextHighlight" : "Brush.SecurityName";
                            }
                            CellData cell_data = new CellData(
                                            FieldTextConverter.Convert(replied_security, field, fields_data, field_def.m_format),
                                                            security_color);

                            var checkNumber = SelfStockManager.instance.get_number_check(replied_security.ToString());
                            CellData number_data = new CellData(checkNumber >= 0 ? (checkNumber + 1).ToString() : string.Empty
                                                            , security_color_converter.GetSecurityCheckColorKey(replied_security));
                            cell_data.extra = number_data;
                            if (ini_file.IsWriteContent(Helpers.GetCurUserName(), replied_security))
                            {
                                if ((cell_data.extra)?.value == "-1" || string.IsNullOrEmpty((cell_data.extra)?.value))
                                {
                                    cell_data.extra.Lbl_StickyNote = ini_file.GetSecurityContents(Helpers.GetCurUserName(), replied_security);
                                }
                            }

                            target_row[index] = cell_data;
                        }
                        else
                        {
                            CellData cell_data = new CellData(
                                            FieldTextConverter.Convert(replied_security, field, fields_data, field_def.m_format),
                                            FieldColorKeyCoverter.Convert(replied_security, field, fields_data, field_def.m_color));
                            target_row[index] = cell_data;
                        }
                    }

                    target_row.EndEdit();
                }
                catch (Exception)
                {
                    target_row?.CancelEdit();
                }
            }
        }

        /// <summary>
        /// Applies a push update to an existing row only; unknown securities return an empty change
        /// set. The returned fields are the cells whose text or colour actually changed, and
        /// callers use them to refresh only those cells.
        /// </summary>
        public CellChangeData update_single_security_push_data(Security replied_security, Dictionary<Field, FieldValue> fields_data)
        {
            CellChangeData ret_data = new CellChangeData() { security = replied_security };
            lock (_asyn)
            {
                var target_row = table.Rows.Find(replied_security);
                if (target_row == null)
                {
                    return ret_data;
                }

                List<Field> update_field_list = new List<Field>();

                target_row.BeginEdit();

                foreach (var pair in fields_data)

                {
                    Field field = pair.Key;
                    if (!DataColumnIndexs.ContainsKey(field))
                        continue;

                    int index = DataColumnIndexs[field];
                    RelatedQuotationDefinition field_def = ColumnDefinitions[field];
                    // A value whose string form is empty leaves the cell as it is.
                    if (!string.IsNullOrEmpty(pair.Value.ToString()))
                    {
                        if (field.Equals(QuoteField.full_code))
                        {
                            object value = target_row[index];
                            string color_key = DataService.Current.Provider.selfstock.contains(replied_security)
                                                            ? "Brush.TextHighlight" : "Brush.SecurityName";
                            // The code text never changes, so the cell is rewritten only when
                            // self-stock membership changed its colour key.
                            if ((value != null) && (value is CellData) && ((value as CellData).foreground_key == color_key))
                            {
                                continue;
                            }

                            ret_data.fields.Add(field);
                            CellData cell_data = new CellData(replied_security.code.ToString(), color_key);
                            target_row[index] = cell_data;
                        }
                        else if (field.Equals(QuoteField.latest))
                        {
                            object value = target_row[index];
                            string text = FieldTextConverter.Convert(replied_security, field, fields_data, field_def.m_format);
                            if ((value != null) && (value is CellData))
                            {
                                CellData old_value = value as CellData;
                                // Unchanged text clears the old cell's rise/fall marker and
                                // reports no change.
                                if (old_value.value == text)
                                {
                                    old_value.extra = null;
                                    continue;
                                }
                            }

                            CellData cell_data = new CellData(text, FieldColorKeyCoverter.Convert(replied_security, field, fields_data, field_def.m_color));
                            if ((target_row[index] is CellData) && (target_row[index] != null))
                            {
                                string old_data = (target_row[index] as CellData).value;
                                double old_double_data = 0;
                                double double_data = 0;
                                // The marker compares parsed numbers within 0.00001. Old "10.50"
                                // and new "10.52" gives Rise_Brush, while "10.5" and "10.50"
                                // differ as text but get no marker. If either text fails to parse,
                                // no marker is set.
                                if (double.TryParse(old_data, out old_double_data) && double.TryParse(text, out double_data))
                                {
                                    if (double_data < old_double_data + 0.00001 && double_data > old_double_data - 0.00001)
                                    {
                                        cell_data.extra = null;
                                    }
                                    else if (double_data > old_double_data)
                                    {
                                        cell_data.extra = new CellData("background", "Rise_Brush");
                                    }
                                    else
                                    {
                                        cell_data.extra = new CellData("background", "fall_Brush");
                                    }
                                }
                            }

                            target_row[index] = cell_data;
                            ret_data.fields.Add(field);
                        }
                        else
                        {
                            object value = target_row[index];
                            string text = FieldTextConverter.Convert(replied_security, field, fields_data, field_def.m_format);
                            string key = FieldColorKeyCoverter.Convert(replied_security, field, fields_data, field_def.m_color);
                            // The cell counts as changed when its text or its colour key differs
                            // from the stored cell.
                            if ((value != null) && (value is CellData))
                            {
                                CellData old_value = value as CellData;
                                if (old_value.value == text && old_value.foreground_key == key)
                                {
                                    continue;
                                }
                            }

                            CellData cell_data = new CellData(text, key);

                            target_row[index] = cell_data;
                            ret_data.fields.Add(field);
                        }
                    }
                }

                target_row.EndEdit();
            }
            return ret_data;
        }

        /// <summary>
        /// Writes IwencaiField values only; other fields are skipped even when they have a column.
        /// Cells are coloured Brush.Macro, except columns whose definition itext contains 融资融券,
        /// which are converted with that special form and coloured Brush.SecurityName.
        /// </summary>
        public void update_single_security_iwencaidata(Security replied_security, Dictionary<Field, FieldValue> fields_data, bool updateHeader = false)
        {
            lock (_asyn)
            {
                var target_row = table.Rows.Find(replied_security);
                if (target_row == null)
                    target_row = table.Rows.Add(new object[] { replied_security });

                bool changeHeader = false;
                List<IwencaiField> changedHeaders = new List<IwencaiField>();

                target_row.BeginEdit();

                foreach (var pair in fields_data)
                {
                    Field field = pair.Key;
                    if (!DataColumnIndexs.ContainsKey(field))
                        continue;

                    int index = DataColumnIndexs[field];
                    RelatedQuotationDefinition field_def = ColumnDefinitions[field];
                    if (!(field is IwencaiField))
                    {
                        continue;
                    }

                    if (updateHeader)
                    {
                        string time_stamp = (field as IwencaiField).timestamp;
                        if (!string.IsNullOrEmpty(time_stamp))
                        {
                            foreach (IwencaiField item in iwencai_fields)
                            {
                                if (item.Equals(field))
                                {
                                    // The pattern is show_name with its parentheses escaped,
                                    // followed by a bracketed capture. With show_name "X(Y)",
                                    // DisplayName "X(Y)[t1]" and reply timestamp "t2", group 1 is
                                    // "t1", so the copy takes "t2" and the field is queued for a
                                    // header update. A pattern that fails to match or parse leaves
                                    // the header alone.
                                    string re_test = item.show_name.Replace("(", "\\(").Replace(")", "\\)") + "\\[(.+)\\]";
                                    try
                                    {
                                        var match = Regex.Match(item.DisplayName, re_test);
                                        if (match.Success && (match.Groups[1].Value != time_stamp))
                                        {
                                            item.timestamp = time_stamp;
                                            changedHeaders.Add(field as IwencaiField);
                                            changeHeader = true;
                                        }
                                    }
                                    catch (Exception)
                                    { }
                                    break;
                                }
                            }
                        }
                    }

                    string interpret_data = FieldTextConverter.Convert(pair.Value.datatype, pair.Value);
                    //融资融券 特殊处理
                    if (field_def.itext.Trim().Contains("融资融券"))
                        interpret_data = FieldTextConverter.Convert(pair.Value.datatype, pair.Value, IwencaiField.from_ui_text("融资融券"));

                    CellData cell_data = new CellData(interpret_data
                        , (field_def.itext.Trim().Contains("融资融券")) ? "Brush.SecurityName" : "Brush.Macro");
                    target_row[index] = cell_data;
                }

                target_row.EndEdit();
                // Changed headers are reported on the UI dispatcher after the row edit ends.
                if (changeHeader)
                {
                    if (action == null)
                        action = new Action<List<IwencaiField>>(IwencaiHeaderUpdated.Invoke);
                    Application.Current.Dispatcher.BeginInvoke(action, changedHeaders);
                }
            }
        }

        /// <summary>
        /// Created on first use from the IwencaiHeaderUpdated delegate held at that moment, and
        /// reused afterwards.
        /// </summary>
        Action<List<IwencaiField>> action = null;

        /// <summary>
        /// Copies cached cells into a display row. TargetFields is cast to List&lt;Field&gt;, and a
        /// field's position in it is its column in TargetRow. The zero field, the AGGLZT field,
        /// fields absent from TargetFields or the cache, and positions past the row's length are
        /// skipped.
        /// </summary>
        public void UpdateTableRow(Security code, DataRow TargetRow, ICollection<Field> TargetFields
            , ICollection<Field> ShowFields
            )
        {
            lock (_asyn)
            {
                var row_data = table.Rows.Find(code);
                if (row_data == null)
                    return;
                foreach (var field in ShowFields)
                {
                    int index = (TargetFields as List<Field>).IndexOf(field);
                    if (field.Equals(QuoteField.zero) || index < 0)
                        continue;

                    if (!DataColumnIndexs.ContainsKey(field))
                        continue;

                    int data_index = DataColumnIndexs[field];
                    object data = row_data[data_index];

                    // A latest cell's rise/fall marker is turned into a background brush. The same
                    // CellData object is then placed in TargetRow, so the cache and the display
                    // row share it.
                    if (field.Equals(QuoteField.latest) && data != null
                        && data is CellData && (data as CellData).extra != null)
                    {
                        if ((data as CellData).extra.foreground_key == "Rise_Brush")
                        {
                            (data as CellData).background = background_color_converter.Get_Rise_Brush();
                        }
                        else if ((data as CellData).extra.foreground_key == "fall_Brush")
                        {
                            (data as CellData).background = background_color_converter.Get_fall_Brush();
                        }
                    }
                    if (index < TargetRow.ItemArray.Length && !field.Equals(QuoteField.AGGLZT))
                    {
                        TargetRow[index] = data;
                    }
                }
            }
        }

        public void SubScribData()
        {
        }

        /// <summary>
        /// Rows are cleared only above 200; smaller tables keep their rows, and later replies
        /// update them in place through Rows.Find. Pending dispatcher calls are aborted so that no
        /// stale reply events run. The requestors are cancelled outside the lock, and the timer and
        /// retry counters return to their initial state.
        /// </summary>
        public void StopData()
        {
            lock (_asyn)
            {
                if (table == null)
                    return;
                if (table.Rows.Count > 200)
                {
                    table.Rows.Clear();
                }
                foreach (DispatcherOperation Operation in this._ui_dispather_operations)
                {
                    Operation.Abort();
                }
                _ui_dispather_operations.Clear();
            }
            data_requestor?.Cancel();
            data_requestor = null;
            iwencai_requestor?.Cancel();
            iwencai_requestor = null;
            DoRetry_requestor?.Cancel();
            DoRetry_requestor = null;
            _timer.Stop();
            retry_cout = 0;
            time_try_count = 1;
        }
    }
}
