namespace Weldalio.Sdk
{
    /// <summary>
    /// Values of the Is_Delegate analytics field: 0 for an event the user triggered (the field's
    /// rule), 1 for one the mini app raised on the user's behalf.
    /// </summary>
    public static class BratenorFieldsValue
    {
        public const string normal = "0";
        public const string jarvis_mini_app_delegate = "1";
    }
}
