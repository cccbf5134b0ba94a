/*
 * Manages Claw entries and the pages that hold them. Callers can read all or the default entries,
 * read entry tab collections by unique id or entry name, and read the expand state. Pages and
 * items can be added, removed and moved between pages. Temporary and preview items are tracked by
 * artifact id. Save persists the state, optionally for one control name, and RestoreDefault
 * reverts it.
 */
using System.Collections.Generic;

namespace Weldalio.Context
{
    public interface IClawEntry: IWeldalioInterface
    {
        string ClawEntryPrefix { get; }
        List<EntryNode> GetAllEntries();
        List<EntryNode> GetDefaultEntries();
        DragTabItemCollection GetDefaultEntryConfig(string uniqueId);

        bool IsFavoritePage(string artifactId);
        void RemoveCustomPage(string pageUnique);
        void AddCustomPage(string pageUnique, string pageName);
        void AdjustItemPage(DragTabItemDataModel model, string fromPage, string toPage);
        void GoToPage(string pageName, string artifactId);
        void SaveLumiItem(string artifactId, string fromPage, string toPage, nint intPtr, string title);
        void SetClawEntryCollection(string entry, DragTabItemCollection entryCollection, string pageName = "");

        

        void SetAllEntries(IEnumerable<EntryNode> entries);
        

        DragTabItemCollection  GetEntryCollectionByEntryName(string entry);

        Dictionary<string,bool> GetExpandEntry();

        string GetClawPage(string artifactId);

        /// <summary>
        /// Temporary and preview items each have an add and a matching remove, both keyed by
        /// artifact id.
        /// </summary>
        void AddTempClaw(string artifactId, string title, nint handle);

        void AddPreviewClaw(string artifactId, string pageName);

        void RemovePreviewClaw(string artifactId);

        void RemoveTempClaw(string artifactId);

        void Save();

        void Save(string controlName);

        void RestoreDefault();
    }
}
