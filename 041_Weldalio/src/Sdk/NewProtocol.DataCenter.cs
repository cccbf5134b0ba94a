namespace Weldalio.Sdk
{
    public static partial class NewProtocol
    {
        /// <summary>
        /// The quotes façade the program's widgets and services request through: the one running
        /// DataCenter.
        /// </summary>
        public static Weldalio.Core.DataCenter DataCenter => Weldalio.Core.DataCenter.Current;
    }
}
