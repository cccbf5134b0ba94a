/*
 * Parses an update reply XML into update flags, size, checksum, target version and a list of
 * components to upgrade. The constructor reads the WeldalioUpdate element, then loads
 * WeldalioUpdateConfig.xml from the binary directory into HistoryRootXe, then builds
 * ListComponentItems. That order matters because InitComponents compares each server Md5 against
 * the stored file. SaveWeldalioUpdateConfig overwrites that file with a reply, so later runs
 * compare against it. The file also declares a file-operation enum, a progress callback delegate
 * and a post-update status enum.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace QuaviRa
{
    /// <summary>
    /// 信息与工具类
    /// </summary>
    public class UpdateInfo
    {
        private string Bindir = String.Empty;
        public String UpdateUrl = String.Empty;
        public String UpdateDescription = String.Empty;

        public Boolean IsUpdate = false;
        public Boolean ForceUpdate = false;
        /// <summary>
        /// Stays 0 when the constructor fails before the size is parsed.
        /// </summary>
        public double UpdateSize = 0;

        public String MD5Value = String.Empty;

        public String TargetVersion = String.Empty;


        public List<ComponentItem> ListComponentItems = new List<ComponentItem>();

        /// <summary>
        /// Holds the stored config file's XML text, and stays empty when that file is absent or
        /// fails to load.
        /// </summary>
        public String HistoryReplyXml = String.Empty;

        private XElement HistoryRootXe = null;
        /// <summary>
        /// A missing element throws NullReferenceException and a malformed flag or size throws
        /// FormatException. The catch logs the error and resets only IsUpdate and ForceUpdate, so
        /// fields assigned before the failure keep their values.
        /// </summary>
        public UpdateInfo(String replyxml, String binpath)
        {
            try
            {
                Bindir = binpath;

                XElement root_xe = XElement.Parse(replyxml);
                //WeldalioUpdate
                UpdateUrl = root_xe.Element("WeldalioUpdate").Element("UpdateUrl").Value;
                UpdateDescription = root_xe.Element("WeldalioUpdate").Element("UpdateDescription").Value;
                var updateflag = root_xe.Element("WeldalioUpdate").Element("IsUpdate").Value;
                var forceupdateflag = root_xe.Element("WeldalioUpdate").Element("ForceUpdate").Value;
                var updateSizex=root_xe.Element("WeldalioUpdate").Element("UpdateSize").Value;
                this.MD5Value = root_xe.Element("WeldalioUpdate").Element("MD5Value").Value;
                this.TargetVersion = root_xe.Element("WeldalioUpdate").Element("TargetVersion").Value;

                // Boolean.Parse accepts "true" or "false" in any letter case, with surrounding
                // whitespace, and throws on anything else such as "1".
                IsUpdate = Boolean.Parse(updateflag);
                ForceUpdate = Boolean.Parse(forceupdateflag);
                // UpdateSize is read with the invariant culture, whatever the machine's culture.
                UpdateSize=Double.Parse(updateSizex, System.Globalization.CultureInfo.InvariantCulture);

                // Must run before InitComponents, which reads HistoryRootXe through
                // TryGetHistoryComponentItemMd5.
                this.InitWeldalioUpdateConfig();

                this.InitComponents(root_xe);


            }
            catch (Exception ex)
            {

                Helps.OutPut(ex.ToString());

                IsUpdate = false;
                ForceUpdate = false;
            }
        }


        /// <summary>
        /// When the file is missing or fails to load, HistoryRootXe stays null, and every known
        /// component is then listed for upgrade.
        /// </summary>
        private void InitWeldalioUpdateConfig()
        {
            var hiskey = Path.Combine(Bindir, "WeldalioUpdateConfig.xml");
            try
            {
                if (File.Exists(hiskey))
                {
                    HistoryRootXe = XElement.Load(hiskey);
                    HistoryReplyXml = HistoryRootXe.ToString();
                }
                else
                {
                    Helps.OutPut("没有组件信息初始化");
                }
            }
            catch (Exception ex)
            {

                Helps.OutPut("InitWeldalioUpdateConfig failed:" + ex.ToString());
            }
        }
        /// <summary>
        /// The old file is deleted before the reply is parsed, so a reply that is not valid XML
        /// leaves no config file. Errors are logged and not rethrown.
        /// </summary>
        public void SaveWeldalioUpdateConfig(String replyxml)
        {
            if (String.IsNullOrEmpty(replyxml))
            {
                Helps.OutPut("没有组件信息保存");
                return;
            }
            var hiskey = Path.Combine(Bindir, "WeldalioUpdateConfig.xml");
            try
            {
                if (File.Exists(hiskey))
                {
                    File.Delete(hiskey);
                }

                XElement root_xe = XElement.Parse(replyxml);

                root_xe.Save(hiskey);

            }
            catch (Exception ex)
            {
                Helps.OutPut("SaveReply:" + ex.ToString());

            }

        }
        /// <summary>
        /// Only components whose ComponentKey is in ProductInfo.Current.DicComponents are
        /// considered; unknown keys are skipped. A Component lacking any of its four child elements
        /// throws, and the constructor's catch handles it.
        /// </summary>
        private void InitComponents(XElement root_xe)
        {

            //ComponentItems
            var component_xe = root_xe.Element("WeldalioUpdate").Element("ComponentItems");
            if (component_xe != null)
            {
                var component_items = component_xe.Elements("Component");
                if (component_items != null)
                {
                    foreach (var item in component_items)
                    {

                        var ComponentKey = item.Element("ComponentKey").Value;
                        var ComponentName = item.Element("ComponentName").Value;
                        var Md5 = item.Element("Md5").Value;
                        var UpdateUrl = item.Element("UpdateUrl").Value;
                        String path;
                        if (ProductInfo.Current.DicComponents.TryGetValue(ComponentKey, out path))
                        {
                            ComponentItem component = new ComponentItem(path, ComponentKey, ComponentName, Md5, UpdateUrl);
                            String hismd5;
                            if (this.TryGetHistoryComponentItemMd5(ComponentKey, out hismd5))
                            {
                                // The comparison is ordinal and case-sensitive. For example, a
                                // stored "ab12" against a server "AB12" still queues the
                                // component.
                                if (Md5.Equals(hismd5))
                                {
                                    Helps.OutPut(ComponentName + "组件不需要升级");
                                    continue;
                                }
                            }
                            // hismd5 is empty here when the stored file has no entry for this key.
                            Helps.OutPut(path + " historyMd5=" + hismd5 + "***ServerMd5=" + Md5);
                            ListComponentItems.Add(component);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Returns the Md5 of the first stored Component with a matching key. It returns false with
        /// an empty value when there is no stored file or no match. It also returns false when the
        /// stored XML lacks an expected element, because the resulting exception is caught.
        /// </summary>
        public Boolean TryGetHistoryComponentItemMd5(String ComponentKey, out String Md5value)
        {
            Md5value = String.Empty;
            try
            {
                if (HistoryRootXe != null)
                {
                    var hismd5 = HistoryRootXe.Element("WeldalioUpdate").Element("ComponentItems").Elements("Component")
                        .Where(item => item.Element("ComponentKey").Value.Equals(ComponentKey));
                    if (hismd5 != null && hismd5.Any())
                    {
                        Md5value = hismd5.First().Element("Md5").Value;
                        return true;
                    }
                }

            }
            catch (Exception)
            {
                Md5value = "";
            }
            return false;
        }

    }

    public enum FO_Func : uint
    {
        FO_MOVE = 1,
        FO_COPY = 2,
        FO_DELETE = 3,
        FO_RENAME = 4

    }

    /// <summary>
    /// Receives a progress value as a double; its range is set by the callers.
    /// </summary>
    public delegate void ProgressBarsetter(double value);
    /// <summary>
    /// 升级后状态枚举
    /// </summary>
    public enum UpdateStatues
    {
        Now = 0,
        Later = 1,
        Success = 2,
        Failed = 3
    }
}
