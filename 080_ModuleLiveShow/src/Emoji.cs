/*
 * Pairs an emoji's path with its keyword in two public string fields.
 */
namespace Module.LiveShow
{
    public class Emoji
    {

        public string path;
        public string keyword;

    }
}
