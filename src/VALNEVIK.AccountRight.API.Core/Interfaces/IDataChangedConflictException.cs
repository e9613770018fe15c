namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// Marks an exception raised when an update carries an older version of the entity than the company file holds.
    /// </summary>
    public interface IDataChangedConflictException
    {
    }
}
