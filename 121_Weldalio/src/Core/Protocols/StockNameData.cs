/*
 * Wraps a parsed INI dictionary of stock-name data, built from a file or a string through the two
 * factory methods, which are the only way to construct it. Markets reads the third
 * underscore-separated part of each section name, so every section name needs at least two
 * underscores or the indexing throws.
 */
using System.Linq;
using Weldalio.Core.DataModel;

namespace Weldalio.Core.Protocols
{
    public class StockNameData
    {
        public string FullConfigVersion { get { return string.Empty; } }
        public StockNameSize DataSize { get; set; }
        public StockNameDataTag DataTag { get; set; }
        public Weldalio.Core.Market[] Markets
        {
            // For example, a section named "x_y_z" passes "z" to Market.Parse.
            get { return ini_dictionary.Keys.Select(key => Weldalio.Core.Market.Parse(key.Split('_')[2])).ToArray(); }
        }
        public IniDictionary ini_dictionary { get; set; }

        public static StockNameData ParseFromIniFile(string file_path)
        {
            return new StockNameData(WeldalioHelper.ParseIniFile(file_path));
        }

        public static StockNameData ParseFromIniString(string ini_content)
        {
            return new StockNameData(WeldalioHelper.ParseIniString(ini_content));
        }


        void Parse()
        {

        }
        StockNameData(IniDictionary ini_dictionary)
        {
            this.ini_dictionary = ini_dictionary;
        }
    }

    public class StockNameDataSection
    {
        public Weldalio.Core.Market Market
        {
            get; internal set;
        }
    }
}
