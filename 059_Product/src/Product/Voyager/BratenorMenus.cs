namespace Product.Voyager
{
    /// <summary>
    /// Menu action codes that the main widget sends through WeldalioBratenor.SendActionNew (the F12 key),
    /// after the claw panels' codes (WeldalioBratenorCodeDef, 29919).
    /// </summary>
    public enum BratenorMenus
    {
        Menu_Key_Pack = 29920,
    }
}
