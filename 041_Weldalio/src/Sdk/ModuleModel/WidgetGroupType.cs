namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// How a widget takes part in security casting within its link group; the grids and pages
    /// that set and test a widget's CastGroupType give each value its meaning. Normal both casts
    /// and takes casts.
    /// </summary>
    public enum WidgetGroupType
    {
        Normal = 0,
        NoGroup,
        Private,
        Follower,
        OUT_GROUP,
        SwitchOff,
        CrossModule,
        Multicast,
        Group,
        Sender,
        Subscriber,
        Publisher,
        PushOnly,
        Main,
        NO_RECEIVE,
        Correspondingability,
        SecondCast,
        Active_News,
        ControlCastGroup,
        InPositional,
        RightAligned,
        Middle,
        DataVisualization,
        SelectCode,
        Major,
        HotPageCast,
        selected,
        RepeatMarkGroup,
    }
}
