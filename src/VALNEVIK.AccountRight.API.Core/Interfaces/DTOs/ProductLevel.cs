/*
 * Holds a product level as a single settable Code string.
 */
namespace VALNEVIK.AccountRight.API.Core.Interfaces.DTOs
{
    public class ProductLevel
    {
        public string Code { get; set; }
    }
}
