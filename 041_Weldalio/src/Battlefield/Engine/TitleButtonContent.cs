/*
 * Single-character constants giving the content for the minimize, maximize, restore and close
 * caption buttons.
 */
namespace Battlefield.Engine
{
    public sealed class TitleButtonContent
    {
        public const char Minimize = '0';
        public const char Maximize = '1';
        public const char Restore = '2';
        public const char Close = 'r';
    }
}
