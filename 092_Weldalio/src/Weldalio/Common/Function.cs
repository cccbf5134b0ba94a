namespace Weldalio.Common
{
    public enum Function
    {
        /// <summary>
        /// Values are implicit, so Ad is 0 and Quit is 1.
        /// </summary>
        Ad,
        Quit
    }
}
