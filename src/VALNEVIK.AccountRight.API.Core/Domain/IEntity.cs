namespace VALNEVIK.AccountRight.API.Core.Domain
{
    /// <summary>
    /// An entity of a Version 1 resource, identified by <see cref="Id"/>.
    /// </summary>
    /// <typeparam name="T">The type of the identifier.</typeparam>
    public interface IEntity<T>
    {
        T Id { get; }
    }
}
