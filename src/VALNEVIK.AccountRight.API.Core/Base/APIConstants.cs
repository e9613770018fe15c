/*
 * A const, so referencing assemblies embed the value at compile time.
 */
namespace VALNEVIK.AccountRight.API.Core.Base
{
    public static class APIConstants
    {
        public const string CurrentAPIVersion = "V1.0";
    }
}
