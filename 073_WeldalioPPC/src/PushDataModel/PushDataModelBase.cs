namespace Weldalio.PPC.PushDataModel
{
    /// <summary>
    /// The envelope fields that every push carries beside its data: business key, log type, push
    /// id, application id, priority, push type and end time.
    /// </summary>
    public class PushDataModelBase
    {
        public string Key { get; set; }
        public string LogType { get; set; }
        public string PushID { get; set; }
        public string AppID { get; set; }
        public int Priority { get; set; }
        public int PushType { get; set; }
        public int EndTime { get; set; }
    }
}
