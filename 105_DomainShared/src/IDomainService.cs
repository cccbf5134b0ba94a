namespace Domain.Shared
{
    /// <summary>
    /// Marker for a domain service, which calls the remote API with domain requests;
    /// it has no members. UGDManager wires the marked classes by hand.
    /// </summary>
    public interface IDomainService
    {
    }
}
