/*
 * Gives an entity a settable identifier of any key type TKey.
 */
namespace Domain.Shared
{
    public interface IEntity<TKey>
    {
        TKey Id { get; set; }
    }
}
