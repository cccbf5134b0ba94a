/*
 * Holds a report's date and URL, both kept as plain strings.
 */
namespace Module.SecurityBriefBoard
{
    public class CaiReport
    {
        public string Date { get; set; }
        public string Url { get; set; }
    }
}
