namespace Weldalio.Serialization
{
    /// <summary>
    /// A protocol message object: WeldalioSerialization writes it out as JSON, led by the
    /// protocol attributes on its class and properties.
    /// </summary>
    public interface ISerializer
    {
    }
}
