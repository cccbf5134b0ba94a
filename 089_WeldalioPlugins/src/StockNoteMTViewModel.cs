/*
 * View model for a stock note panel that lists note items, newest first, either for the current
 * security or across all securities. The note lists in the shared settings are read and changed
 * under the supplied lock, and the settingsChanged callback is then told which note changed.
 * SetSecurity resolves the security's name and calls Refresh. Refresh rebuilds the rows, shows the
 * newest as ActiveRow and the rest in HistoryRows, and picks the current note whose title and
 * colour the header edits. Row view models are reused across refreshes, so their state survives a
 * rebuild.
 */
using Weldalio.Core;
using Weldalio.Context;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Weldalio.Plugins
{
    public sealed class StockNoteMTViewModel : ViewModeBase
    {
        /// <summary>
        /// Invoked on each use rather than cached, so a replaced settings object is picked up on
        /// the next call.
        /// </summary>
        private readonly Func<StockNoteMTGeneralSettings> _settingsAccessor;
        private readonly object _settingsSyncRoot;
        /// <summary>
        /// Told about each change along with the affected note; SetMode may pass null when no
        /// current note is set.
        /// </summary>
        private readonly Action<StockNote> _settingsChanged;
        private StockNote _currentStockNote;
        private StockNoteDisplayMode _displayMode;
        private StockNoteRowViewModel _activeRow;

        public StockNoteRowViewModel ActiveRow
        {
            get => _activeRow;
            private set
            {
                if (ReferenceEquals(_activeRow, value))
                    return;

                _activeRow = value;
                OnPropertyChanged(nameof(ActiveRow));
            }
        }

        public ICommand NewCommand { get; }
        public ICommand DeleteCommand { get; }

        /// <summary>
        /// Localized header text built from a key that depends on the mode; the DisplayMode setter
        /// raises this property's change as well.
        /// </summary>
        public string HeaderTitle => Languages.GetCurrentLanguageText("股市便签(" + (_displayMode == StockNoteDisplayMode.Global ? "全局" : "个股") + ")", true);

        public StockNoteDisplayMode DisplayMode
        {
            get => _displayMode;
            private set
            {
                if (_displayMode == value)
                    return;

                _displayMode = value;
                OnPropertyChanged(nameof(DisplayMode));
                OnPropertyChanged(nameof(HeaderTitle));
            }
        }

        internal StockNote CurrentStockNote => _currentStockNote;

        /// <summary>
        /// Empty when there is no current note. The setter writes only to an existing note with a
        /// different title, but always raises the change so a bound editor rereads the getter. For
        /// example, typing with no current note snaps the editor back to an empty title.
        /// </summary>
        public string CurrentTitle
        {
            get => _currentStockNote == null || string.IsNullOrEmpty(_currentStockNote.Title) ? string.Empty : _currentStockNote.Title;
            set
            {
                if (_currentStockNote != null && _currentStockNote.Title != value)
                {
                    _currentStockNote.Title = value;
                    _settingsChanged(_currentStockNote);
                }

                OnPropertyChanged(nameof(CurrentTitle));
            }
        }

        /// <summary>
        /// Falls back to Brush.Cyan6 when there is no note or no stored key. The setter ignores
        /// blank values but still raises the change, so the view returns to the stored or default
        /// key.
        /// </summary>
        public string CurrentTitleBrushkey
        {
            get => _currentStockNote == null || string.IsNullOrEmpty(_currentStockNote.TitleBrushkey) ? "Brush.Cyan6" : _currentStockNote.TitleBrushkey;
            set
            {
                if (!string.IsNullOrWhiteSpace(value) && _currentStockNote != null && _currentStockNote.TitleBrushkey != value)
                {
                    _currentStockNote.TitleBrushkey = value;
                    _settingsChanged(_currentStockNote);
                }

                OnPropertyChanged(nameof(CurrentTitleBrushkey));
            }
        }

        private string _currentSecurity = string.Empty;
        private string _currentSecurityName = string.Empty;

        public ObservableRangeCollection<StockNoteRowViewModel> HistoryRows { get; } = new ObservableRangeCollection<StockNoteRowViewModel>();

        public StockNoteMTViewModel(Func<StockNoteMTGeneralSettings> settingsAccessor, object settingsSyncRoot, Action<StockNote> settingsChanged)
        {
            _settingsAccessor = settingsAccessor;
            _settingsSyncRoot = settingsSyncRoot;
            _settingsChanged = settingsChanged;
            NewCommand = new DelegateCommand(_ => AddNote());
            DeleteCommand = new DelegateCommand(row => DeleteNote(row as StockNoteRowViewModel));
        }

        /// <summary>
        /// async void, so callers cannot await it; the market code is recorded before the name
        /// lookup so that a later call can supersede this one.
        /// </summary>
        public async void SetSecurity(string marketCode)
        {
            var sec = Security.FromString(marketCode);
            if (Security.IsNullOrBad(sec))
                return;

            _currentSecurity = marketCode;
            string securityName = await GetSecurityNamesync(sec);
            // Drops the result when another SetSecurity changed the security during the await, so
            // a slow name reply cannot overwrite a newer selection.
            if (!string.Equals(_currentSecurity, marketCode, StringComparison.Ordinal))
                return;
            _currentSecurityName = $"{sec.Code} {securityName}";
            Refresh(false);
        }

        public void SetMode(StockNoteDisplayMode mode)
        {
            lock (_settingsSyncRoot)
            {
                // When the settings already hold the mode, only the local property is synced and
                // no refresh or change notice happens.
                if (_settingsAccessor().DisplayMode == mode)
                {
                    DisplayMode = mode;
                    return;
                }

                _settingsAccessor().DisplayMode = mode;
            }

            // Refresh and the callback run outside the lock; Refresh takes the lock again itself.
            DisplayMode = mode;
            Refresh(false);
            _settingsChanged(CurrentStockNote);
        }

        public void Refresh(bool focusFirst)
        {
            // Nothing is shown until SetSecurity has recorded a valid code.
            if (string.IsNullOrEmpty(_currentSecurity))
                return;

            List<StockNoteRowViewModel> rows;
            StockNote targetCurrentStockNote;
            lock (_settingsSyncRoot)
            {
                var settings = _settingsAccessor();
                settings.StockNotes ??= new List<StockNote>();
                DisplayMode = settings.DisplayMode;
                rows = BuildRows(settings);

                // In per-stock mode an empty list gets an empty draft at the front of the
                // security's note, creating that note if needed, and the rows are rebuilt so the
                // user has an editable row.
                if (DisplayMode == StockNoteDisplayMode.PerStock && rows.Count == 0)
                {
                    GetOrCreateCurrentNote().NodeItems.Insert(0, NoteItem.CreateDraftNode(string.Empty));
                    rows = BuildRows(settings);
                }

                targetCurrentStockNote = settings.StockNotes.FirstOrDefault(note => string.Equals(note.MarketCode, _currentSecurity, StringComparison.OrdinalIgnoreCase));
            }

            // Rows are newest first, so the newest becomes the active editor and the rest form the
            // history. In Global mode the current note follows the newest row's owner, which may
            // be another security's note. Per-stock mode pins it to the current security's note,
            // which can be null.
            ActiveRow = rows.FirstOrDefault();
            HistoryRows.ReplaceRange(rows.Skip(1));
            if (DisplayMode == StockNoteDisplayMode.Global)
            {
                SetCurrentStockNote(ActiveRow?.Owner);
            }
            else
            {
                SetCurrentStockNote(targetCurrentStockNote);
            }
            if (focusFirst && ActiveRow != null)
            {
                ActiveRow.IsFocusRequested = true;
            }
        }

        /// <summary>
        /// Subscribes through the weak event manager to the note's Title and TitleBrushkey only, so
        /// edits made to the note elsewhere refresh the header bindings. Passing the same instance
        /// returns early and avoids a second subscription.
        /// </summary>
        private void SetCurrentStockNote(StockNote stockNote)
        {
            if (ReferenceEquals(_currentStockNote, stockNote))
                return;

            if (_currentStockNote != null)
            {
                PropertyChangedEventManager.RemoveHandler(_currentStockNote, CurrentStockNote_PropertyChanged, nameof(StockNote.Title));
                PropertyChangedEventManager.RemoveHandler(_currentStockNote, CurrentStockNote_PropertyChanged, nameof(StockNote.TitleBrushkey));
            }

            _currentStockNote = stockNote;
            if (_currentStockNote != null)
            {
                PropertyChangedEventManager.AddHandler(_currentStockNote, CurrentStockNote_PropertyChanged, nameof(StockNote.Title));
                PropertyChangedEventManager.AddHandler(_currentStockNote, CurrentStockNote_PropertyChanged, nameof(StockNote.TitleBrushkey));
            }

            OnPropertyChanged(nameof(CurrentStockNote));
            OnPropertyChanged(nameof(CurrentTitle));
            OnPropertyChanged(nameof(CurrentTitleBrushkey));
        }

        private void CurrentStockNote_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(StockNote.Title))
            {
                OnPropertyChanged(nameof(CurrentTitle));
            }
            else if (e.PropertyName == nameof(StockNote.TitleBrushkey))
            {
                OnPropertyChanged(nameof(CurrentTitleBrushkey));
            }
        }

        /// <summary>
        /// Callback handed to each row. Only in Global mode does activating a row make its owner
        /// the current note; per-stock mode keeps the security's own note.
        /// </summary>
        private void ActivateRow(StockNoteRowViewModel row)
        {
            if (row == null || DisplayMode != StockNoteDisplayMode.Global)
                return;

            SetCurrentStockNote(row.Owner);
        }

        private void AddNote()
        {
            StockNote stockNote;
            NoteItem item;
            lock (_settingsSyncRoot)
            {
                item = NoteItem.CreateDraftNode(string.Empty);
                stockNote = GetOrCreateCurrentNote();
                // The draft goes to index 0 of the current security's note, which is created with
                // the shown colour key and name if it does not exist yet.
                stockNote.NodeItems.Insert(0, item);
            }

            var newRow = new StockNoteRowViewModel(stockNote, item, _settingsChanged, ActivateRow);
            SetCurrentStockNote(stockNote);
            // The lists are updated in place instead of rebuilt: the new row becomes active and
            // the previous active row moves to the top of the history.
            var oldActiveRow = ActiveRow;
            ActiveRow = newRow;
            if (oldActiveRow != null)
            {
                HistoryRows.Insert(0, oldActiveRow);
            }
            newRow.RequestFocus();
            _settingsChanged(stockNote);
        }

        private void DeleteNote(StockNoteRowViewModel row)
        {
            if (row == null)
                return;

            lock (_settingsSyncRoot)
            {
                row.Owner.NodeItems.Remove(row.Item);
                // A note left with no items and a blank title is removed from the settings; a note
                // that has a title is kept even when it is empty.
                if (row.Owner.NodeItems.Count == 0 && string.IsNullOrWhiteSpace(row.Owner.Title))
                {
                    _settingsAccessor().StockNotes.Remove(row.Owner);
                }
            }

            // The callback still receives the owner even after that note was removed from the
            // settings.
            Refresh(focusFirst: true);
            _settingsChanged(row.Owner);
        }

        private List<StockNoteRowViewModel> BuildRows(StockNoteMTGeneralSettings settings)
        {
            bool isGlobal = DisplayMode == StockNoteDisplayMode.Global;
            var existingRows = GetExistingRowsByItem();
            IEnumerable<StockNote> stockNotes = isGlobal
                ? settings.StockNotes
                : settings.StockNotes.Where(note => string.Equals(note.MarketCode, _currentSecurity, StringComparison.OrdinalIgnoreCase));

            // Sorted by parsed timestamp, descending. A stamp that fails to parse becomes
            // DateTime.MinValue and sinks to the end, and ties keep their source order because
            // OrderByDescending is stable.
            return stockNotes
                .SelectMany(note => note.NodeItems.Select(nodeItem => GetOrCreateRow(existingRows, note, nodeItem)))
                .OrderByDescending(row => ParseTime(row.Item.TimeStamp))
                .ToList();
        }

        /// <summary>
        /// Maps each displayed item to its row so that a rebuild can reuse row view models; for the
        /// same item, a later history entry overrides an earlier one.
        /// </summary>
        private Dictionary<NoteItem, StockNoteRowViewModel> GetExistingRowsByItem()
        {
            var rows = new Dictionary<NoteItem, StockNoteRowViewModel>();
            if (ActiveRow != null)
                rows[ActiveRow.Item] = ActiveRow;

            foreach (var row in HistoryRows)
                rows[row.Item] = row;

            return rows;
        }

        private StockNoteRowViewModel GetOrCreateRow(IReadOnlyDictionary<NoteItem, StockNoteRowViewModel> existingRows, StockNote owner, NoteItem item)
        {
            // Reuse also requires the same owner instance, so an item now found under another note
            // gets a fresh row.
            if (existingRows.TryGetValue(item, out var row) && ReferenceEquals(row.Owner, owner))
                return row;

            return new StockNoteRowViewModel(owner, item, _settingsChanged, ActivateRow);
        }

        /// <summary>
        /// Finds the current security's note by case-insensitive market code or appends a new one;
        /// both callers hold the settings lock.
        /// </summary>
        private StockNote GetOrCreateCurrentNote()
        {
            var settings = _settingsAccessor();
            settings.StockNotes ??= new List<StockNote>();
            var stockNote = settings.StockNotes.FirstOrDefault(item => string.Equals(item.MarketCode, _currentSecurity, StringComparison.OrdinalIgnoreCase));
            if (stockNote != null)
                return stockNote;

            stockNote = new StockNote
            {
                MarketCode = _currentSecurity,
                TitleBrushkey = CurrentTitleBrushkey,
                NodeItems = new List<NoteItem>(),
                Name = _currentSecurityName
            };
            settings.StockNotes.Add(stockNote);
            return stockNote;
        }

        private async Task<string> GetSecurityNamesync(Security sec)
        {
            if (Security.IsNullOrBad(sec))
                return string.Empty;

            var security = new List<Security> { sec };
            var quoteFields = new List<QuoteField> { QuoteFields.security_name };
            // Requests only the security_name field for this single security; if the reply lacks
            // the security or the field, the name is an empty string.
            var dataResponse = new RealtimeReplyDataWithCache(await Sdk.NewProtocol.DataCenter.RequestRealTimeV2WithCache(security, quoteFields), quoteFields);

            Dictionary<Field, object> value;
            return dataResponse.Data != null && dataResponse.Data.TryGetValue(sec, out value)
                && value.TryGetValue(QuoteFields.security_name, out var v) ? v?.ToString() : string.Empty;
        }

        private static DateTime ParseTime(string value)
        {
            if (!DateTime.TryParse(value, out var parsedValue))
                return DateTime.MinValue;

            return parsedValue;
        }
    }
}
