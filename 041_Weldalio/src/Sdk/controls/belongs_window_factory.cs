namespace Weldalio.Sdk.Controls
{
    public static class belongs_window_factory
    {
        /// <summary>
        /// One shared instance for the process, created when this class is first accessed.
        /// </summary>
        public static belongs_window b_window = new belongs_window();       
    }
}
