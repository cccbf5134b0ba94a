namespace Weldalio.PPC.PushDataModel
{
    /// <summary>
    /// A notification-centre push: its envelope and the type and time of its data.
    /// </summary>
    public class LivePush : PushDataModelBase, IParseData
    {
        public LivePushData ObjectData { get; set; } = new LivePushData();
    }

    public class LivePushData
    {
        public string Type { get; set; }
        public int Time { get; set; }
    }
}
