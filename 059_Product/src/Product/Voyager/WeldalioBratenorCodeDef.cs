namespace Product.Voyager
{
    /// <summary>
    /// Action codes sent through WeldalioBratenor.SendActionNew for the claw panels, after the
    /// highest code the project sends (29917).
    /// </summary>
    public static class WeldalioBratenorCodeDef
    {
        public static class E_1
        {
            public const int TempClawOpration = 29918;
            public const int PersistentClawOpration = 29919;
        }
    }
}
