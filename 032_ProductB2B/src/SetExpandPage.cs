/*
 * Declares an interface for pages with a readable, writable page name.
 */
namespace Product.B2B
{
    public interface SetExpandPage
    {
         string PageName
        {
            get;set;

        }
    }
}
