using System;
using System.IO;
using System.Linq;
using Weldalio.Sdk;
using Weldalio.Sdk.WebIntegration;

namespace Product.B2B.NormeVik
{
    /// <summary>
    /// The edition's notice (the title bars of NormeVik, LantaZo and EvriZo show it): the page of
    /// the passport's NoticeSpecial entry. At start it shows once a day: the day it showed is kept
    /// in the user's records with no more reminding that day; from the menu it always shows. With
    /// no notice page in the passport nothing shows.
    /// </summary>
    public class NormeVikNotice : INoticeSpecial
    {
        private readonly NoticeSpecialReader<NormeVikNoticeInfoItem> _records;

        public NormeVikNotice()
            : this(Path.Combine(NewProtocol.AppdataPath, "NormeVikNotice.xml"))
        {
        }

        public NormeVikNotice(string records_path)
        {
            _records = new NoticeSpecialReader<NormeVikNoticeInfoItem>() { FilePath = records_path };
        }

        private static string NoticeUrl => PassportParser.Current.NoticeSpecial?.WebURL;

        public void StartShowNoticeWindow()
        {
            if (!string.IsNullOrWhiteSpace(NoticeUrl) && TakeDue(DateTime.Today))
            {
                ShowNoticeWindow();
            }
        }

        public void ClickShowNoticeWindow()
        {
            if (!string.IsNullOrWhiteSpace(NoticeUrl))
            {
                ShowNoticeWindow();
            }
        }

        /// <summary>
        /// Whether the start-up notice is due on the day: it is, unless that day is recorded with
        /// no reminding. A due day is recorded so, and saved.
        /// </summary>
        public bool TakeDue(DateTime day)
        {
            var record = _records.Datas.FirstOrDefault(item => item.Date.Date == day.Date);
            if (record != null && !record.Remind)
            {
                return false;
            }
            if (record == null)
            {
                _records.Datas.Add(record = new NormeVikNoticeInfoItem() { Date = day.Date });
            }
            record.Remind = false;
            _records.SaveDatas();
            return true;
        }

        private void ShowNoticeWindow()
        {
            Utility.Instance.ShowNormalCefPopupWindow(NoticeUrl, CefWinformBrowser.DefaultType);
        }
    }
}
