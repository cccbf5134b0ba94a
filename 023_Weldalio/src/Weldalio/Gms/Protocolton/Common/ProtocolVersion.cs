namespace Weldalio.Gms.Protocolton.Common
{
    /// <summary>
    /// Protocol names that request models put in their [Protocol] attribute:
    /// V4 is the name WeldalioSerialization serializes as a V4 request.
    /// </summary>
    public static class ProtocolVersion
    {
        public const string V4 = "V4";
    }
}
