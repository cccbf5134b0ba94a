/*
 * Keeps per-account announcement state in an XML file under the application folder: the read flag,
 * the last popup day and the remind day. The constructor loads the file once, and every change
 * rewrites the whole file. Records are matched by ID with the first match winning, and each setter
 * adds a record for an ID not seen before. Days are stored with ToShortDateString and read back
 * with DateTime.TryParse, so an empty or unparseable value counts as never set.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Product.B2B
{
    public class AnnouncementRecordFileInfo
    {
        public List<AnnouncementRecord> Records { get; set; }
    }
    public class AnnouncementRecord
    {
        public int ID { get; set; }
        public bool IsRead { get; set; }
        /// <summary>
        /// Short date text written by SetPopupedToday; callers use only whether it parses and how
        /// it compares with today.
        /// </summary>
        public string PopupedDay { get; set; }
        /// <summary>
        /// Short date text written by SetRemindToday(true), or an empty string after
        /// SetRemindToday(false).
        /// </summary>
        public string RemindDay { get; set; }
    }
    class AnnouncementRecordManager
    {
        private string _filePath;
        private AnnouncementRecordFileInfo RecordInfos;
        /// <summary>
        /// Held only around the file write in SaveRecordInfos.
        /// </summary>
        private object _sync { get; } = new object();
        public AnnouncementRecordManager()
        {
            LoadRecordInfos();
        }

        private string FilePath
        {
            get
            {
                // The path is built once and cached. If reading the account throws, the exception
                // reaches the catch in LoadRecordInfos, _filePath stays null, and the next access
                // tries again.
                if (_filePath == null)
                {
                    var account = NewProtocol.CurrentToken.Info.Account;
                    // The folder is users, then the account name, then Announcement, under the
                    // executable's base directory, and it is created if missing.
                    var announcementUserFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", account, "Announcement");
                    if (!Directory.Exists(announcementUserFolder))
                    {
                        Directory.CreateDirectory(announcementUserFolder);
                    }
                    _filePath = Path.Combine(announcementUserFolder, "AnnouncementInfo.xml");
                }
                return _filePath;
            }
        }

        /// <summary>
        /// Non-null once LoadRecordInfos has run, which the constructor ensures.
        /// </summary>
        public List<AnnouncementRecord> Records => RecordInfos.Records;

         public void LoadRecordInfos()
        {
            // Loads at most once per instance; later calls keep the records already in memory.
            if(RecordInfos != null)
            {
                return;
            }
            try
            {
                if (File.Exists(FilePath))
                {
                    RecordInfos = Utility.Instance.DeserializeWithXML(typeof(AnnouncementRecordFileInfo), FilePath) as AnnouncementRecordFileInfo;
                }
                // A missing or empty file leaves empty records. If an exception is thrown,
                // empty records are used as well.
                if (RecordInfos == null)
                {
                    RecordInfos = new AnnouncementRecordFileInfo();
                }
                if (RecordInfos.Records == null)
                {
                    RecordInfos.Records = new List<AnnouncementRecord>();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("LoadRecordInfos Error " + ex.ToString(), true);
                // A failed load falls back to empty records in memory, and the file stays as it is
                // until the next save overwrites it.
                RecordInfos = new AnnouncementRecordFileInfo { Records = new List<AnnouncementRecord>() };
            }
        }
        void SaveRecordInfos()
        {
            lock (_sync)
            {
                // Writes the whole record set to FilePath on every change.
                Utility.Instance.SerializeWithXML(typeof(AnnouncementRecordFileInfo), RecordInfos, FilePath);
            }
        }
        public bool IsPopupedOnce(int id)
        {
            var record = Records.FirstOrDefault(it => it.ID == id);
            // Any parseable popup day counts, however old, so an OnlyOnce item is never shown
            // again after its first display.
            if (record != null && DateTime.TryParse(record.PopupedDay, out DateTime popupedDay))
            {
                return true;
            }
            return false;
        }
        public void SetPopupedToday(int id)
        {
            var record = Records.FirstOrDefault(it => it.ID == id);
            if (record == null)
            {
                record = new AnnouncementRecord();
                record.ID = id;
                Records.Add(record);
            }
            var today = DateTime.Now.Date;
            record.PopupedDay = today.ToShortDateString();
            SaveRecordInfos();
        }
        public bool IsPopupedToday(int id)
        {
            var record = Records.FirstOrDefault(it => it.ID == id);
            if (record != null && DateTime.TryParse(record.PopupedDay, out DateTime popupedDay))
            {
                var today = DateTime.Now.Date;
                // Today or any later day counts; a day recorded yesterday compares below today, so
                // the result is false.
                if (DateTime.Compare(popupedDay, today) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsRemindToday(int id)
        {
            var record = Records.FirstOrDefault(it => it.ID == id);
            if (record != null && DateTime.TryParse(record.RemindDay, out DateTime remindDay))
            {
                var today = DateTime.Now.Date;
                if (DateTime.Compare(remindDay, today) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        public void SetRemindToday(int id, bool isremind)
        {
            var record = Records.FirstOrDefault(it => it.ID == id);
            if (record == null)
            {
                record = new AnnouncementRecord();
                record.ID = id;
                Records.Add(record);
            }
            if (isremind)
            {
                var today = DateTime.Now.Date;
                record.RemindDay = today.ToShortDateString();
            }
            else
            {
                // An empty string fails TryParse, so IsRemindToday returns false straight away.
                record.RemindDay = string.Empty;
            }
            SaveRecordInfos();
        }

        public bool IsRead(int id)
        {
            var record = Records.FirstOrDefault(it => it.ID == id);
            if (record != null && record.IsRead)
            {
                return true;
            }
            return false;
        }
        public void SetIsRead(int id)
        {
            var record = Records.FirstOrDefault(it => it.ID == id);
            if (record == null)
            {
                record = new AnnouncementRecord();
                record.ID = id;
                Records.Add(record);
            }
            // Saves only when the flag actually changes, so reading the same item again does not
            // rewrite the file.
            if (!record.IsRead)
            {
                record.IsRead = true;
                SaveRecordInfos();
            }
        }
    }
}
