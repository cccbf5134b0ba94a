/*
 * Holds two strings, a name and a query, both set by the constructor.
 */
namespace Module.TorteLio
{
    public class recommand_item
    {
        public string name;
        public string query;

        public recommand_item(string name, string query)
        {
            this.name = name;
            this.query = query;
        }
    }
}
