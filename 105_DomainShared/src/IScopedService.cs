namespace Domain.Shared
{
    /// <summary>
    /// Marker for a service meant to live for one scope (one unit of work);
    /// it has no members. UGDManager wires the marked classes by hand.
    /// </summary>
    public interface IScopedService
    {
    }
}
