namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// A value of an HD record field of the HXTIME long type (HdV1Const.DTE_TIMELONG), as the V1
    /// reader (ProtocolReader.ReadRecords) gives it; ProtocolReader hands on the plain value
    /// (dValue) of a finance field.
    /// </summary>
    public struct HxTimeLong
    {
        public double dValue;
    }
}
