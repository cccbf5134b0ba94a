/*
 * Lets the user choose which market groups the limit-up analysis covers. It remembers the
 * special-treatment and sci-tech checkboxes per account in a JSON file under the application
 * directory. On construction it loads that file, or creates it and checks sci-tech by default,
 * then runs MarketChanged once. MarketChanged rebuilds the static SelectMarketTypes list,
 * publishes the selection through the event aggregator and saves the file. GetLimtUpFocusStrMarket
 * turns the static list into the comma-joined filter used by the limit-up strength request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Newtonsoft.Json;

namespace Weldalio.Widgets
{
    /// <summary>
    /// MarketSelectionControl.xaml 的交互逻辑
    /// </summary>
    public partial class MarketSelection : UserControl
    {
        public MarketSelection()
        {
            InitializeComponent();
            cbST.set_ui_text("LimitUpAnalyse.SpecialTreatment");
            cbSHSZStocks.set_ui_text("LimitUpAnalyse.SHSZStocks");
            cbSciTechStocks.set_ui_text("LimitUpAnalyse.SciTechStocks");
            cbUnlistedIPO.set_ui_text("LimitUpAnalyse.UnlistedIPO");
            SetBtnCheckStateByFile();
        }

        /// <summary>
        /// Static, so every instance and every widget calling GetLimtUpFocusStrMarket shares one
        /// selection; the last MarketChanged call wins.
        /// </summary>
        public static List<SelectedMarketType> SelectMarketTypes = new List<SelectedMarketType>();
        /// <summary>
        /// Maps each market type to the code sent as the request filter. ShowIPO has a code here,
        /// but MarketChanged never adds it to the list.
        /// </summary>
        public static Dictionary<SelectedMarketType, string> MarketToStr = new Dictionary<SelectedMarketType, string>
        {
            {SelectedMarketType.ShowSHSZStocks, "HS" },
            { SelectedMarketType.ShowSciTech, "GEM2STAR" },
            { SelectedMarketType.ShowSTStocks, "ST" },
            {SelectedMarketType.ShowIPO, "NEW" },
        };
        /// <summary>
        /// Settings as last loaded or saved, keyed by the two names below. SaveBtnCheckState
        /// serialises the whole dictionary, so keys it does not set survive a save.
        /// </summary>
        Dictionary<string, bool> _congfig = new Dictionary<string, bool>();
        string _stockSHSZNonSciAndTech = "SHSZNonSciAndTechBoardStock";
        string _stockSpecialTreatMent = "SpecialTreatMentStock";

        public void SetBtnCheckStateByFile()
        {
            string account = NewProtocol.CurrentToken.Info.Account;
            string dir = AppDomain.CurrentDomain.BaseDirectory + @"users\" + account + @"\" + "LimitUpAnalyse";
            string iniFileName = dir + @"\" + "LimitUpAnalyseMarketSelect.ini";
            try
            {
                // The handlers are detached while checkboxes are set from the file, so each
                // IsChecked change does not publish and save on its own. MarketChanged runs once
                // below instead, and the finally block reattaches the handlers even after an
                // error.
                cbST.Checked -= MarketChanged;
                cbSciTechStocks.Checked -= MarketChanged;
                if (File.Exists(iniFileName))
                {
                    var dictStr = File.ReadAllText(iniFileName);
                    // An empty file, such as one just created, deserialises to null, so the
                    // checkboxes keep their current state.
                    Dictionary<string, bool> config = JsonConvert.DeserializeObject<Dictionary<string, bool>>(dictStr);
                    if (config != null)
                    {
                        _congfig = config;
                        if (_congfig.TryGetValue(_stockSpecialTreatMent, out bool isSelectST)) cbST.IsChecked = isSelectST;
                        if (_congfig.TryGetValue(_stockSHSZNonSciAndTech, out bool isSelect)) cbSciTechStocks.IsChecked = isSelect;

                    }
                }
                else
                {
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                    //创建文件
                    FileStream fs1 = File.Create(iniFileName);
                    fs1.Close();
                    // First run for this account: the file is created empty and sci-tech is
                    // checked by default.
                    cbSciTechStocks.IsChecked = true;
                }
                MarketChanged(null, null);
            }
            catch (Exception e)
            {
                Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Weldalio.Sdk.Apm.WidgetStatisticInfo
                {
                    WidgetName = nameof(MarketSelection),
                    Business = nameof(SetBtnCheckStateByFile),
                    Message = iniFileName + "读取异常",
                }, e);
                Logger.Info($"{"LimitUpAnalyse-MarketSelectControl-"}{nameof(SetBtnCheckStateByFile)}-{e}", manualReport: true);
            }
            finally
            {
                cbST.Checked += MarketChanged;
                cbSciTechStocks.Checked += MarketChanged;
            }
        }

        public void SaveBtnCheckState()
        {
            string account = NewProtocol.CurrentToken.Info.Account;
            string dir = AppDomain.CurrentDomain.BaseDirectory + @"users\" + account + @"\" + "LimitUpAnalyse";
            string iniFileName = dir + @"\" + "LimitUpAnalyseMarketSelect.ini";
            try
            {
                // The checkbox states are copied into _congfig only when the file exists;
                // otherwise the dictionary is written as it stands.
                if (File.Exists(iniFileName))
                {

                    _congfig[_stockSpecialTreatMent] = cbST.IsChecked == true;
                    _congfig[_stockSHSZNonSciAndTech] = cbSciTechStocks.IsChecked == true;
                }
                string text = JsonConvert.SerializeObject(_congfig);
                File.WriteAllText(iniFileName, text, Encoding.UTF8);
            }
            catch (Exception e)
            {
                Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Weldalio.Sdk.Apm.WidgetStatisticInfo
                {
                    WidgetName = nameof(MarketSelection),
                    Business = nameof(SaveBtnCheckState),
                    Message = iniFileName + "保存异常",
                }, e);
                Logger.Info($"{"LimitUpAnalyse-MarketSelectControl-"}{nameof(SaveBtnCheckState)}-{e}", manualReport: true);
            }
        }

        public void MarketChanged(object sender, RoutedEventArgs e)
        {
            SelectMarketTypes.Clear();
            // Builds two lists: markets is published, and SelectMarketTypes is the static copy
            // read by GetLimtUpFocusStrMarket. Both always start with ShowSHSZStocks.
            List<SelectedMarketType> markets = new List<SelectedMarketType> {
                SelectedMarketType.ShowSHSZStocks//沪深2市默认可选
            };
            SelectMarketTypes.Add(SelectedMarketType.ShowSHSZStocks);
            if (cbST.IsChecked == true)
            {
                markets.Add(SelectedMarketType.ShowSTStocks);
                SelectMarketTypes.Add(SelectedMarketType.ShowSTStocks);
            }
            if (cbSciTechStocks.IsChecked == true)
            {
                markets.Add(SelectedMarketType.ShowSciTech);
                SelectMarketTypes.Add(SelectedMarketType.ShowSciTech);
            }
            // Subscribers receive the new list. The file is saved afterwards, so a failed save
            // does not stop the publish.
            Weldalio.Sdk.AggregatorInstance.EventAggregator.GetEvent<Weldalio.EventAggragetor.Abstraction.PubSubEvent<System.Collections.Generic.List<SelectedMarketType>>>().Publish(markets);

            SaveBtnCheckState();
        }

        /// <summary>
        /// Joins the codes in list order and drops the trailing comma. SHSZ, ST and sci-tech give
        /// "HS,ST,GEM2STAR", and an empty list gives an empty string.
        /// </summary>
        public static string GetLimtUpFocusStrMarket()
        {
            StringBuilder stringBuilder = new StringBuilder("");
            foreach (SelectedMarketType type in SelectMarketTypes)
            {
                if (MarketToStr.TryGetValue(type, out string temp))
                {
                    stringBuilder.Append(temp + ",");
                }
            }
            if (stringBuilder.Length > 0)
                stringBuilder.Remove(stringBuilder.Length - 1, 1);


            return stringBuilder.ToString();
        }
    }
}
