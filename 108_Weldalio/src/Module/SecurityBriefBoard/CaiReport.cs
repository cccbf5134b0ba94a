/*
 * Holds one report entry as a pair of date and URL strings.
 */
namespace Module.SecurityBriefBoard
{
    public class CaiReport
    {
        public string Date { get; set; }
        public string Url { get; set; }
    }
}
