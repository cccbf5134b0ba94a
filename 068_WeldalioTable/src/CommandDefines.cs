namespace Weldalio.Table
{
    /// <summary>
    /// Names under which the table commands are registered with TableCommandFunctionManager (the
    /// menu configurations name a command by the same text).
    /// </summary>
    public static class CommandDefines
    {
        public const string GotoQuotationPage = "GoToQuotationPage";
        public const string ShowSchemeWindow = "ShowSchemeWindow";
        public const string AddStock = "AddStock";
    }
}
