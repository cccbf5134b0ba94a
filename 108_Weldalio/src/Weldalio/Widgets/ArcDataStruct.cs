namespace Weldalio.Widgets
{
    /// <summary>
    /// 扇形图数据结构
    /// </summary>
    public class ArcDataStruct
    {
        public string displayname;
        public double percent;
        public bool isNull;
        public string Brushkey;
        public ArcDataStruct(string display, double perc, bool isnull, string brushkey)
        {
            displayname = display;
            percent = perc;
            isNull = isnull;
            Brushkey = brushkey;
        }
    }
}
