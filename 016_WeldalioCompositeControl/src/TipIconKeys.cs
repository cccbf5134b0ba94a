namespace Weldalio.CompositeControl
{
    /// <summary>
    /// The icon keys that MessageTipWindowShow's tips take (GlobalTipShow's tipIconKey).
    /// </summary>
    public static class TipIconKeys
    {
        public const string Success = "DrawingGroup.Success";

        public const string Warning = "DrawingGroup.Warning";

        public const string Fail = "DrawingGroup.FailureTip";
    }
}
