/*
 * Detects up to three locally installed market clients, DFCF, BRITEZA and DZH, by opening each
 * client's executable in a list of candidate folders. For each client it finds, it reads the
 * watchlist and user name from files under that folder. getProducts runs the three probes in that
 * order, and each probe fills its own prefixed fields. The DFCF probe also collects results per
 * user in dictionaries and parallel lists. findDFCF_Count sets DFCF_SecurityCount, and ShowDFCF
 * reads that value right after each call. Nothing here clears the collections, so probing again
 * with the same object adds to what is already there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;

namespace Module.BlockStockSetPanel
{
    /// <summary>
    /// All detection results are public mutable members. Only DFCF_SecurityCount raises
    /// PropertyChanged, so a binding to any other member is not told when it changes.
    /// </summary>
    public class FindProducts:INotifyPropertyChanged
    {
        /// <summary>
        /// ShowDFCF replaces this with the first folder in DFCF_PathList that contains
        /// mainfree.exe. If no folder has it, this initial value is still the one probed for the
        /// install check.
        /// </summary>
        public string DFCFDefaultPath = @"D:\eastmoney\swc8";//东方财富缺省行情路径
        /// <summary>
        /// Gets one count for each user record that ShowDFCF processes, so its entries line up with
        /// DFCF_UsersList.
        /// </summary>
        public List<int> DFCF_SecurityCountList = new List<int>();
        public string DFCF_ProductName = "东方财富客户端";   //行情软件的标识
        /// <summary>
        /// Maps a user name to the raw text after "自选股=" in that user's StockwayStock.ini. A later
        /// record with the same name replaces the earlier text.
        /// </summary>
        public Dictionary<string, string> DFCF_UserAndSecurityList = new Dictionary<string, string>();
        /// <summary>
        /// ShowBRITEZA replaces this with the first folder whose BritezaW.exe opens. Otherwise this
        /// value is probed again as it stands.
        /// </summary>
        public string BRITEZADefaultPath = @"C:\new_briteza";     //通达信缺省行情路径
        /// <summary>
        /// ShowDZH sets this to the last candidate folder where dzh2.exe opens.
        /// </summary>
        public string DZHDefaultPath = "";

        public string BRITEZA_ProductName = "通达信客户端";
        public string DZH_ProductName = "大智慧365";
        /// <summary>
        /// Keys are unique. When a UID is seen again, its old name is removed and the new one is
        /// added.
        /// </summary>
        public Dictionary<string, string> DFCF_UsersDic = new Dictionary<string, string>();  //用户的ID-和用户的名字一一对应
        /// <summary>
        /// Keyed by user name, not UID. Two UIDs with the same name share one entry, which holds
        /// the later count.
        /// </summary>
        public Dictionary<string, int> DFCF_UserAndCounts = new Dictionary<string, int>();//用户的用户名和持仓数量对应
        /// <summary>
        /// Each element is a snapshot copy of DFCF_UsersDic, so later changes to that dictionary do
        /// not alter elements already added.
        /// </summary>
        public List<Dictionary<string, string>> DFCF_UsersList = new List<Dictionary<string, string>>();   //用于存储东方财富客户端本地所有用户，工具面板下拉框的显示用户名来源
        //可能用到的几个固定路径

        //东方财富的自选股产品路径
        public List<string> DFCF_PathList = new List<string>() { @"D:\eastmoney\swc8", @"C:\eastmoney\swc8", @"C:\eastmoney", @"D:\eastmoney", @"C:\Program Files\eastmoney", @"C:\Program Files\eastmoney\swc8", @"C:\Program Files (x86)\eastmoney", @"C:\Program Files (x86)\eastmoney\swc8", @"E:\eastmoney\swc8", @"E:\eastmoney" };
        //通达信的自选股路径
        public List<string> BRITEZA_PathList = new List<string>() { @"C:\new_briteza", @"C:\briteza", @"D:\new_briteza", @"D:\briteza", @"C:\Program Files (x86)\new_briteza", @"C:\Program Files (x86)\briteza", @"C:\Program Files\new_briteza", @"E:\new_briteza", @"E:\briteza" };
        //大智慧365的自选股路径
        public List<string> DZH_PathList = new List<string>();
        public event PropertyChangedEventHandler PropertyChanged;//属性改变事件字段  
        /// <summary>
        /// ShowDZH appends block-file tokens here and trims them in place. It never clears the list
        /// first.
        /// </summary>
        public List<string> DZH_CodeList = new List<string>();//总自选股代码
        private int dFCF_SECurityCount;
        public int DFCF_SecurityCount//东方财富的持仓数量
        {
            get { return dFCF_SECurityCount; }
            // Raises PropertyChanged on every assignment, even when the value does not change.
            set
            {
                dFCF_SECurityCount = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("DFCF_SecurityCount"));
                }
            }
        }
        public string DFCF_UID { set; get; }//东方财富当前用户的UID
        public string DFCF_Uname { set; get; }  //东方财富当前的用户名字
        public int BRITEZA_SecurityCount { set; get; }  //通达信本地持仓数量
        public string DFCF_StringLog { get; set; }//东方财富的日志字符串
        public string DFCF_InptString { get; set; }//东方财富日志字符串匹配获取持仓的完整字符串
        public string DFCF_TempString { set; get; }//东方财富匹配的内存变量
        public bool IsHaveDFCF { set; get; }   //是否安装东方财富产品
        public bool IsHaveDZH { set; get; }    //是否安装大智慧365产品
        public List<string> TDXcodeList { set; get; }//通达信代码列表
        public string BRITEZA_Uname { set; get; }//通达信用户名字
        public string BRITEZA_InptSTring { set; get; }//通达信匹配的字符串
        public bool IsHaveBRITEZA { set; get; }    //是否安装通达信产品
        /// <summary>
        /// Holds the lazy sequence from File.ReadLines. ShowBRITEZA reads its lines when ToList
        /// enumerates it.
        /// </summary>
        public IEnumerable<string> BRITEZA_ZKG_Block { set; get; }//通达信综块文件路径
        public string DZH_CodeStr { set; get; }//大智慧匹配完的持仓字符串
        public string DZH_UserName { set; get; }//大智慧的用户名字
        public int DZH_SecuritiesCount { set; get; } //大智慧365本地持仓数量
        public string inputForTDXuserName { set; get; }
        /// <summary>
        /// After the folder loop in ShowBRITEZA, this is true if a folder opened. Otherwise it
        /// holds the result of the last attempt.
        /// </summary>
        public bool IsHaveBRITEZAPath { set; get; } = false;
        /// <summary>
        /// 找出东方财富本地是否安装，并找到东方财富本地路径
        /// </summary>
        public void ShowDFCF()
        {
            //先进行路径查找
            if (DFCF_PathList != null)
            {
                // The loop breaks on the first hit, so the list order sets the priority.
                foreach (var path in DFCF_PathList)
                {
                    if (File.Exists(path + @"\mainfree.exe"))
                    {
                        DFCFDefaultPath = path;
                        //如果路径找到了就退出循环
                        break;
                    }
                }
                //以下开始直接运用路径打开文件看有无此权限，来判断东方财富是否安装  
                try
                {
                    // Opening the file, not File.Exists, decides IsHaveDFCF. Any exception, such
                    // as a missing file or denied access, makes it false.
                    using var resultFS = File.Open(DFCFDefaultPath + @"\mainfree.exe", FileMode.Open, FileAccess.Read, FileShare.Read);
                    //有打开文件的权限就说明有本地东方财富的路径，就是安装东方财富   
                    if (resultFS != null)
                    {
                        IsHaveDFCF = true;
                    }
                }
                catch (Exception e)
                {
                    IsHaveDFCF = false;
                }
                //已确保有路径时  
                if (IsHaveDFCF)
                {
                    //获取东方财富日志文件
                    try
                    {
                        // Reads the whole log in one Read into a buffer sized to the file length,
                        // and decodes only the bytes actually read using Encoding.Default. If this
                        // fails, ShowDFCF returns with IsHaveDFCF false.
                        using (FileStream fs = new FileStream(DFCFDefaultPath + @"\SelfStockOper.log", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))     //SelfStockOper.log
                        {
                            byte[] myByte = new byte[fs.Length];
                            int readLength = fs.Read(myByte, 0, myByte.Length);
                            string outPut = Encoding.Default.GetString(myByte, 0, readLength);
                            DFCF_StringLog = outPut;
                        }
                    }
                    catch (Exception e)
                    {
                        IsHaveDFCF = false;
                        return;
                    }
                    
                    var fileString = DFCF_StringLog;

                    //在日志中匹配自选股数据块的文件条目
                    var eastMoneyStrPattern = @"begin sync down self stock,.*bTimeFunc=0";
                    // The guest profile is handled before any log entry when its ini exists, so
                    // its entry comes first in every collection and list.
                    if (File.Exists(DFCFDefaultPath + @"\config\User\guest\StockwayStock.ini"))
                    {
                        DFCF_UID = "guest";
                        DFCF_Uname = "游客";
                        DFCF_UsersDic.Add(DFCF_UID, DFCF_Uname);
                        using (FileStream fs = new FileStream(DFCFDefaultPath + @"\config\User\guest\StockwayStock.ini", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            byte[] myByte = new byte[fs.Length];
                            int readLength = fs.Read(myByte, 0, myByte.Length);
                            // The ini is decoded as UTF-16. If several "自选股=" lines match, the
                            // last one wins, because Substring(4) removes the four characters of
                            // "自选股=": "自选股=abc,def," gives "abc,def,". With no match,
                            // DFCF_TempString keeps its earlier value, null on a new object, and
                            // findDFCF_Count then leaves the count as it was.
                            foreach (Match m in Regex.Matches(Encoding.Unicode.GetString(myByte, 0, readLength), @"自选股=.*"))
                            {
                                var resultDFCF = m.Value.Substring(4);
                                DFCF_TempString = resultDFCF;
                            }
                            DFCF_InptString = DFCF_TempString;
                        }
                        findDFCF_Count(DFCF_InptString);//东方财富代码计数
                        DFCF_UserAndCounts.Add(DFCF_Uname, DFCF_SecurityCount);
                        DFCF_UserAndSecurityList.Add(DFCF_Uname, DFCF_InptString);
                        DFCF_SecurityCountList.Add(DFCF_SecurityCount);
                        DFCF_UsersList.Add(new Dictionary<string, string>(DFCF_UsersDic));
                    }

                    // Each match is one sync record, running from the start marker to
                    // "bTimeFunc=0". Because . does not cross a newline, a record must sit on one
                    // line. The greedy .* runs to the last marker on that line.
                    foreach (Match tm in Regex.Matches(fileString, eastMoneyStrPattern))
                    {
                        var result = tm.Value;
                        //结果条目长度须大于65
                        if (result.Length > 65)
                        {
                            //字符串操作的三次匹配
                            //获取UID
                            foreach (Match uidMatchStr in Regex.Matches(result, @"uid:.*\,user"))
                            {
                                // For a record containing "uid:123,user:abc,bTimeFunc=0", the
                                // match is "uid:123,user" and the UID becomes "123". With no
                                // match, DFCF_UID keeps the previous value, such as "guest".
                                var uidStr = uidMatchStr.Value.Replace("uid:", "").Replace(",user", "");
                                DFCF_UID = uidStr;
                            }
                            //获取用户名字
                            foreach (Match unameMatchStr in Regex.Matches(result, @"user:.*\,"))
                            {
                                // The match runs greedily to the last comma in the record, and
                                // every comma is then removed. For "user:abc,bTimeFunc=0" the
                                // match is "user:abc," and the name becomes "abc".
                                var unameStr = unameMatchStr.Value.Replace("user:", "").Replace(",", "");
                                DFCF_Uname = unameStr;
                            }

                            string usersDicValue = "";
                            // Removing before Add is what lets the same UID appear in several log
                            // records without Add throwing.
                            if (DFCF_UsersDic.TryGetValue(DFCF_UID, out usersDicValue))
                            {
                                DFCF_UsersDic.Remove(DFCF_UID);
                            }
                            DFCF_UsersDic.Add(DFCF_UID, DFCF_Uname);

                            // The ini path is built from the UID parsed out of the log. A UID
                            // without that file is skipped.
                            string iniPath = DFCFDefaultPath+@"\config\User\"+DFCF_UID+ "\\StockwayStock.ini";
                            // The UID was already added to DFCF_UsersDic above, so it still shows
                            // up in later DFCF_UsersList snapshots even though no count is
                            // recorded for it.
                            if (!File.Exists(iniPath))
                            {
                                continue;
                            }
                            // This stream is closed by the explicit Dispose at the end of the
                            // iteration, not by a using block.
                            FileStream stream = File.Open(iniPath, FileMode.Open, FileAccess.Read, FileShare.Read);
                            byte[] bytes = new byte[stream.Length];
                            int resultLength = stream.Read(bytes, 0, bytes.Length);
                            // An empty string makes findDFCF_Count set the count to 0.
                            DFCF_TempString = "";
                            foreach (Match m in Regex.Matches(Encoding.Unicode.GetString(bytes, 0, resultLength), @"自选股=.*"))
                            {
                                var resultDFCF = m.Value.Substring(4);
                                DFCF_TempString = resultDFCF;
                            }
                            DFCF_InptString = DFCF_TempString;
                            findDFCF_Count(DFCF_InptString);//东方财富代码计数


                            int dicCount = 0;
                            // This replaces by user name, so a later record for the same name
                            // overwrites its count.
                            if (DFCF_UserAndCounts.TryGetValue(DFCF_Uname, out dicCount))
                            {
                                DFCF_UserAndCounts.Remove(DFCF_Uname);
                            }
                            DFCF_UserAndCounts.Add(DFCF_Uname, DFCF_SecurityCount);


                            string userAndStr = "";
                            // Same replacement by name as for DFCF_UserAndCounts, so both
                            // dictionaries keep matching keys.
                            if (DFCF_UserAndSecurityList.TryGetValue(DFCF_Uname, out userAndStr))
                            {
                                DFCF_UserAndSecurityList.Remove(DFCF_Uname);
                            }
                            DFCF_UserAndSecurityList.Add(DFCF_Uname, DFCF_InptString);
                            // These two lists grow on every qualifying log entry, even for a user
                            // already seen. Each element added to DFCF_UsersList is a copy of the
                            // users known at that point.
                            DFCF_SecurityCountList.Add(DFCF_SecurityCount);
                            DFCF_UsersList.Add(new Dictionary<string, string>(DFCF_UsersDic));//多用户时的累加
                            stream.Dispose();
                        }
                    }
                }
            }
        }

        public void setDefaultProduct()
        {

        }
        /// <summary>
        /// 找出通达信客户端是否安装，并找到通达信本地路径
        /// </summary>
        public void ShowBRITEZA()
        {
            //先进行通达信的路径查找
            if (BRITEZA_PathList == null)
            {
                return;
            }
            // The first folder in the list whose BritezaW.exe opens wins.
            foreach (var path in BRITEZA_PathList)
            {
                try
                {
                    // If a folder fails to open, IsHaveBRITEZAPath becomes false and the loop
                    // moves on to the next folder.
                    using var resultFS = File.Open(@path + @"\BritezaW.exe", FileMode.Open, FileAccess.Read, FileShare.Read);
                    if (resultFS != null)
                    {
                        IsHaveBRITEZAPath = true;
                        BRITEZADefaultPath = path;
                        break;
                    }

                }
                catch (Exception e)
                {
                    IsHaveBRITEZAPath = false;
                }
            }
            //以下开始直接运用路径打开文件看有无此权限，来判断通达信是否安装 
            try
            {
                // Probes the chosen folder again. If no candidate opened, this is still the
                // initial default path, which fails the same way and leaves IsHaveBRITEZA false.
                using var resultFS = File.Open(@BRITEZADefaultPath + @"\BritezaW.exe", FileMode.Open, FileAccess.Read, FileShare.Read);
                //有打开文件的权限就说明有本地通达信的路径，就是安装通达信
                if (resultFS != null)//已确保有路径
                {
                    IsHaveBRITEZA = true;
                }

            }
            catch (Exception e)
            {
                IsHaveBRITEZA = false;
            }
            //已确保有路径时
            if (IsHaveBRITEZA)
            {
                try
                {
                    // The decoded text is not kept. This block only clears IsHaveBRITEZA when ZXG.blk
                    // cannot be opened.
                    using (FileStream fs = new FileStream(BRITEZADefaultPath + @"\T0002\blocknew\ZXG.blk", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        byte[] myByte = new byte[fs.Length];
                        int readLength = fs.Read(myByte, 0, myByte.Length);
                        string outPut = Encoding.Unicode.GetString(myByte, 0, readLength);
                    }

                }
                catch (Exception e)
                {
                    IsHaveBRITEZA = false;
                }
                try
                {
                    // This runs even when opening ZXG.blk above failed. The flag check below stops
                    // the lines from being used in that case.
                    var lines = File.ReadLines(BRITEZADefaultPath + @"\T0002\blocknew\ZXG.blk");
                    BRITEZA_ZKG_Block = lines;
                }
                catch (Exception e)
                {
                    IsHaveBRITEZA = false;
                }
              
                if (IsHaveBRITEZA)
                {
                    // A null block returns before usercomm.ini is read, so BRITEZA_Uname is not
                    // set in that case.
                    if(BRITEZA_ZKG_Block == null)
                    {
                        return;
                    }
                    var inputCodeList = BRITEZA_ZKG_Block.ToList<string>();
                    TDXcodeList = new List<string>();
                    foreach (var code in inputCodeList)
                    {
                        // Skips empty lines and removes the first character of each other line, so
                        // "x123" gives "123". A line holding only spaces is not empty, so it is
                        // kept.
                        if (code != "")
                        {
                            var needCode = code.Substring(1);
                            TDXcodeList.Add(needCode);
                        }
                    }
                    // Counts every kept line, duplicates included.
                    BRITEZA_SecurityCount = TDXcodeList.Count;
                }
                try
                {
                    // This read runs whenever the client was found, even if the watchlist step
                    // cleared IsHaveBRITEZA. The name is only parsed if the flag is still true.
                    using (FileStream fs = new FileStream(BRITEZADefaultPath + @"//T0002//usercomm.ini", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        byte[] myByte = new byte[fs.Length];
                        int readLength = fs.Read(myByte, 0, myByte.Length);
                        // A failure to read usercomm.ini also clears IsHaveBRITEZA, even when the
                        // watchlist was read.
                        string outPut = Encoding.UTF8.GetString(myByte, 0, readLength);
                        inputForTDXuserName = outPut;
                    }

                }
                catch (Exception e)
                {
                    IsHaveBRITEZA = false;
                }
                if (IsHaveBRITEZA)
                {
                    // \w+ stops at the first non-word character, so "UserName=abc def" gives
                    // "abc". If several lines match, the last one wins.
                    string matchPatt = @"UserName=\w+";
                    MatchCollection match = Regex.Matches(inputForTDXuserName, matchPatt);
                    foreach (Match r in match)
                    {
                        BRITEZA_Uname = r.Value.Replace("UserName=", "");
                    }
                    // With no UserName line, BRITEZA_Uname is still null here and becomes "游客".
                    if (BRITEZA_Uname == "" || BRITEZA_Uname == "\r\n" || BRITEZA_Uname == null)
                    {
                        BRITEZA_Uname = "游客";
                    }
                }
            }
        }

        /// <summary>
        /// 找出大智慧是否安装，并找到大智慧本地路径
        /// </summary>
        public void ShowDZH()
        {
            //先进行大智慧路径查找
            string s1 =@"C:\dzh365";
            string s2 = @"D:\dzh365";
            string s3 = @"E:\dzh365";
            // The three candidates are appended on every call, so DZH_PathList grows by three each
            // time ShowDZH runs.
            DZH_PathList.Add(s1);
            DZH_PathList.Add(s2);
            DZH_PathList.Add(s3);
            if (DZH_PathList != null)
            {
                // Unlike the other probes, this loop does not break. The last folder that opens
                // becomes DZHDefaultPath, and IsHaveDZH ends as the result of the last attempt,
                // which the second probe below corrects.
                foreach (var path in DZH_PathList)
                {
                    try
                    {
                        using var resultFS = File.Open(@path + @"\dzh2.exe", FileMode.Open, FileAccess.Read, FileShare.Read);
                        if (resultFS != null)
                        {
                            IsHaveDZH = true;
                            DZHDefaultPath = path;
                        }

                    }
                    catch (Exception e)
                    {
                        IsHaveDZH = false;
                    }
                }

            }
            //以下开始直接运用路径打开文件看有无此权限，来判断大智慧是否安装 
            try
            {
                // Opens the chosen folder's executable again, so a later failing candidate in the
                // loop does not hide an install that was found.
                using var resultFS = File.Open(@DZHDefaultPath + @"\dzh2.exe", FileMode.Open, FileAccess.Read, FileShare.Read);
                //有打开文件的权限就说明有本地大智慧的路径，就是安装大智慧
                if (resultFS != null)//已确保有路径
                {
                    IsHaveDZH = true;
                }

            }
            catch (Exception e)
            {
                IsHaveDZH = false;
            }
            //已确保有路径时
            if (IsHaveDZH)
            {
                try
                {
                    using (FileStream fs = new FileStream(DZHDefaultPath + @"\USERDATA\block\自选股.BLK", FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        byte[] myByte = new byte[fs.Length];
                        int readLength = fs.Read(myByte, 0, myByte.Length);
                        // Decodes the file as ASCII, splits it into runs of word characters and
                        // keeps only runs longer than three characters.
                        string matchStr = Encoding.ASCII.GetString(myByte, 0, readLength);
                        foreach (Match result in Regex.Matches(matchStr, @"\w+"))
                        {
                            if (result.Value.Length > 3)//确定有匹配上
                            {
                                DZH_CodeList.Add(result.Value);
                            }
                        }
                        // The first token loses two characters and every later one loses four:
                        // "ab123456" and "abcd123456" both give "123456". The loop covers the
                        // whole list, including entries kept from earlier calls.
                        for (int count = 0; count < DZH_CodeList.Count; count++)
                        {
                            if (count == 0)
                            {
                                DZH_CodeList[count] = DZH_CodeList[count].Substring(2);
                            }
                            else
                            {
                                DZH_CodeList[count] = DZH_CodeList[count].Substring(4);
                            }
                        }
                        //确定用户自选股代码集合有数据，就确定大智慧的持仓数量
                        DZH_SecuritiesCount = DZH_CodeList.Count;
                        // With no codes, DZH is treated as absent, which also skips reading the
                        // user name.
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
                        using (FileStream fs = new FileStream(DZHDefaultPath + @"\drvuser\mainstation.ini", FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            byte[] myByte = new byte[fs.Length];
                            int readLength = fs.Read(myByte, 0, myByte.Length);
                            string matchStr = Encoding.UTF8.GetString(myByte, 0, readLength);
                            // Substring(9) removes "username=". Because . stops before \n, only a
                            // trailing \r has to be stripped. The match is case-sensitive, and
                            // when several lines match the last one wins.
                            foreach (Match result in Regex.Matches(matchStr, @"username=.*"))
                            {
                                DZH_UserName = result.Value.Substring(9);
                                if (DZH_UserName.Contains("\r"))
                                {
                                    DZH_UserName = DZH_UserName.Replace("\r", "");
                                }
                                // The first blank or single-space name marks DZH as absent and
                                // ends the probe.
                                if (DZH_UserName == ""||DZH_UserName== "\r\n"|| DZH_UserName==" " || DZH_UserName=="\r")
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
        //计数比较特殊的用户自选股的
        public void findDFCF_Count(string str)
        {
            // A null string leaves DFCF_SecurityCount unchanged. Otherwise each run of word
            // characters followed by a comma counts once, duplicates included: "a1,b2,c3" gives 2,
            // because the last code has no comma after it.
            if (str != null)
            {
                var codePatt = @"\w+\,";
                var StrSet = new List<string>();
                foreach (Match Codes in Regex.Matches(str, codePatt))
                {
                    //一条条加进去
                    var arrTable = Codes.Value.Split(',').ToList();
                    StrSet.Add(arrTable[0]);
                }
                // This assignment always raises PropertyChanged, including when the count is 0 for
                // an empty string.
                DFCF_SecurityCount = StrSet.Count;
            }
        }

        public void getProducts()
        {
            // The clients are probed in this order. An exception escaping one probe is swallowed
            // and does not skip the others. A failed BRITEZA or DZH probe marks that client as
            // absent; DFCF keeps what it read.
            try
            {
                ShowDFCF();
            }
            catch (Exception)
            {
            }
            try
            {
                ShowBRITEZA();
            }
            catch (Exception)
            {
                IsHaveBRITEZA = false;
            }
            try
            {
                ShowDZH();
            }
            catch (Exception)
            {
                IsHaveDZH = false;
            }

        }

    }


}
