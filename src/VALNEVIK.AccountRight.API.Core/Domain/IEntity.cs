/*
 * Gives an entity a typed identifier read through Id.
 */
namespace VALNEVIK.AccountRight.API.Core.Domain
{
    public interface IEntity<T>
    {
        T Id { get; }
    }
}
