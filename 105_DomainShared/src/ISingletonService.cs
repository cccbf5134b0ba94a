namespace Domain.Shared
{
    /// <summary>
    /// Marker for a service meant to have one instance for the whole program;
    /// it has no members. UGDManager wires the marked classes by hand.
    /// </summary>
    public interface ISingletonService
    {
    }
}
