/*
 * A view model for a sticky-note panel that lists notes either for the current security (per-stock
 * mode) or for every stored security (global mode). Setting Security calls OnSecurityChange. In
 * per-stock mode that reloads the list through LoadNotes; in global mode it only swaps the header
 * title and colour. LoadNotes reads entries from PluginHelps.StickyNoteManager, and
 * CreateStockNoteList flattens them into StockNoteItem rows with display names fetched by
 * GetSecurityName. Edits stay in these rows until SaveTitle or SaveNotes writes them back to the
 * store and raises OnStickNoteChanged. The menu built in InitMenu toggles
 * GeneralSettings.IsGlobalMode and reloads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Microsoft.Scripting.Utils;
using PrefabComponent.Model;
using PrefabComponent.ViewModel;
using Weldalio.Context;

namespace Weldalio.Plugins
{
    public class StockNoteViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as BadSecurity, so the IsNullOrBad guards in the save methods and LoadNotes see
        /// it as no security until one is assigned.
        /// </summary>
        private Security _security = Security.BadSecurity;
        private string _title = string.Empty;
        /// <summary>
        /// Default header colour, also restored whenever the store has no entry or the entry's
        /// colour is empty.
        /// </summary>
        private string _labelColor = Weldalio.UI.BrushKeys.Cyan6;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// HasModifiedNotes is computed from this collection, so replacing the collection raises
        /// that property as well.
        /// </summary>
        private ObservableCollection<StockNoteItem> _Notes = new ObservableCollection<StockNoteItem>();
        public ObservableCollection<StockNoteItem> Notes
        {
            get => _Notes;
            set
            {
                if (Equals(_Notes, value)) return;
                _Notes = value;
                OnPropertyChanged(nameof(HasModifiedNotes));
                OnPropertyChanged(nameof(Notes));
            }
        }
        /// <summary>
        /// OnSecurityChange runs before Security is raised. Because it is async void, the setter
        /// returns at its first await and the reload finishes later.
        /// </summary>
        public Security Security
        {
            get => _security;
            set
            {
                if (!Equals(_security, value))
                {
                    var oldSec = _security;
                    _security = value;
                    OnSecurityChange(oldSec, value);
                    OnPropertyChanged(nameof(Security));
                }
            }
        }

        public bool _isFirstLoaded = false;
        public bool IsFirstLoaded
        {
            get => _isFirstLoaded;
            set
            {
                if (_isFirstLoaded == value) return;
                SetField(ref _isFirstLoaded, value);
                OnPropertyChanged(nameof(IsFirstLoaded));
            }
        }

        /// <summary>
        /// Per-stock mode reloads the list for the new security. Global mode keeps the list, which
        /// already holds all securities, and only changes the header. SetField on the backing
        /// fields bypasses the Title and LabelColor setters, so switching securities neither
        /// rewrites item titles nor persists a colour.
        /// </summary>
        public async void OnSecurityChange(Security oldSec, Security newSec)
        {
            if (!GeneralSettings.IsGlobalMode)
            {
                await LoadNotes(newSec);
            }
            else
            {
                var stickyNote = PluginHelps.StickyNoteManager.GetStickyNote(newSec);
                if (stickyNote != null)
                {
                    SetField(ref _title, stickyNote.Title, nameof(Title));
                    var titleColor = string.IsNullOrEmpty(stickyNote.TitleColor) ? Weldalio.UI.BrushKeys.Cyan6 : stickyNote.TitleColor;
                    SetField(ref _labelColor, titleColor, nameof(LabelColor));
                }
                else
                {
                    SetField(ref _title, string.Empty, nameof(Title));
                    SetField(ref _labelColor, Weldalio.UI.BrushKeys.Cyan6, nameof(LabelColor));

                }
            }
        }

        private Security _globalSecurity;
        public Security GlobalSecurity
        {
            get => _globalSecurity;
            set
            {
                if (Security.Equals(_globalSecurity, value)) return;
                _globalSecurity = value;
                OnPropertyChanged(nameof(GlobalSecurity));
            }
        }

        /// <summary>
        /// A changed title is copied onto the current security's rows by UpdateTitle and flagged in
        /// IsTitleModified. It is written to the store only by SaveTitle.
        /// </summary>
        public string Title 
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value)) return;
                if (SetField(ref _title, value)) UpdateTitle(Security);
                OnPropertyChanged(nameof(Title));
            }
        }
        private bool _isTitleModified = false;
        public bool IsTitleModified
        {
            get => _isTitleModified;
            set
            {
                if (_isTitleModified == value) return;
                SetField(ref _isTitleModified, value);
                OnPropertyChanged(nameof(IsTitleModified));
            }
        }

        /// <summary>
        /// Unlike Title, a changed colour is written to the store at once, through the first row
        /// whose SecurityCode equals Security, and reported via OnStickNoteChanged. With no such
        /// row only the field changes.
        /// </summary>
        public string LabelColor 
        { 
            get => _labelColor;
            set
            {
                if (string.Equals(_labelColor, value)) return;
                if(SetField(ref _labelColor, value))
                {
                    var note = Notes.FirstOrDefault(it => it.SecurityCode == Security);
                    if(note!=null)
                    {
                        note.StickyNote.TitleColor = value;
                        PluginHelps.StickyNoteManager.SetStickyNoteTitles(new List<SecurityStickyNote>() { note.StickyNote }, false);
                        OnStickNoteChanged?.Invoke(Security, new PropertyChangedEventArgs(nameof(note.StickyNote.TitleColor)));
                    }
                }
                OnPropertyChanged(nameof(LabelColor));

            }
        }

        /// <summary>
        /// Invoked with Security as sender and the name of the changed part: TitleColor, Title or
        /// StickyNotes.
        /// </summary>
        public PropertyChangedEventHandler OnStickNoteChanged;

        /// <summary>
        /// True when any row is edited or hidden (hidden rows are pending deletion, see SaveNotes);
        /// an empty list gives false.
        /// </summary>
        public bool HasModifiedNotes
        {
            get 
            {
                foreach(var item in Notes)
                {
                    if(item.IsModified || !item.IsVisible)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        private StockNoteMTGeneralSettings _itemsStrip;
        public StockNoteMTGeneralSettings GeneralSettings
        {
            get => _itemsStrip;
            set
            {
                if (Equals(_itemsStrip, value)) return;

                _itemsStrip = value;
                OnPropertyChanged(nameof(GeneralSettings));
            }
        }

        protected PluginTitleBarViewModel _pluginBarModel = new PluginTitleBarViewModel();

        /// <summary>
        /// Settings must be assigned before InitMenu, which reads IsGlobalMode to pre-check the
        /// menu items; a null settings object makes InitMenu throw.
        /// </summary>
        public StockNoteViewModel(StockNoteMTGeneralSettings settings)
        {
            GeneralSettings = settings;
            InitMenu();
        }
        public PluginTitleBarViewModel PluginBarModel
        {
            get => _pluginBarModel;
            set
            {
                if (Equals(_pluginBarModel, value)) return;
                _pluginBarModel = value;
                OnPropertyChanged(nameof(PluginBarModel));

            }
        }

        /// <summary>
        /// Both checkable items share group Main; item 0 is checked in global mode and item 1
        /// otherwise. The handlers are attached by index, so the order of the list matters. Each
        /// handler sets the mode first, then reloads for the current Security.
        /// </summary>
        private void InitMenu()
        {
            var list = new ObservableCollection<PluginMenuItemModel>()
            {
                new PluginMenuItemModel(){HeaderName = "全局便签",GroupName="Main",IsCheckable = true,IsChecked = GeneralSettings.IsGlobalMode},
                new PluginMenuItemModel(){HeaderName ="个股便签",IsCheckable = true,GroupName="Main",IsChecked = !GeneralSettings.IsGlobalMode },
            };
            PluginBarModel.SetMenuList(list);
            PluginBarModel.MenuModel.MenuList[0].Checked = async (s, e) =>
            {
                GeneralSettings.IsGlobalMode = true;
                await LoadNotes(Security);
            };
            PluginBarModel.MenuModel.MenuList[1].Checked = async (s, e) =>
            {
                GeneralSettings.IsGlobalMode = false;
                await LoadNotes(Security);
            };
        }

        /// <summary>
        /// Sends one request for all securities with only the security_name field. Each security
        /// first gets its Code as text and is overwritten when the reply holds a name, so every
        /// input security has a key and callers may index the result directly. Duplicate inputs
        /// just overwrite the same key.
        /// </summary>
        private static async Task<IDictionary<Security, string>> GetSecurityName(IEnumerable<Security> securityList)
        {
            IDictionary<Security, string> nameList = new Dictionary<Security, string>();
            var request = await Weldalio.Sdk.NewProtocol.DataCenter.RequestRealTimeV2WithCache(securityList, new List<Weldalio.Core.QuoteField>() { QuoteFields.security_name });
            var response = new Weldalio.Core.RealtimeReplyDataWithCache(request);
            foreach (var security in securityList)
            {
                nameList[security] = (security.Code).ToString();
                if (response.Data != null && response.Data.TryGetValue(security, out var dict) &&
                    dict.TryGetValue(QuoteFields.security_name, out var data))
                {
                    nameList[security] = data.ValueAsString();
                }
            }
            return nameList;
        }
        /// <summary>
        /// Produces one row per stored note, each row sharing its parent entry as StickyNote and
        /// taking its Title. For example, an entry with three notes gives three rows. An entry
        /// without notes gives no row and is only logged, and a null list returns an empty result
        /// without any name request.
        /// </summary>
        public static async Task<IEnumerable<StockNoteItem>> CreateStockNoteList(IReadOnlyList<SecurityStickyNote> stickyNoteList)
        {
            List<StockNoteItem> noteList = new List<StockNoteItem>();
            if (stickyNoteList != null)
            {
                var nameList = await GetSecurityName(stickyNoteList.Select(it=>it.Security));
                for (int i = 0; i < stickyNoteList.Count; i++)
                {
                    var item = stickyNoteList[i];
                    var security = item.Security;
                    if (item.StickyNotes != null && item.StickyNotes.Any())
                    {
                        foreach (var note in item.StickyNotes)
                        {
                            var newItem = new StockNoteItem()
                            {
                                StickyNote = item,
                                TimeStamp = note.TimeStamp,
                                Content = note.Content,
                                Title = item.Title,
                                SecurityCode = security,
                                SecurityName = nameList[security],
                                SecurityColor = Sdk.Helpers.GetSelfStockBrushColorKey(security),
                                IsVisible = true
                            };
                            // Reset after the initializer so freshly loaded rows start unmodified.
                            newItem.IsModified = false;
                            noteList.Add(newItem);
                        }
                    }
                    else
                    {
                        Core.Protocols.Logger.Info($"CreateStockNoteList Empty {security}", true);
                    }
                }
            }
            return noteList;
        }
        /// <summary>
        /// The header is filled from the store first, again via backing fields, so loading never
        /// persists anything. Per-stock mode loads just the security's entry. Global mode loads
        /// every entry that has notes or a non-empty title, though title-only entries yield no rows
        /// in CreateStockNoteList.
        /// </summary>
        public async Task LoadNotes(Security security)
        {
            var list = new List<SecurityStickyNote>();
            var current = PluginHelps.StickyNoteManager.GetStickyNote(security);
            if (current != null)
            {
                SetField(ref _title, current.Title, nameof(Title));
                var titleColor = string.IsNullOrEmpty(current.TitleColor) ? Weldalio.UI.BrushKeys.Cyan6 : current.TitleColor;
                SetField(ref _labelColor, titleColor, nameof(LabelColor));
            }
            else
            {
                SetField(ref _title, string.Empty, nameof(Title));
                SetField(ref _labelColor, Weldalio.UI.BrushKeys.Cyan6, nameof(LabelColor));
            }
            if (!GeneralSettings.IsGlobalMode)
            {
                // In per-stock mode current may be null; it is then left out of the list.
                if (current != null) list.Add(current);
            }
            else
            {
                var noteList = PluginHelps.StickyNoteManager.GetAllStickyNote();
                if (noteList != null)
                {
                    list.AddRange(noteList.Where(it=>(it.StickyNotes != null && it.StickyNotes.Any())||!string.IsNullOrEmpty(it.Title)));
                }
            }
            var noteNameList = await CreateStockNoteList(list);
            // LoadNotes can be re-entered while the name lookup is awaited; in per-stock mode a
            // call whose stock is no longer current returns without touching Notes.
            if (!GeneralSettings.IsGlobalMode && security != Security) return;
            // Rows are sorted ascending by parsed stamp; a stamp that fails to parse takes the
            // current time and so sorts after stamps in the past.
            Notes.Clear();
            if (noteNameList != null)
            {
                noteNameList = noteNameList.OrderBy(it => ParseTimeStamp(it)).ToList();
                Notes.AddRange(noteNameList);
            }


            // When nothing was loaded, a blank row is added so the panel always has an editable
            // note. This also happens in global mode when the store is empty.
            if (Notes.Count <= 0)
            {
                string securityName = string.Empty;
                var stickyNote = new SecurityStickyNote(security);
                // For a null or bad security no name is requested, so the blank row keeps an empty
                // name and the fresh SecurityStickyNote.
                if (!Core.Security.IsNullOrBad(security))
                {
                    var request = await GetSecurityName(new List<Core.Security>() { security });
                    // Same as above: in per-stock mode a call whose stock is no longer current
                    // returns without adding the placeholder.
                    if (!GeneralSettings.IsGlobalMode && security != Security) return;
                    // For a valid security the placeholder is tied to the store's existing entry
                    // when there is one; otherwise it keeps the fresh SecurityStickyNote built above.
                    stickyNote = PluginHelps.StickyNoteManager.GetStickyNote(security) ?? stickyNote;
                    securityName = request[security];
                }
                var item = new StockNoteItem()
                {
                    TimeStamp = DateTime.Now.ToString(TimeStampFormat, TimeStampCulture),
                    Content = string.Empty,
                    Title = string.Empty,
                    SecurityCode = Security,
                    SecurityName = securityName,
                    SecurityColor = Sdk.Helpers.GetSelfStockBrushColorKey(security),
                    IsVisible = true,
                    StickyNote = stickyNote
                };
                Notes.Add(item);
                // Marked unmodified after adding so a blank row alone does not make
                // HasModifiedNotes true; SaveNotes later removes it if it is still empty.
                item.IsModified = false;
            }
            // The header now matches the store, so the title flag is cleared; IsFirstLoaded turns
            // true after the first completed load.
            IsTitleModified = false;
            IsFirstLoaded = true;
        }
        /// <summary>
        /// Appends a blank row stamped now and already marked modified, tied to the store's entry
        /// for Security or to a new one. If it is saved while still empty, SaveNotes deletes it.
        /// </summary>
        public async void AddNewNoteToList()
        {
            // Also async void; a stock change during the name lookup ends the call without
            // adding a note.
            var security = Security;
            var request = await GetSecurityName(new List<Core.Security>() { Security });
            if (security != Security) return;
            var note = PluginHelps.StickyNoteManager.GetStickyNote(Security);
            var newItem = new StockNoteItem()
            {
                TimeStamp = DateTime.Now.ToString(TimeStampFormat, TimeStampCulture),
                Content = string.Empty,
                Title = string.Empty,
                SecurityCode = Security,
                SecurityName = request[Security],
                SecurityColor = Sdk.Helpers.GetSelfStockBrushColorKey(Security),
                IsVisible = true,
                IsModified = true,
                StickyNote = note ?? new SecurityStickyNote(Security)
            };
            Notes.Add(newItem);
            IsTitleModified = false;


        }

        /// <summary>
        /// Title is copied to every row of the security only when the first row's title differs.
        /// IsTitleModified is set even when there are no rows.
        /// </summary>
        public void UpdateTitle(Core.Security security)
        {
            var notes = Notes.Where(it => it.SecurityCode == security);
            var note = notes.FirstOrDefault();
            if(note!=null && note.Title!=Title)
            {
                foreach (var item in notes)
                {
                    item.Title = Title;
                    
                }
            }
            IsTitleModified = true;
        }

        /// <summary>
        /// Rows built by CreateStockNoteList for one security share one entry, so the first row's
        /// StickyNote stands for all of them. With no rows, a new entry carrying the current
        /// LabelColor is created. TitleVisible is turned on for a non-empty title but never turned
        /// off here.
        /// </summary>
        public void SaveTitle(Core.Security security)
        {
            if (Core.Security.IsNullOrBad(security)) return;
            var notes = Notes.Where(it => security == it.SecurityCode);
            SecurityStickyNote stickyNote = null;
            if (notes != null && notes.Any())
            {
                foreach (var item in notes)
                {
                    item.Title = Title;
                }
                stickyNote = notes.FirstOrDefault().StickyNote;
            }
            else
            {
                stickyNote = new SecurityStickyNote(security) { Title = Title, TitleColor = LabelColor };
            }

            IsTitleModified = false;
            stickyNote.Title = Title;
            if (!string.IsNullOrEmpty(Title))
            {
                stickyNote.TitleVisible = true;
            }
            PluginHelps.StickyNoteManager.SetStickyNoteTitles(new List<SecurityStickyNote>() { stickyNote }, true);
            OnStickNoteChanged?.Invoke(Security, new PropertyChangedEventArgs(nameof(Title)));
        }

        /// <summary>
        /// Each row of the security falls into one case. A visible, modified row with content is
        /// sent as a note and marked saved. A visible row with empty content is hidden and deleted.
        /// A hidden row is deleted. A visible, unmodified row with content is left alone. Example:
        /// an edited row "a", an untouched blank row and a hidden row give one new note, two
        /// deleted stamps and two rows removed.
        /// </summary>
        public void SaveNotes(Core.Security security)
        {
            if (Core.Security.IsNullOrBad(security)) return;
            var notes = Notes.Where(it => it.SecurityCode == security);
            List<StickyNote> newNotes = new List<StickyNote>();
            List<string> deletedNote = new List<string>();
            List<StockNoteItem> DeleteItems = new List<StockNoteItem>();

            foreach (var item in notes)
            {
                if (item.IsVisible)
                {
                    if (item.IsModified && !string.IsNullOrEmpty(item.Content))
                    {
                        newNotes.Add(new StickyNote() { TimeStamp = item.TimeStamp, Content = item.Content });
                        item.IsModified = false;
                    }
                    else if (string.IsNullOrEmpty(item.Content))
                    {
                        item.IsVisible = false;
                        item.IsModified = true;
                        DeleteItems.Add(item);
                        deletedNote.Add(item.TimeStamp);
                    }
                }
                else
                {
                    DeleteItems.Add(item);
                    deletedNote.Add(item.TimeStamp);
                }
            }
            // 删除已被移除的note
            foreach (var item in DeleteItems)
                Notes.Remove(item);

            // Deletions are passed by time stamp, then the store is saved and listeners are told
            // the notes changed.
            PluginHelps.StickyNoteManager.SetStickyNote(security, newNotes, deletedNote);
            PluginHelps.StickyNoteManager.Save();
            OnStickNoteChanged?.Invoke(Security, new PropertyChangedEventArgs(nameof(Weldalio.Context.SecurityStickyNote.StickyNotes)));

        }
        /// <summary>
        /// Returns false when the value is unchanged, which lets Title and LabelColor run their
        /// side effects only on real changes. Other methods pass propertyName explicitly when
        /// writing backing fields from outside the setter.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Note stamps are written by LoadNotes and AddNewNoteToList and read by ParseTimeStamp in
        /// this one format and culture.
        /// </summary>
        private const string TimeStampFormat = "yyyy年MM月dd日 tt HH:mm:ss";
        /// <summary>
        /// The zh-CN culture supplies the tt designator, so writing and parsing must use this same
        /// culture.
        /// </summary>
        private static CultureInfo TimeStampCulture => CultureInfo.GetCultureInfo("zh-CN");

        /// <summary>
        /// An exact parse in the shared format; a stamp that fails to parse falls back to the
        /// current time.
        /// </summary>
        internal static DateTime ParseTimeStamp(StockNoteItem it)
        {
            if (DateTime.TryParseExact(it.TimeStamp, TimeStampFormat, TimeStampCulture, DateTimeStyles.None, out var result))
            {
                return result;
            }
            return DateTime.Now;
        }
    }
}
