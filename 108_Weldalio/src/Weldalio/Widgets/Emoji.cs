/*
 * Holds an emoji's keyword and path as two public string fields.
 */
namespace Weldalio.Widgets
{
    public class Emoji
    {
        public string keyword;

        public string path;
    }
}
