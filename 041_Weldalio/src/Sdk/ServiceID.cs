namespace Weldalio.Sdk
{
    /// <summary>
    /// Service ids the client sends to the server, so these values must stay equal to the server
    /// side's ids.
    /// </summary>
    public static class ServiceID
    {
        public const int AITopBottom = 297;
        public const int MainCapital = 327;
        public const int MagicWave = 115;
        public const int Level2 = 221;
    }
}
