/*
 * Web API's default body-model validation, unchanged, as the subclass adds nothing.
 */
using System.Web.Http.Validation;

namespace VALNEVIK.AccountRight.API.Core.Utilities.Validation
{
    public class BodyModelValidator : DefaultBodyModelValidator
    {
    }
}
