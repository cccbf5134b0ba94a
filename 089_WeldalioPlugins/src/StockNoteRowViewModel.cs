/*
 * Presents one note entry of a stock as a bindable row. Owner is the stock note and Item is the
 * entry within it; display properties read straight through to them. Weak
 * PropertyChangedEventManager subscriptions re-raise the matching row property when Owner's Name,
 * CodeBrushkey or TitleBrushkey changes, or when Item's Content changes. Editing Content writes
 * into Item and calls the changed callback with Owner. ActivateCommand hands the row to the
 * activated callback, and RequestFocus raises IsFocusRequested for the view.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Weldalio.Context;
using Weldalio.Sdk;

namespace Weldalio.Plugins
{
    public sealed class StockNoteRowViewModel : ViewModeBase
    {
        private readonly Action<StockNote> _changed;
        private bool _isFocusRequested;

        internal StockNote Owner { get; }
        internal NoteItem Item { get; }

        public string Time => Item.TimeStamp;
        public string SecurityName => Owner.Name;
        /// <summary>
        /// Recomputed on each read from the owner and its parsed market code, so it needs a change
        /// notification rather than a stored value.
        /// </summary>
        public string CodeBrushKey =>
            StockNoteExtension.GetCodeBrushKey(Owner, Weldalio.Core.Security.FromString(Owner.MarketCode));
        public string TitleBrushkey => Owner.TitleBrushkey;

        public ICommand ActivateCommand { get; }

        public bool IsFocusRequested
        {
            get => _isFocusRequested;
            set
            {
                // Equal values return early, so calling RequestFocus again while the flag is still
                // true raises no notification.
                if (_isFocusRequested == value) return;
                _isFocusRequested = value;
                OnPropertyChanged("IsFocusRequested");
            }
        }

        public string Content
        {
            get => Item.Content;
            set
            {
                // The changed callback fires only for a real change. The notification is raised
                // even for an equal value, which lets bindings re-read the stored text.
                if (Item.Content != value)
                {
                    Item.Content = value;
                    _changed(Owner);
                }
                OnPropertyChanged("Content");
            }
        }

        public StockNoteRowViewModel(StockNote note, NoteItem node, Action<StockNote> changed,
            Action<StockNoteRowViewModel> activated)
        {
            Owner = note;
            Item = node;
            _changed = changed;
            // The activated callback may be null, in which case the command does nothing.
            ActivateCommand = new DelegateCommand(_ => activated?.Invoke(this));

            // Weak subscriptions mean the note and the entry do not keep this row alive through
            // these handlers.
            PropertyChangedEventManager.AddHandler(Owner, Owner_PropertyChanged, "Name");
            PropertyChangedEventManager.AddHandler(Owner, Owner_PropertyChanged, "CodeBrushkey");
            PropertyChangedEventManager.AddHandler(Owner, Owner_PropertyChanged, "TitleBrushkey");
            PropertyChangedEventManager.AddHandler(Item, Owner_PropertyChanged, "Content");
        }

        private void Owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Source names are mapped to row names. The owner's "CodeBrushkey" becomes the row's
            // "CodeBrushKey", and "Name" becomes "SecurityName".
            switch (e.PropertyName)
            {
                case "Name":
                    OnPropertyChanged("SecurityName");
                    break;
                case "CodeBrushkey":
                    OnPropertyChanged("CodeBrushKey");
                    break;
                case "TitleBrushkey":
                    OnPropertyChanged("TitleBrushkey");
                    break;
                case "Content":
                    OnPropertyChanged("Content");
                    break;
            }
        }

        public void RequestFocus()
        {
            IsFocusRequested = true;
        }
    }
}
