/*
 * Reads security codes from a copied watchlist file. copyAndCreateUsersFile copies a source file
 * to a target path, and openGreateFileAndReturnStringFile reads back the copy's text. The matcher
 * methods then split that text into code lists, each with its own regex rule. getProducts maps the
 * typeProducts string to a Products value. ToProductsGetCodeList has to run before NowMatchFile,
 * because it installs the MatchFile delegate that appends to Codelist. ProductsDate is a plain row
 * holding a selection flag, product, user and count.
 */
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Weldalio.Sdk;
using System.ComponentModel.Composition;
using System.Text.RegularExpressions;

namespace Module.BlockStockSetPanel
{
    /// <summary>
    /// 专门处理导入品种兼容的文件
    /// </summary>
    class ImportSecurityToOtherProducts : ISecuritySettable
    {
        private List<Security> list_serutity = new List<Security>();
        //这两个路径是开始时的种子路径
        string filePath = @"D:\eastmoney\swc8\config\User\guest\StockwayStock.ini";
        /// <summary>
        /// Default target path, used by openGreateFileAndReturnStringFile until
        /// copyAndCreateUsersFile replaces it.
        /// </summary>
        string greatePath = @"C:\Users\user\Desktop\copySecurity.txt";

        /// <summary>
        /// Stays null until ToProductsGetCodeList assigns it, so NowMatchFile depends on that call
        /// coming first.
        /// </summary>
        private Func<string, List<string>> MatchFile;
        /// <summary>
        /// 枚举四个产品，self是天下统一的导入的默认筐，不具体区分品种
        /// </summary>
        public enum Products
        {
            Self,
            BRITEZA,
            DFCF,
            DZH
        }


        #region 属性
        // The framework casts securities through ISecuritySettable.Security.
        Security ISecuritySettable.Security { get => security; set => security = value; }

        public Security security { get; set; }
        public string typeProducts { get; set; }


        public string FilePath { get => filePath; set => filePath = value; }
        public string GreatePath { get => greatePath; set => greatePath = value; }

        public List<Security> List_serutity { get => list_serutity; set => list_serutity = value; }
        public Products Pro { get; set; }
        public List<string> Codelist { get; set; }
        #endregion

        #region 函数
        public string findUsersPath()
        {
            return this.FilePath;
        }

        /// <summary>
        /// 拷贝文件到指定目录(添加)，会覆盖原有文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="greatePath"></param>
        public void copyAndCreateUsersFile(string filePath, string greatePath)
        {
            GreatePath = greatePath;
            FilePath = filePath;
            // Overwrites any existing target file. Both paths are stored before the copy, so they
            // stay stored even if the copy throws.
            File.Copy(filePath, greatePath, true);
        }
        /// <summary>
        /// 打开目标拷贝文件(添加)
        /// </summary>
        /// <returns></returns>
        public string openGreateFileAndReturnStringFile()
        {
            // File.ReadAllText picks the encoding from a byte order mark and uses UTF-8 when there
            // is none.
            var inputStr = File.ReadAllText(GreatePath);
            return inputStr;
        }
        /// <summary>
        /// 把从东方财富读取到的文本字符串进行匹配，然后给出对应的品种代码集（板块文件的导入区分不同产品）
        /// </summary>
        /// <param name="inputString">从杂乱的log日志提取出来的字符串</param>
        /// <returns></returns>
        public List<string> matchFileAndAdToSecurityList(string inputString)
        {
            // Uses the same rule as findDFCF_Count: "a1,b2,c3" gives ["a1","b2"], keeping order
            // and duplicates.
            var codePatt = "\\w+\\,";
            var StrSet = new List<string>();
            foreach (Match Codes in Regex.Matches(inputString, codePatt))
            {
                //一条条加进去
                var arrTable = Codes.Value.Split(',').ToList();
                StrSet.Add(arrTable[0]);
            }
            return StrSet;
        }

        /// <summary>
        /// 文件护球字符串处理通用，处理出来代码集(匹配通达信，大智慧，东方财富的板块)
        /// </summary>
        /// <param name="inputString"></param>
        /// <returns></returns>
        public List<string> mathSelFileTOSecurityList(string inputString)
        {
            var codesList = new List<string>();
            var allCodePatt = "\\w+";
            // Keeps every run of word characters, with no length limit and no trimming.
            foreach (Match m in Regex.Matches(inputString, allCodePatt))
            {
                codesList.Add(m.Value);
            }
            return codesList;
        }
        /// <summary>
        /// 通达信的本地化，除去数字和""
        /// </summary>
        /// <param name="inputString"></param>
        /// <returns></returns>
        public List<string> Local_matchBRITEZA_File(string inputString)
        {
            // Each digit run loses its first digit: "91234 85678" gives "1234" and "5678". A
            // single digit gives an empty string, which is still added.
            var patt = "\\d+";
            var StrSet = new List<string>();
            foreach (Match m in Regex.Matches(inputString, patt))
            {
                var result = m.Value.Substring(1);
                if (result != null)
                {
                    StrSet.Add(result);
                }
            }
            return StrSet;
        }
        /// <summary>
        /// Only Products.Self gets a matcher that reads codes. For other values MatchFile matches
        /// nothing, so NowMatchFile leaves Codelist empty.
        /// </summary>
        public void ToProductsGetCodeList()
        {
            Codelist = new List<string>();
            // The default matcher returns Codelist without adding anything to it.
            this.MatchFile = (str) => Codelist;

            if (Pro == Products.Self)
            {
                // The lambda reads the Codelist property each time it is called, so it adds to
                // whatever list Codelist holds at that moment.
                this.MatchFile = (str) =>
                {
                    var codePatt = "\\w+";
                    
                    foreach (Match m in Regex.Matches(str, codePatt))
                    {
                        Codelist.Add(m.Value);
                    }
                    return Codelist;
                };
            }
        }
        public void NowMatchFile(string str)
        {
            MatchFile(str);
        }
        /// <summary>
        /// 获取要比较的软件
        /// </summary>
        public void getProducts()
        {
            // Only "sel", "ebk", "ini" and a single space are mapped. Any other value, including
            // "", leaves Pro as it was, which on a new object is Self, the enum's zero value.
            if (typeProducts == "sel")
            {
                Pro = Products.Self;
            }
            else if (typeProducts == "ebk")
            {
                Pro = Products.BRITEZA;
            }
            else if (typeProducts == "ini")
            {
                Pro = Products.DFCF;
            }
            else if (typeProducts == " ")
            {
                Pro = Products.DZH;
            }
        }

        /// <summary>
        /// 获取下拉框的item选择值
        /// </summary>
        /// <returns></returns>
        public string getLastField()
        {
            // Each assignment replaces the one before, so only "" remains. getLastField therefore
            // returns an empty string, which getProducts does not map.
            typeProducts = "sel";
            typeProducts = "ini";
            typeProducts = "ebk";
            typeProducts = "";
            return typeProducts;
        }
        #endregion
    }

    /// <summary>
    /// excel导出功能支持
    /// </summary>
    public class ProductsDate
    {
        /// <summary>
        /// Holds one row per product and user: choose marks the selection, and securitiescount
        /// holds the number of securities.
        /// </summary>
        public bool choose { get; set; }
        public string productname { get; set; }
        public string username { get; set; }
        public int securitiescount { get; set; }
    }

}
