namespace Domain.Shared
{
    /// <summary>
    /// Marker for an application service, the entry that callers use with DTOs;
    /// it has no members. UGDManager wires the marked classes by hand.
    /// </summary>
    public interface IApplicationService
    {
    }
}
