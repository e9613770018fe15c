namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// Marks a proxy created inside a version AppDomain to serve a controller.
    /// </summary>
    public interface IControllerProxy
    {
    }
}
