namespace VALNEVIK.AccountRight.API.Core.Interfaces.DTOs
{
    /// <summary>
    /// The product level of a company file, as the library reports it.
    /// </summary>
    public class ProductLevel
    {
        public string Code { get; set; }
    }
}
