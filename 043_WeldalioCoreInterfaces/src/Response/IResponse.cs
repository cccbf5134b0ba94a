namespace Weldalio.Core.Interfaces.Response
{
    /// <summary>
    /// One reply of a data request, whatever protocol produced it.
    /// </summary>
    public interface IResponse
    {
        int InstanceID { get; set; }

        bool IsBad { get; }
    }
}
