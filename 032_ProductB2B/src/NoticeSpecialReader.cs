/*
 * Keeps a list of T stored as an XML file. The Datas getter loads the file once and caches the
 * list, callers change that same list, and SaveDatas writes it back to FilePath. A small item type
 * records a date and a remind flag.
 */
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.IO;

namespace Product.B2B
{
    public class NoticeSpecialReader<T>
    {
        private List<T> _datas;

        public string FilePath { get; set; }

        /// <summary>
        /// Once _datas is set it is returned as is, so a FilePath changed after the first read is
        /// never loaded. A missing path or file, a null result or any exception gives an empty
        /// list.
        /// </summary>
        public List<T> Datas
        {
            get
            {
                try
                {
                    if (_datas != null)
                    {
                        return _datas;
                    }
                    if (!string.IsNullOrEmpty(FilePath) && File.Exists(FilePath))
                    {
                        _datas = Utility.Instance.DeserializeWithXML(typeof(List<T>), FilePath) as List<T>;
                    }
                    if (_datas == null)
                    {
                        _datas = new List<T>();
                    }
                }
                catch (Exception e)
                {
                    _datas = new List<T>();
                    Logger.Error("NoticeSpecialReader Datas Error " + e.ToString(), true);
                }
                return _datas;
            }
        }

        /// <summary>
        /// Does nothing without a FilePath, creates the target directory when it is missing, and
        /// logs errors instead of throwing; reading Datas here loads the file first if nothing was
        /// cached.
        /// </summary>
        public void SaveDatas()
        {
            try
            {
                if (string.IsNullOrEmpty(FilePath))
                {
                    return;
                }
                var fi = new FileInfo(FilePath);
                var dir = fi.Directory.FullName;
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                Utility.Instance.SerializeWithXML(typeof(List<T>), Datas, FilePath);
            }
            catch (Exception e)
            {
                Logger.Error("NoticeSpecialReader Datas Error " + e.ToString(), true);
            }
        }
    }

    public class NormeVikNoticeInfoItem
    {
        /// <summary>
        /// 日期
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// 是否提醒
        /// </summary>
        public bool Remind { get; set; }
    }
}
