/*
 * Relays per-security sticky notes to StickyNotesXml, scoped to the current user account and keyed
 * by security.ToString(). StickyNoteChanged carries the affected securities. It is raised either
 * from StickyNotesXml.SecurityNoteChanged, whose string keys are parsed back with
 * Security.FromString, or directly after the setters here. Writes can wait in StickyNotesXml until
 * updateNow or Save calls UpdateWaitFiles.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Util;

using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Weldalio.Context
{
    internal class StickyNoteManager : Singleton<StickyNoteManager>, IStickyNoteManager
    {
        public StickyNoteManager()
        {
            // Attached once in the constructor; every key in the list is converted back to a
            // Security before handlers see it.
            StickyNotesXml.SecurityNoteChanged += (List<string> securieties) =>
            {
                StickyNoteChanged?.Invoke(securieties.Select(p => Security.FromString(p)).ToList());
            };
        }

        public void ShowStickyWindow(Security security, string titleKey, Window owner)
        {
            WeldalioMarkHelper.ShowStickyWindow(security, titleKey, owner);
        }

        public event System.Action<IReadOnlyList<Security>> StickyNoteChanged;

        public bool StickyNoteExist(Security security)
        {
            return StickyNotesXml.IsNotesExist(UserName, security.ToString());
        }

        public IReadOnlyList<SecurityStickyNote> GetAllStickyNote()
        {
            return StickyNotesXml.QuerySecurityContents(UserName);
        }

        public SecurityStickyNote GetStickyNote(Security security)
        {
            return StickyNotesXml.QuerySecurityContents(UserName, security.ToString());
        }

        public void SetStickyNote(Security security, IReadOnlyList<StickyNote> toAdd, IReadOnlyList<string> toDelete)
        {
            // A null or bad security is ignored silently, with no write and no event.
            if (Security.IsNullOrBad(security))
            {
                return;
            }

            StickyNotesXml.SetStickyNote(UserName, security.ToString(), toAdd, toDelete);

            StickyNoteChanged?.Invoke(new List<Security> { security });
        }

        public void SetStickyNoteTitle(Security security, string title, bool visiable, bool updateNow = false)
        {
            if (Security.IsNullOrBad(security))
            {
                return;
            }

            // The single-title setter passes an empty string as the color, whereas
            // SetStickyNoteTitles passes each item's TitleColor.
            StickyNotesXml.SetStickyNoteTitle(UserName, security.ToString(), title, visiable, "");

            // Here the optional flush happens before the event; SetStickyNoteTitles raises the
            // event first and flushes afterwards.
            if (updateNow)
            {
                StickyNotesXml.UpdateWaitFiles();
            }

            StickyNoteChanged?.Invoke(new List<Security> { security });
        }

        public void SetStickyNoteTitles(IReadOnlyList<SecurityStickyNote> securityStickyNote, bool updateNow = false)
        {
            if (securityStickyNote is null || securityStickyNote.Count == 0)
            {
                return;
            }

            foreach (var item in securityStickyNote)
            {
                // Invalid securities are skipped for writing but still appear in the event's list
                // below.
                if (!Security.IsNullOrBad(item.Security))
                {
                    StickyNotesXml.SetStickyNoteTitle(UserName, item.Security.ToString(), item.Title, item.TitleVisible, item.TitleColor);
                }
            }

            StickyNoteChanged?.Invoke(securityStickyNote.Select(x => x.Security).ToList());

            if (updateNow)
            {
                StickyNotesXml.UpdateWaitFiles();
            }
        }

        public void Save()
        {
            StickyNotesXml.UpdateWaitFiles();
        }

        /// <summary>
        /// Read on every call, so a change of account applies to the next operation.
        /// </summary>
        private string UserName => UserGeneratedContentHelper.UserAccount;

        public bool SyncEnabled => Helpers.GetSpecialConfig(Functions.PC_StickNoteSync, true);
    }
}
