/*
 * Detects three locally installed stock clients and reads each one's watch list and user name from
 * its files into public fields for a caller to show. getProducts runs ShowDFCF, ShowBRITEZA and
 * ShowDZH in that order; each probe picks an install folder from a list of candidate paths, tests
 * for the client's executable, then reads its files and sets an IsHave flag that tells whether the
 * other fields were filled. ShowDFCF hands each watch list string to findDFCF_Count and reads
 * DFCF_SecurityCount right after, so the two share that property as their channel. The DFCF
 * collections and the DZH lists are added to and never cleared, so probing again on one instance
 * builds on earlier results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Text.RegularExpressions;
using Weldalio.Context;
using System.IO;
using Weldalio.Core;

namespace Weldalio.Widgets
{
    public class FindProducts : INotifyPropertyChanged
    {
        private Int32 dFCF_SECurityCount;
        /// <summary>
        /// Used as the install folder when no entry of DFCF_PathList holds mainfree.exe; it starts
        /// as the first list entry.
        /// </summary>
        public string DFCFDefaultPath = @"D:\eastmoney\swc8";
        /// <summary>
        /// Appended at the same points as DFCF_UsersList, one entry per processed watch list file,
        /// so equal indexes belong together.
        /// </summary>
        public List<int> DFCF_SecurityCountList = new List<int>();
        public string DFCF_ProductName = "东方财富客户端";
        /// <summary>
        /// Maps a user's display name to the text after 自选股= in that user's watch list file.
        /// </summary>
        public Dictionary<string, string> DFCF_UserAndSecurityList = new Dictionary<string, string>();

        public string BRITEZADefaultPath = @"C:\new_briteza";
        public string DZHDefaultPath = @"";
        public string BRITEZA_ProductName = "通达信客户端";
        public string DZH_ProductName = "大智慧365";
        /// <summary>
        /// Maps uid to display name; the guest entry is added first, logged-in uids found in the
        /// log after it.
        /// </summary>
        public Dictionary<string, string> DFCF_UsersDic = new Dictionary<string, string>();
        /// <summary>
        /// Keyed by display name, not uid, so two uids sharing a name keep only the later count.
        /// </summary>
        public Dictionary<string, int> DFCF_UserAndCounts = new Dictionary<string, int>();


        /// <summary>
        /// Each entry is a copy of DFCF_UsersDic taken when a watch list was read, so later entries
        /// include all earlier users.
        /// </summary>
        public List<Dictionary<string, string>> DFCF_UsersList = new List<Dictionary<string, string>>();
        /// <summary>
        /// Searched in this order; the first folder holding mainfree.exe wins.
        /// </summary>
        public List<string> DFCF_PathList = new List<string>() { @"D:\eastmoney\swc8", @"C:\eastmoney\swc8",
            @"C:\eastmoney",@"D:\eastmoney", @"C:\Program Files\eastmoney",@"C:\Program Files\eastmoney\swc8", @"C:\Program Files (x86)\eastmoney",
            @"C:\Program Files (x86)\eastmoney\swc8",
            @"E:\eastmoney\swc8",@"E:\eastmoney"};

        /// <summary>
        /// Search order for BritezaW.exe; the first folder that opens wins.
        /// </summary>
        public List<string> BRITEZA_PathList = new List<string>() { @"C:\new_briteza", @"C:\briteza", @"D:\new_briteza",
        @"D:\briteza",@"C:\Program Files (x86)\new_briteza", @"C:\Program Files (x86)\briteza", @"C:\Program Files\new_briteza",@"E:\new_briteza",@"E:\briteza"};

        /// <summary>
        /// ShowDZH appends its three candidate folders here on every call.
        /// </summary>
        public List<string> DZH_PathList = new List<string>();
        public List<string> DZH_CodeList = new List<string>();

        /// <summary>
        /// 东方财富自选股数量
        /// </summary>
        public int DFCF_SecurityCount
        {
            get { return dFCF_SECurityCount; }
            set
            {
                // PropertyChanged fires on every set, even when the value is unchanged.
                dFCF_SECurityCount = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(DFCF_SecurityCount)));
                }
            }
        }



        /// <summary>
        /// Raised only by DFCF_SecurityCount; the other properties give no notice.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 东方财富在本地的数据集合
        /// </summary>
        public int BRITEZA_SecurityCount { get; set; }
        public string DFCF_UID { get; set; }
        public string DFCF_Uname { get; set; }
        public string DFCF_StringLog { get; set; }
        public string DFCF_InptString { get; set; }
        public string DFCF_TempString { get; set; }
        public bool IsHaveDFCF { get; set; }
        public bool IsHaveDZH { get; set; }



        /// <summary>
        /// 通达信在本地的数据集合
        /// </summary>
        public List<string> TDXcodeList { get; set; }
        public string BRITEZA_Uname { get; set; }
        public string BRITEZA_InptSTring { get; set; }
        public bool IsHaveBRITEZA { get; set; }

        /// <summary>
        /// The lines of ZXG.blk as returned by File.ReadLines; ShowBRITEZA turns them into
        /// TDXcodeList.
        /// </summary>
        public IEnumerable<string> BRITEZA_ZKG_Block { get; set; }
        public string DZH_CodeStr { get; set; }

        public string DZH_UserName { get; set; }
        public int DZH_SecuritiesCount { get; set; }


        public string inputForTDXuserName { get; set; }
        /// <summary>
        /// Set by the folder search in ShowBRITEZA: true when a folder held BritezaW.exe, false
        /// when every attempt failed.
        /// </summary>
        public bool IsHaveBRITEZAPath { get; set; }




        /// <summary>
        /// 探测东方财富是否存在
        /// </summary>
        public void ShowDFCF()
        {
            // Order matters: pick the folder, test the executable, read the sync log, handle the
            // guest watch list, then each logged-in user found in the log. If the log cannot be
            // read, IsHaveDFCF is cleared and nothing else is gathered.
            if (DFCF_PathList == null)
            {
                return;
            }
            // If no folder matches, DFCFDefaultPath keeps the value it had, which is the first
            // list entry on a new instance.
            foreach (string path in DFCF_PathList)
            {
                if (File.Exists(path + @"\mainfree.exe"))
                {
                    DFCFDefaultPath = path;
                    break;
                }
            }

            try
            {
                // Opening the executable for reading is the presence test; any exception, such as
                // a missing file or denied access, clears IsHaveDFCF.
                using (FileStream fsIsHaveDFCF = File.Open(DFCFDefaultPath + @"\mainfree.exe", FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    if (fsIsHaveDFCF != null)
                    {
                        IsHaveDFCF = true;
                    }
                }
            }
            catch (Exception e)
            {
                IsHaveDFCF = false;
            }

            if (IsHaveDFCF == true)
            {
                try
                {
                    // FileShare.ReadWrite lets the log open while the client still writes to it;
                    // the bytes are decoded with Encoding.Default.
                    using (FileStream fsDFCF = new FileStream(DFCFDefaultPath + @"\SelfStockOper.log", FileMode.Open, FileAccess.Read,
                                       FileShare.ReadWrite))
                    {
                        byte[] b = new byte[fsDFCF.Length];
                        int r = fsDFCF.Read(b, 0, b.Length);
                        string s = Encoding.Default.GetString(b, 0, r);
                        DFCF_StringLog = s;

                    }
                }
                catch (Exception e)
                {
                    IsHaveDFCF = false;
                    return;
                }
                string inputForDFCFsecuritylog = DFCF_StringLog;
                // Because . stops at a newline, each match lies within one log line, from the sync
                // marker to the last bTimeFunc=0 on that line.
                string _pattern = "begin sync down self stock,.*bTimeFunc=0";
                // The guest watch list is read whenever its file exists, whatever the log holds;
                // it is decoded as UTF-16 (Encoding.Unicode).
                if (File.Exists(DFCFDefaultPath + @"\config\User\guest\StockwayStock.ini"))
                {
                    DFCF_UID = "guest";
                    DFCF_Uname = "游客";
                    // Add throws when ShowDFCF runs twice on the same instance, since guest is
                    // already a key; getProducts swallows that, keeps what the first run read and
                    // goes on with the other clients.
                    DFCF_UsersDic.Add(DFCF_UID, DFCF_Uname);
                    using (FileStream fsDFCF2 = new FileStream(DFCFDefaultPath + @"\config\User\guest\StockwayStock.ini", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        byte[] bArray = new byte[fsDFCF2.Length];
                        int r = fsDFCF2.Read(bArray, 0, bArray.Length);
                        string s = Encoding.Unicode.GetString(bArray, 0, r);
                        // When several lines match, the last one wins; Substring(4) drops the four
                        // characters 自选股=. With no match, DFCF_TempString keeps its earlier value,
                        // null on a new instance, and findDFCF_Count then leaves the count as it
                        // was.
                        foreach (Match match in Regex.Matches(s, @"自选股=.*"))
                        {
                            string temp = match.Value.Substring(4);
                            DFCF_TempString = temp;
                        }
                        DFCF_InptString = DFCF_TempString;
                    }
                    findDFCF_Count(DFCF_InptString);
                    // Guest entries use the display name 游客 as key, so a logged-in user with that
                    // name replaces them below.
                    DFCF_UserAndCounts.Add(DFCF_Uname, DFCF_SecurityCount);
                    DFCF_UserAndSecurityList.Add(DFCF_Uname, DFCF_InptString);
                    DFCF_SecurityCountList.Add(DFCF_SecurityCount);
                    DFCF_UsersList.Add(new Dictionary<string, string>(DFCF_UsersDic));
                }
                // Matches of 65 characters or fewer are skipped; from the rest the uid and user
                // name are cut out. If a pattern finds nothing, DFCF_UID or DFCF_Uname keeps its
                // earlier value.
                foreach (Match matchUser in Regex.Matches(inputForDFCFsecuritylog, _pattern))
                {
                    string tempStr = matchUser.Value;
                    if (tempStr.Length > 65)
                    {
                        // Greedy match up to the last ",user" on the line: "uid:123,user:abc,"
                        // yields "uid:123,user" and then "123".
                        foreach (Match matchUser_1 in Regex.Matches(tempStr, @"uid:.*\,user"))
                        {
                            string str = matchUser_1.Value.Replace("uid:", "").Replace(",user", "");
                            DFCF_UID = str;
                        }
                        // Greedy up to the last comma, and every comma is then removed:
                        // "user:abc," gives "abc".
                        foreach (Match matchUser_2 in Regex.Matches(tempStr, @"user:.*\,"))
                        {
                            string str1 = matchUser_2.Value.Replace("user:", "").Replace(",", "");
                            DFCF_Uname = str1;

                        }
                        string temp1 = "";
                        // Remove then Add overwrites, so a uid seen on several lines keeps the
                        // last name.
                        if (DFCF_UsersDic.TryGetValue(DFCF_UID, out temp1))
                        {
                            DFCF_UsersDic.Remove(DFCF_UID);
                        }
                        DFCF_UsersDic.Add(DFCF_UID, DFCF_Uname);




                        // A logged-in uid without a watch list file is skipped.
                        if (!File.Exists(DFCFDefaultPath + @"\config\User\" + DFCF_UID + @"\StockwayStock.ini"))
                        {
                            continue;
                        }
                        // Opened with FileShare.Read, unlike the guest file, and with no try
                        // around it, so an open or read failure ends ShowDFCF with what was
                        // gathered so far.
                        FileStream fsDFCF2 = File.Open(
                            DFCFDefaultPath + @"\config\User\" + DFCF_UID + @"\StockwayStock.ini", FileMode.Open, FileAccess.Read, FileShare.Read);
                        byte[] bArray = new byte[fsDFCF2.Length];
                        int r = fsDFCF2.Read(bArray, 0, bArray.Length);
                        string s = Encoding.Unicode.GetString(bArray, 0, r);
                        // DFCF_TempString stays empty when this file has no watch list line.
                        DFCF_TempString = "";
                        foreach (Match match1 in Regex.Matches(s, @"自选股=.*"))
                        {
                            string temp = match1.Value.Substring(4);
                            DFCF_TempString = temp;
                        }
                        DFCF_InptString = DFCF_TempString;
                        // findDFCF_Count stores its result in DFCF_SecurityCount, which the next
                        // lines read.
                        findDFCF_Count(DFCF_InptString);

                        int temp2 = 0;
                        // The name-keyed maps are overwritten, but DFCF_SecurityCountList and
                        // DFCF_UsersList get a new entry for each matching log line, so a user who
                        // synced twice appears twice there.
                        if (DFCF_UserAndCounts.TryGetValue(DFCF_Uname, out temp2))
                        {
                            DFCF_UserAndCounts.Remove(DFCF_Uname);
                        }
                        DFCF_UserAndCounts.Add(DFCF_Uname, DFCF_SecurityCount);
                        string temp4 = "";
                        if (DFCF_UserAndSecurityList.TryGetValue(DFCF_Uname, out temp4))
                        {
                            DFCF_UserAndSecurityList.Remove(DFCF_Uname);
                        }
                        DFCF_UserAndSecurityList.Add(DFCF_Uname, DFCF_InptString);


                        DFCF_SecurityCountList.Add(DFCF_SecurityCount);
                        // Each entry of DFCF_UsersList is a copy of the users known at that point.
                        DFCF_UsersList.Add(new Dictionary<string, string>(DFCF_UsersDic));
                        fsDFCF2.Dispose();

                    }
                }
            }
        }



        /// <summary>
        /// 选择产品前先进入这个方法选择一个默认的产品
        /// </summary>
        public void setDefaultProduct()
        {

        }

        /// <summary>
        /// 探测通达信是否存在
        /// </summary>
        public void ShowBRITEZA()
        {
            // Same flow as ShowDFCF: find the folder, test BritezaW.exe, then read the ZXG.blk
            // watch list and the user name from usercomm.ini; a failed read clears IsHaveBRITEZA.
            if (BRITEZA_PathList == null)
            {
                return;
            }
            // As in ShowDFCF, scanning stops at the first folder holding BritezaW.exe.
            foreach (string path in BRITEZA_PathList)
            {
                try
                {
                    using (FileStream BRITEZABritezaW = File.Open(path + @"\BritezaW.exe", FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        if (BRITEZABritezaW != null)
                        {
                            IsHaveBRITEZAPath = true;
                            BRITEZADefaultPath = path;
                            break;

                        }
                    }
                }
                catch (Exception e)
                {
                    IsHaveBRITEZAPath = false;
                }
            }

            try
            {
                // When no folder matched, this re-tests BRITEZADefaultPath as it stood, the first
                // list entry on a new instance.
                using (FileStream BRITEZABritezaW = File.Open(BRITEZADefaultPath + @"\BritezaW.exe", FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    if (BRITEZABritezaW != null)
                    {
                        IsHaveBRITEZA = true;
                    }

                }
            }
            catch (Exception e)
            {
                IsHaveBRITEZA = false;
            }

            if (IsHaveBRITEZA == true)
            {
                try
                {
                    using (FileStream fsBRITEZA = new FileStream(BRITEZADefaultPath + @"\T0002\blocknew\ZXG.blk", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        byte[] b = new byte[fsBRITEZA.Length];
                        int r = fsBRITEZA.Read(b, 0, b.Length);
                        string s = Encoding.Unicode.GetString(b, 0, r);

                    }
                }
                catch (Exception e)
                {
                    IsHaveBRITEZA = false;
                }

                try
                {
                    IEnumerable<string> ret = File.ReadLines(BRITEZADefaultPath + @"\T0002\blocknew\ZXG.blk");
                    BRITEZA_ZKG_Block = ret;

                }
                catch (Exception e)
                {
                    IsHaveBRITEZA = false;
                }
                if (IsHaveBRITEZA)
                {
                    if (BRITEZA_ZKG_Block == null)
                    {
                        return;
                    }
                    else
                    {
                        // Each nonempty line loses its first character, so "1600000" becomes
                        // "600000"; BRITEZA_SecurityCount is the number of nonempty lines, and
                        // TDXcodeList is rebuilt on every successful read.
                        var codeList_1 = BRITEZA_ZKG_Block.ToList();
                        TDXcodeList = new List<string>();
                        foreach (String c in codeList_1)
                        {
                            if (c != "")
                            {
                                string cc = c.Substring(1);

                                TDXcodeList.Add(cc);

                            }

                        }
                        BRITEZA_SecurityCount = TDXcodeList.Count;

                    }
                }
                try
                {
                    using (FileStream fsBRITEZAUser = new FileStream(BRITEZADefaultPath + @"//T0002//usercomm.ini",
                        FileMode.Open, FileAccess.Read,
                        FileShare.ReadWrite))
                    {
                        byte[] b = new byte[fsBRITEZAUser.Length];
                        int r = fsBRITEZAUser.Read(b, 0, b.Length);
                        string s = Encoding.UTF8.GetString(b, 0, r);
                        inputForTDXuserName = s;

                    }
                }
                catch (Exception e)
                {
                    // A missing usercomm.ini clears IsHaveBRITEZA even though the watch list was
                    // read, so callers treat the whole client as absent while TDXcodeList stays
                    // filled.
                    IsHaveBRITEZA = false;
                }


                if (IsHaveBRITEZA)
                {
                    // \w+ ends the name at the first character outside letters, digits and
                    // underscore; the last UserName= line wins, and with none the name stays as
                    // before (null on a new instance) and then becomes 游客.
                    string pattern = @"UserName=\w+";
                    foreach (Match match in Regex.Matches(inputForTDXuserName, pattern))
                    {
                        BRITEZA_Uname = match.Value.Replace("UserName=", "");
                    }
                    if (BRITEZA_Uname == "" || BRITEZA_Uname == "\r\n" || BRITEZA_Uname == null)
                    {
                        BRITEZA_Uname = "游客";
                    }
                }

            }
        }
        /// <summary>
        /// 探测大智慧是否存在
        /// </summary>
        public void ShowDZH()
        {
            // These three folders are appended on each call, so calling ShowDZH again makes the
            // list longer and searches the same folders again.
            String cpath = @"C:\dzh365";
            String dpath = @"D:\dzh365";
            String epath = @"E:\dzh365";
            DZH_PathList.Add(cpath);
            DZH_PathList.Add(dpath);
            DZH_PathList.Add(epath);
            if (DZH_PathList == null)
            {
                return;
            }
            // Unlike the other probes this loop does not stop at a hit: the last folder holding
            // dzh2.exe wins, and IsHaveDZH is left from the last folder tried.
            foreach (string path in DZH_PathList)
            {
                try
                {
                    using (FileStream DZHBritezaW = File.Open(path + @"\dzh2.exe", FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        if (DZHBritezaW != null)
                        {
                            IsHaveDZH = true;
                            DZHDefaultPath = path;

                        }
                    }
                }
                catch (Exception e)
                {
                    IsHaveDZH = false;
                }
            }

            try
            {
                // Re-tests the chosen folder, which settles IsHaveDZH after the loop.
                using (FileStream DZHBritezaW = File.Open(DZHDefaultPath + @"\dzh2.exe", FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    if (DZHBritezaW != null)
                    {
                        IsHaveDZH = true;
                    }

                }
            }
            catch (Exception e)
            {
                IsHaveDZH = false;
            }



            if (IsHaveDZH == true)
            {
                try
                {
                    using (FileStream fsDZH = new FileStream(DZHDefaultPath + @"\USERDATA\block\自选股.BLK", FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        byte[] b = new byte[fsDZH.Length];
                        int r = fsDZH.Read(b, 0, b.Length);
                        // Decoded as ASCII, so bytes above 127 become '?' and split tokens; only
                        // word tokens longer than three characters are kept.
                        string s = Encoding.ASCII.GetString(b, 0, r);
                        foreach (Match match in Regex.Matches(s, @"\w+"))
                        {
                            if (match.Value.Length > 3)
                            {
                                DZH_CodeList.Add(match.Value);
                            }
                        }
                        // The first kept token loses two leading characters and each later one
                        // four: tokens ABCDEFGH and IJKLMNOP become CDEFGH and MNOP.
                        for (int i = 0; i < DZH_CodeList.Count; i++)
                        {
                            DZH_CodeList[i] = i == 0 ? DZH_CodeList[i].Substring(2) : DZH_CodeList[i].Substring(4);
                        }
                        DZH_SecuritiesCount = DZH_CodeList.Count;
                        // An empty watch list counts as the client being absent.
                        if (DZH_SecuritiesCount == 0)
                        {
                            IsHaveDZH = false;
                        }
                    }
                }
                catch (Exception e)
                {
                    IsHaveDZH = false;
                }
                try
                {
                    if (IsHaveDZH)
                    {
                        // The user name is read only while the client still counts as present.
                        using (FileStream fsDZH_user = new FileStream(DZHDefaultPath + @"\drvuser\mainstation.ini", FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            byte[] b = new byte[fsDZH_user.Length];
                            int r = fsDZH_user.Read(b, 0, b.Length);
                            string s = Encoding.UTF8.GetString(b, 0, r);
                            foreach (Match match in Regex.Matches(s, @"username=.*"))
                            {
                                // Substring(9) drops "username="; since . matches \r, the line's
                                // trailing \r is kept and then removed. A blank name marks the
                                // client absent and returns; with no username= line IsHaveDZH
                                // stays true and DZH_UserName keeps its earlier value.
                                DZH_UserName = match.Value.Substring(9);
                                if (DZH_UserName.Contains("\r"))
                                {
                                    DZH_UserName = DZH_UserName.Replace("\r", "");
                                }
                                if (DZH_UserName == "" || DZH_UserName == "\r\n" || DZH_UserName == " " || DZH_UserName == "\r")
                                {
                                    IsHaveDZH = false;
                                    return;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    IsHaveDZH = false;
                }
            }

        }


        /// <summary>
        /// 统计东方财富自选股的数量
        /// </summary>
        /// <param name="str"></param>
        public void findDFCF_Count(string str)
        {
            // A null input leaves DFCF_SecurityCount unchanged and raises no PropertyChanged.
            if (str != null)
            {
                // Counts runs of word characters followed by a comma, so a last code without a
                // trailing comma is not counted: "300715,300189," gives 2, "300715,300189" gives
                // 1.
                string pattern = @"\w+\,";
                List<string> tempCodeList = new List<string>();
                foreach (Match match in Regex.Matches(str, pattern))
                {
                    List<string> stringOutList = match.Value.Split(',').ToList(); ;
                    tempCodeList.Add(stringOutList[0]);
                }
                DFCF_SecurityCount = tempCodeList.Count;

            }
        }





        /// <summary>
        /// 探测所有支持的产品
        /// </summary>
        public void getProducts()
        {
            // Probes the clients in order; an exception in one does not stop the others. A failed
            // BRITEZA or DZH probe marks that client as absent; DFCF keeps what it read.
            try
            {

                ShowDFCF();

            }
            catch (Exception e)
            {

            }
            try
            {
                ShowBRITEZA();
            }
            catch (Exception e)
            {
                IsHaveBRITEZA = false;
            }
            try
            {
                ShowDZH();
            }
            catch (Exception e)
            {
                IsHaveDZH = false;
            }

        }

    }
}
