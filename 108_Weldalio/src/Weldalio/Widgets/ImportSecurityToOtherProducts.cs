/*
 * Copies a client's watch list file to a second path, reads the copy back and turns its text into
 * lists of codes with regex matchers. getProducts turns the typeProducts text into a Products
 * value in Pro, ToProductsGetCodeList then picks the matcher for Pro into the MatchFile delegate
 * and resets Codelist, and NowMatchFile runs that delegate so its result lands in Codelist.
 * NowMatchFile needs ToProductsGetCodeList to have run first, since MatchFile starts out null. The
 * other matcher methods return new lists and touch no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Text.RegularExpressions;
using System.IO;

using Weldalio.Context;
using Weldalio.Core;
namespace Weldalio.Widgets
{
    class ImportSecurityToOtherProducts : ISecuritySettable
    {
        /// <summary>
        /// getProducts picks DZH only when typeProducts is exactly one space.
        /// </summary>
        public enum Products
        {
            /// <summary>
            /// getProducts maps file extensions onto these values: sel to Self, ebk to BRITEZA, ini to
            /// DFCF.
            /// </summary>
            Self, BRITEZA, DFCF, DZH
        }
        /// <summary>
        /// usersConfigFilePath = @"D:\eastmoney\swc8\config\User\guest\StockwayStock.ini";
        /// </summary>
        public string FilePath { get; set; } = @"D:\eastmoney\swc8\config\User\guest\StockwayStock.ini";

        /// <summary>
        /// copyConfigFilePath_1 = "copySecurity.txt";
        /// </summary>
        public string GreatePath { get; set; } = @"C:\Users\sample.pc\Desktop\copySecurity.txt";


        /// <summary>
        /// 委托方法
        /// </summary>
        Func<string, List<string>> MatchFile;

        /// <summary>
        /// 股票的对象
        /// </summary>
        public Core.Security Security { get; set; }

        /// <summary>
        /// 用户选择的产品
        /// </summary>
        public string typeProducts { get; set; }

        public Products Pro { get; set; }

        /// <summary>
        /// 存储被匹配的代码列表
        /// </summary>
        public List<string> Codelist { get; set; }

        /// <summary>
        /// 股票列表
        /// </summary>
        public List<Security> List_serutity { get; set; } = new List<Security>();



        /// <summary>
        /// 寻找文件, 其实就是拿到代码的path
        /// </summary>
        /// <returns></returns>
        public string findUsersPath()
        {
            return FilePath;
        }
        /// <summary>
        /// 把ini复制到指定的文件
        /// </summary>
        public void copyAndCreateUsersFile(string filePath, string greatePath)
        {
            GreatePath = greatePath;
            FilePath = filePath;
            // Both paths are stored before copying, so they change even if File.Copy throws; an
            // existing file at greatePath is overwritten, and openGreateFileAndReturnStringFile
            // then reads it.
            File.Copy(FilePath, GreatePath, true);


        }
        /// <summary>
        /// 打开另一个文件（文件在指定的路径下）
        /// </summary>
        /// <returns></returns>
        public string openGreateFileAndReturnStringFile()
        {
            return File.ReadAllText(GreatePath);
        }
        /// <summary>
        /// 匹配你已经转存了的股票代码（根据自选股=300715,3000189,这种格式）
        /// 返回匹配好的代码列表
        /// </summary>
        /// <returns></returns>
        public List<string> matchFileAndAdToSecurityList(string inputString)
        {
            // Takes each run of word characters followed by a comma, so a last code without a
            // trailing comma is dropped: "300715,300189," gives two codes, "300715,300189" gives
            // only 300715.
            string pattern = @"\w+\,";
            List<string> tempCodeList = new List<string>();
            foreach (Match match in Regex.Matches(inputString, pattern))
            {
                List<string> stringOutList = match.Value.Split(',').ToList(); ;
                tempCodeList.Add(stringOutList[0]);
            }

            return tempCodeList;
        }

        /// <summary>
        /// 匹配本产品的文件
        /// </summary>
        /// <param name="inputString"></param>
        /// <returns></returns>
        public List<string> mathSelFileTOSecurityList(string inputString)
        {
            List<string> List = new List<string>();
            // Only ASCII letters and digits count, so commas, spaces and other characters split
            // tokens: "600000,AB c" gives 600000, AB and c.
            string pattern = @"[a-zA-Z0-9]+";
            foreach (Match match in Regex.Matches(inputString, pattern))
            {
                List.Add(match.Value);
            }

            return List;
        }
        public List<string> Local_matchBRITEZA_File(string inputString)
        {
            // Each run of digits loses its first digit, so "1600000" gives "600000" and a
            // one-digit run adds an empty string.
            string pattern = @"\d+";
            List<string> List = new List<string>();
            foreach (Match match in Regex.Matches(inputString, pattern))
            {
                string str = match.Value.Substring(1);
                if (str != null)
                {
                    List.Add(str);
                }
            }
            return List;
        }





        /// <summary>
        /// 给委托函数传入自己可以匹配的方法
        /// </summary>
        public void ToProductsGetCodeList()
        {
            Codelist = new List<string>();
            // Codelist is replaced on every call, and this default matcher returns it untouched.
            MatchFile = delegate (string str) { return Codelist; };
            switch (Pro)
            {
                case Products.Self:

                    // Only Self gets a matcher that reads codes; for other products MatchFile
                    // matches nothing and Codelist stays empty.
                    MatchFile = delegate (string str)
                    {
                        // \w also matches underscores and non-Latin letters; matches are appended,
                        // so running NowMatchFile twice without a new ToProductsGetCodeList
                        // doubles the entries.
                        string pattern = @"\w+";
                        foreach (Match match in Regex.Matches(str, pattern))
                        {
                            Codelist.Add(match.Value);
                        }

                        return Codelist;
                    };

                    break;
            }
        }
        public void NowMatchFile(string str)
        {
            // The delegate's return value is dropped; callers read the result from Codelist.
            MatchFile.Invoke(str);
        }
        /// <summary>
        /// 获取需要匹配的产品的种类
        /// </summary>
        public void getProducts()
        {
            // Any other value, including an empty string, leaves Pro as it was, which is Self on a
            // new instance.
            if (typeProducts == "sel")
            {
                Pro = ImportSecurityToOtherProducts.Products.Self;
            }
            else if (typeProducts == "ebk")
            {
                Pro = ImportSecurityToOtherProducts.Products.BRITEZA;
            }
            else if (typeProducts == "ini")
            {
                Pro = ImportSecurityToOtherProducts.Products.DFCF;
            }
            else if (typeProducts == " ")
            {
                Pro = ImportSecurityToOtherProducts.Products.DZH;
            }
        }

        /// <summary>
        /// 返回这个产品的type属性值
        /// </summary>
        /// <returns></returns>
        public string getLastField()
        {
            // Only the last assignment holds, so this always returns an empty string and leaves
            // typeProducts empty, a value getProducts maps to no product.
            typeProducts = "sel";
            typeProducts = "ini";
            typeProducts = "ebk";
            typeProducts = "";
            return typeProducts;
        }
    }
}
