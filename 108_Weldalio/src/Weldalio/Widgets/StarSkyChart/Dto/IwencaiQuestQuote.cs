using System.Threading.Tasks;

namespace Weldalio.Widgets.StarSkyChart.Dto
{
    /// <summary>
    /// A Wencai question that a star-sky coordinate menu entry can carry as its tag. Its quote field
    /// is the question's own text, which Field.Query turns into the Wencai field, as for an entry
    /// whose tag is the question string itself.
    /// </summary>
    public class IwencaiQuestQuote
    {
        public string question { get; set; }

        public Task<string> get_quote_field()
        {
            return Task.FromResult(question);
        }
    }
}
