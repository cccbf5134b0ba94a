using Weldalio.Bratenor;
using Weldalio.Sdk;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace Weldalio.Common
{
    /// <summary>
    /// Sorts the user into a conversion group ("A", "B", "C", "E") from the competing programs
    /// found in the uninstall registry keys. The group and per-program flags persist in an
    /// encrypted XML file, and each transition is reported through BratenorControl.
    /// </summary>
    public class CompetitorAnalyseHelper
    {
        private const string _currentUserUninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string _localMachineMicrosoftUninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string _localMachineWow6432NodeUninstall = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
        /// <summary>
        /// Resolved beside the entry assembly, while CreateCompetingGoodsXml creates the folders
        /// under AppDomain BaseDirectory. The two must point to the same place for the save to
        /// succeed.
        /// </summary>
        private static readonly string _competingGoodsXmlPath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "users", "config", "CPSST.xml");
        private List<CompetingGoods> _competingGoodsCache = null;
        private string _userType = null;
        private DateTime _lastLoginTime;
        private bool? _isFirstLogin = null;

        /// <summary>
        /// True once at least one whole day has passed since the LGTime stored in the file. Before
        /// the file loads, _lastLoginTime is DateTime.MinValue, which makes this true.
        /// </summary>
        private bool IsNeedCheckInstalledSoftwares => (DateTime.Now.Subtract(_lastLoginTime)).Days >= 1;
        private Dictionary<CompetitorType, string> _dicAnalyse = new Dictionary<CompetitorType, string>();

        public CompetitorAnalyseHelper()
        {
            InitUserCGinfo();
        }

        /// <summary>
        /// Loads the state file, creating a default one first if it is absent. Any read failure
        /// leaves _isFirstLogin false, so the first-login branch is skipped.
        /// </summary>
        private void InitUserCGinfo()
        {
            if (!File.Exists(_competingGoodsXmlPath))
            {
                CreateCompetingGoodsXml();
            }
            XmlDocument UserConfig = new XmlDocument();
            try
            {
                LoadDecryptXml(UserConfig, _competingGoodsXmlPath);

                if (_competingGoodsCache == null)
                {
                    _competingGoodsCache = new List<CompetingGoods>();
                    try
                    {
                        // A malformed Goods entry clears the whole list rather than keeping a
                        // partial one, so no program flags are saved afterwards.
                        foreach (XmlNode goodsNode in UserConfig.SelectSingleNode("/CGSStatus/CGS").ChildNodes)
                        {
                            _competingGoodsCache.Add(new CompetingGoods() { Id = Convert.ToInt32(goodsNode.Attributes["Id"].Value), IES = goodsNode.Attributes["IES"].Value });
                        }
                    }
                    catch (Exception)
                    {
                        _competingGoodsCache.Clear();
                    }
                }

                XmlNode nodeIsFirstLogin = UserConfig.SelectSingleNode("/CGSStatus/FLS");
                // FLS "0" marks a first run; SaveCompetingGoodsInfoXml writes "1" by default once
                // a check has completed.
                _isFirstLogin = nodeIsFirstLogin.InnerText.Equals("0");
                XmlNode nodeLastTime = UserConfig.SelectSingleNode("/CGSStatus/LGTime");
                _lastLoginTime = Convert.ToDateTime(nodeLastTime.InnerText);
                XmlNode nodeType = UserConfig.SelectSingleNode("/CGSStatus/Type");
                // If loading throws before this line, _userType stays null and the later Equals
                // calls throw. The callers' catch blocks then end the check.
                _userType = nodeType.InnerText.Trim();
            }
            catch (Exception)
            {
                _isFirstLogin = false;
            }
        }

        /// <summary>
        /// Default state: first-run flag "0", group "E", the current time, and 20 Goods entries
        /// with Ids 0..19 all at IES "0". Ids must cover every CompetitorType value in use, which
        /// currently tops out at 19.
        /// </summary>
        private void CreateCompetingGoodsXml()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement UserConfig = xmlDoc.CreateElement("CGSStatus");
            xmlDoc.AppendChild(UserConfig);

            XmlElement nodeIsFirstLogin = xmlDoc.CreateElement("FLS");
            nodeIsFirstLogin.InnerText = "0";
            UserConfig.AppendChild(nodeIsFirstLogin);

            XmlElement nodeType = xmlDoc.CreateElement("Type");
            nodeType.InnerText = "E";
            UserConfig.AppendChild(nodeType);

            XmlElement nodeLastTime = xmlDoc.CreateElement("LGTime");
            // Minute precision only; Convert.ToDateTime reads this back in InitUserCGinfo.
            nodeLastTime.InnerText = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
            UserConfig.AppendChild(nodeLastTime);

            XmlElement nodeGoods = xmlDoc.CreateElement("CGS");
            UserConfig.AppendChild(nodeGoods);

            for (int i = 0; i < 20; i++)
            {
                XmlElement nodeGood = xmlDoc.CreateElement("Goods");
                nodeGood.SetAttribute("IES", "0");
                nodeGood.SetAttribute("Id", i.ToString());
                nodeGoods.AppendChild(nodeGood);
            }

            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users");
            if (!File.Exists(path))
            {
                Directory.CreateDirectory(path, null);
            }
            path = Path.Combine(path, "config");
            if (!File.Exists(path))
            {
                Directory.CreateDirectory(path, null);
            }
            // Only the CGSStatus element is encrypted. LoadDecryptXml expects that same layout.
            SaveEncryptXml(xmlDoc, _competingGoodsXmlPath, "CGSStatus");
        }

        private void SaveEncryptXml(XmlDocument xmlDocument, string Path, string EncryptElement = "CGSStatus")
        {
            XMLEncryptTools.Encrypt(xmlDocument, EncryptElement, null);
            xmlDocument.Save(Path);
        }

        private void LoadDecryptXml(XmlDocument xmlDocument, string _competingGoodsXmlPath)
        {
            xmlDocument.Load(_competingGoodsXmlPath);
            XMLEncryptTools.Decrypt(xmlDocument, null);
        }

        /// <summary>
        /// Rewrites only the Goods entries whose Id matches; Ids not already in the file are
        /// ignored. Also refreshes LGTime to now, which restarts the one-day wait. Any failure is
        /// swallowed and the file is left as it was.
        /// </summary>
        private void SaveCompetingGoodsInfoXml(List<CompetingGoods> CompetingGoods, string userType, string firstLoginStatus = "1")// firstLoginStatus  '1': 已登录 '0': 未登录
        {
            XmlDocument xDoc = null;

            if (File.Exists(_competingGoodsXmlPath))
            {
                xDoc = new XmlDocument();
                try
                {
                    LoadDecryptXml(xDoc, _competingGoodsXmlPath);
                    var xmlList = xDoc.SelectSingleNode("/CGSStatus/CGS");
                    CompetingGoods?.ForEach(goods =>
                    {
                        foreach (XmlNode item in xmlList.ChildNodes)
                        {
                            if (item.Attributes["Id"].Value.Equals(goods.Id.ToString()))
                            {
                                item.Attributes["Id"].Value = goods.Id.ToString();
                                item.Attributes["IES"].Value = goods.IES;
                            }
                        }
                    });
                    xDoc.SelectSingleNode("/CGSStatus/Type").InnerText = userType;
                    xDoc.SelectSingleNode("/CGSStatus/FLS").InnerText = firstLoginStatus;
                    xDoc.SelectSingleNode("/CGSStatus/LGTime").InnerText = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                    SaveEncryptXml(xDoc, _competingGoodsXmlPath, "CGSStatus");
                }
                catch (Exception)
                {
                }
            }
        }

        #region 启动时 和登录后统计
        /// <summary>
        /// Startup/login check. On a first run it assigns group A if any competitor other than Jalsavan
        /// or WeldalioB2C is found, otherwise E. On later runs it re-evaluates at most once a day
        /// and moves between groups: A→C when competitors are gone, E/C→B when they appear, B→E
        /// when gone. Any other non-E group is re-reported as is.
        /// </summary>
        public void CheckInstalledSoftwares()
        {
            try
            {
                var no64 = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "registryLog.txt");
                if (File.Exists(no64))
                {
                    File.Delete(no64);
                }
                _dicAnalyse.Clear();
                // The first call reads HKCU and the second reads HKLM in both views. Both share
                // the same path constant, and results merge into _dicAnalyse with the first
                // display name per type kept.
                GetInstalledSoftwaresByKeyInRegistry(false, _localMachineMicrosoftUninstall);
                GetInstalledSoftwaresByKeyInRegistry(true, _localMachineMicrosoftUninstall, _localMachineWow6432NodeUninstall);
                // First-run branch: only sets flags, never clears them, because the file still
                // holds its all-"0" defaults.
                if (_isFirstLogin == true)
                {
                    _competingGoodsCache?.ForEach(goods =>
                    {
                        if (_dicAnalyse.Keys.Any(key => (int)key == goods.Id))
                        {
                            goods.IES = "1";
                        }
                    });
                    // Jalsavan and WeldalioB2C are detected but do not count as competitors for
                    // grouping.
                    if (_dicAnalyse.Keys.Any(key => key != CompetitorType.Jalsavan && key != CompetitorType.WeldalioB2C))  //除了统一版、本产品，还有别的竞品
                    {
                        // Type ids are sent sorted and comma-joined, e.g. KuaiQi(4) and BoYi(2)
                        // give "2,4".
                        var orderType = (from r in (_dicAnalyse.Keys).Cast<int>().ToList() orderby r select r);
                        string convertedType = string.Join(",", orderType);
                        BratenorControl.SendActionAnywhere((int)BratenorCode.Sample_Count, PageNames.GlobalPage, BratenorKeyInput.NoneKey, BratenorMouseInput.NoneMouse, BratenorBurying.B_Quantity, null, $@"存在竞品{convertedType}", "A.竞品转化用户");
                        SaveCompetingGoodsInfoXml(_competingGoodsCache, "A");
                    }
                    else
                    {
                        SaveCompetingGoodsInfoXml(_competingGoodsCache, "E");
                    }
                }
                else
                {
                    // Later runs do nothing more until a day has passed since the stored LGTime.
                    if (!IsNeedCheckInstalledSoftwares) return;
                    _competingGoodsCache?.ForEach(goods =>
                    {
                        if (_dicAnalyse.Keys.Any(key => (int)key == goods.Id))
                        {
                            if (goods.IES.Equals("0"))
                            {
                                goods.IES = "1";
                            }
                            // Return only ends this lambda call. A found program is set to "1",
                            // and one no longer found is reset to "0" below.
                            return;
                        }
                        if (goods.IES.Equals("1"))
                        {
                            goods.IES = "0";
                        }
                    });
                    bool isFoundCompetitors = _dicAnalyse.Keys.Any(key => key != CompetitorType.Jalsavan && key != CompetitorType.WeldalioB2C);   //除了统一版、本产品，还有别的竞品
                    string convertedType = string.Empty;
                    if (isFoundCompetitors)
                    {
                        var orderType = (from r in (_dicAnalyse.Keys).Cast<int>().ToList() orderby r select r);
                        convertedType = string.Join(",", orderType);
                    }
                    if (_userType.Equals("A") && !isFoundCompetitors)
                    {
                        BratenorControl.SendActionAnywhere((int)BratenorCode.Sample_Count, PageNames.GlobalPage, BratenorKeyInput.NoneKey, BratenorMouseInput.NoneMouse, BratenorBurying.B_Quantity, null, $@"存在竞品{convertedType}", "C.彻底转化用户");
                        _userType = "C";
                    }
                    else if ((_userType.Equals("E") || _userType.Equals("C")) & isFoundCompetitors)
                    {
                        BratenorControl.SendActionAnywhere((int)BratenorCode.Sample_Count, PageNames.GlobalPage, BratenorKeyInput.NoneKey, BratenorMouseInput.NoneMouse, BratenorBurying.B_Quantity, null, $@"存在竞品{convertedType}", "B.因为竞品初步流失用户");
                        _userType = "B";
                    }
                    else if (_userType.Equals("B") && !isFoundCompetitors)
                    {
                        _userType = "E";
                    }
                    else if (!_userType.Equals("E"))
                    {
                        var typeString = string.Empty;
                        switch (_userType)
                        {
                            case "A":
                                typeString = "A.竞品转化用户";
                                break;
                            case "B":
                                typeString = "B.竞品初步流失用户";
                                break;
                            case "C":
                                typeString = "C.彻底转化用户";
                                break;
                            case "D":
                                typeString = "D.彻底竞品初步流失用户";
                                break;
                        }
                        BratenorControl.SendActionAnywhere((int)BratenorCode.Sample_Count, PageNames.GlobalPage, BratenorKeyInput.NoneKey, BratenorMouseInput.NoneMouse, BratenorBurying.Advise, null, $@"存在竞品{convertedType}", typeString);
                    }
                    // Saving refreshes LGTime, so the check at 347 can only pass on the first-run
                    // path, where the one-day condition was never tested.
                    SaveCompetingGoodsInfoXml(_competingGoodsCache, _userType);
                }
                // The daily software-count event goes out only when a day has passed since the
                // LGTime read at construction.
                if (!IsNeedCheckInstalledSoftwares) return;
                if (_dicAnalyse.Any())
                {
                    var orderType = (from r in (_dicAnalyse.Keys).Cast<int>().ToList() orderby r select r);
                    string convertedType = string.Join(",", orderType);
                    BratenorControl.SendActionAnywhere((int)BratenorCode.pageview, PageNames.GlobalPage, BratenorKeyInput.NoneKey, BratenorMouseInput.NoneMouse, BratenorBurying.B_Quantity, null, $@"期货软件统计{convertedType}", "竞品分析");
                }
            }
            catch (Exception)
            {

            }
        }

        #endregion

        /// <summary>
        /// Uninstall-time check: reports D only for users in group B who still have a competitor
        /// installed. Nothing is saved.
        /// </summary>
        public void CheckInstalledSoftwaresWhenUninst()
        {
            try
            {
                var no64 = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "registryLog.txt");
                if (File.Exists(no64))
                {
                    File.Delete(no64);
                }
                _dicAnalyse.Clear();
                GetInstalledSoftwaresByKeyInRegistry(false, _localMachineMicrosoftUninstall);
                GetInstalledSoftwaresByKeyInRegistry(true, _localMachineMicrosoftUninstall, _localMachineWow6432NodeUninstall);

                if (_userType.Equals("B"))
                {
                    if (_dicAnalyse.Keys.Any(key => key != CompetitorType.Jalsavan && key != CompetitorType.WeldalioB2C))
                    {
                        var orderType = (from r in (_dicAnalyse.Keys).Cast<int>().ToList() orderby r select r);
                        string convertedType = string.Join(",", orderType);
                        BratenorControl.SendActionAnywhere((int)BratenorCode.Sample_Count, PageNames.GlobalPage, BratenorKeyInput.NoneKey, BratenorMouseInput.NoneMouse, BratenorBurying.B_Quantity, null, $@"存在竞品{convertedType}", "D.彻底因为竞品流失用户");
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// isInLocalMachine selects HKLM or HKCU. The view follows the OS bitness, so on 64-bit
        /// Windows the plain path and the Wow6432Node path return different lists. Missing keys are
        /// skipped, and one unreadable entry does not stop the scan.
        /// </summary>
        private void GetInstalledSoftwaresByKeyInRegistry(bool isInLocalMachine = true, params string[] paths)
        {
            //SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall :本机已经安装的软件，包括应用软件、补丁程序、驱动程序等
            //SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall : 模拟32位软件，运行在64位操作系统上
            if (paths == null || !paths.Any())
            {
                return;
            }
            foreach (var item in paths)
            {
                // The base and sub keys are disposed when the scan of this path ends.
                using (var baseKey = RegistryKey.OpenBaseKey(isInLocalMachine ? RegistryHive.LocalMachine : RegistryHive.CurrentUser, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32))
                using (var localKey = baseKey.OpenSubKey(item))
                {
                if (localKey == null)
                {
                    continue;
                }
                var localMachine64 = localKey;
                foreach (var keyName in localMachine64.GetSubKeyNames())
                {
                    using (var key = localMachine64.OpenSubKey(keyName))
                    {
                    try
                    {
                        string displayName = key.GetValue("DisplayName", "").ToString();
                        string displayVersion = key.GetValue("DisplayVersion", "").ToString();
                        string publisher = key.GetValue("Publisher", "").ToString();
                        AddResult(displayName, displayVersion, publisher);
                    }
                    catch (Exception)
                    {

                    }
                    }
                }
                }
            }
        }

        /// <summary>
        /// Maps one uninstall entry to a CompetitorType by substring match on the display name, or
        /// on the publisher for the last group. Order matters: the more specific name tests come
        /// before the generic Jalsavan test, so a WeldalioB2C entry is never counted as Jalsavan.
        /// </summary>
        private CompetitorType CheckSoftWares(string softwareName, string displayVersion, string publisher)
        {
            CompetitorType competitorType = CompetitorType.None; //默认为未发现
            if (softwareName.Contains(@"博易云"))
            {
                competitorType = CompetitorType.BoYi;
            }
            else if (softwareName.Contains(@"同花顺远航版"))
            {
                competitorType = CompetitorType.WeldalioB2C;
            }
            else if (softwareName.Contains(@"期货") && (softwareName.ToUpper().Contains(@"V2") || softwareName.ToUpper().Contains(@"V3")) || softwareName.Contains(@"快期3专业"))
            {
                competitorType = CompetitorType.KuaiQi;
            }
            else if (softwareName.Contains(@"东方财富期货"))
            {
                competitorType = CompetitorType.EastMoney;
            }
            else if (softwareName.Contains(@"同花顺"))
            {
                competitorType = CompetitorType.Jalsavan;
            }
            else if (publisher.Contains(@"文华财经"))
            {
                // Publisher-matched entries also need a version prefix, e.g. version "7.1.2" with
                // the second name gives WenHua7. Any other pairing yields None.
                if (softwareName.Contains(@"赢顺") && displayVersion.StartsWith("6"))
                {
                    competitorType = CompetitorType.WenHua6;
                }
                else if (softwareName.Contains(@"睿期") && displayVersion.StartsWith("7"))
                {
                    competitorType = CompetitorType.WenHua7;
                }
                else if (softwareName.Contains(@"赢智") && displayVersion.StartsWith("8"))
                {
                    competitorType = CompetitorType.WenHua8;
                }
                else if (softwareName.Contains(@"库安") && displayVersion.StartsWith("9"))
                {
                    competitorType = CompetitorType.WenHua9;
                }
            }
            return competitorType;
        }

        private void AddResult(string displayName, string displayVersion, string publisher)
        {
            // Entries with no name, version or publisher are skipped. An entry with only a
            // publisher still reaches CheckSoftWares.
            if (string.IsNullOrEmpty(displayName) && string.IsNullOrEmpty(displayVersion) && string.IsNullOrEmpty(publisher))
            {
                return;
            }
            var type = CheckSoftWares(displayName, displayVersion, publisher);
            if (type != CompetitorType.None)
            {
                // Keeps the first display name seen per type; duplicates across hives are ignored.
                if (!_dicAnalyse.ContainsKey(type))
                {
                    _dicAnalyse.Add(type, displayName);
                }
            }
        }
    }

    /// <summary>
    /// One row of the persisted state: Id is a CompetitorType value, IES is "1" when that program
    /// was found and "0" otherwise.
    /// </summary>
    class CompetingGoods
    {
        public int Id { get; set; }

        public string IES { get; set; }
    }
}
