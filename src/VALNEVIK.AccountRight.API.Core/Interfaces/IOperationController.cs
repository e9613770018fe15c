namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// Marks the controllers that run operations.
    /// </summary>
    public interface IOperationController
    {
    }
}
