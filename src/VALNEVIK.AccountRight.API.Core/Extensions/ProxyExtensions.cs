/*
 * Wraps a call so that any failure reaches callers as one of a small set of exception types.
 */
using System;
using VALNEVIK.AccountRight.API.Core.Base;
using Microsoft.Data.OData;

namespace VALNEVIK.AccountRight.API.Core.Extensions
{
    public static class ProxyExtensions
    {
        public static T HandleUnexpectedException<T>(this Func<T> makeCall)
        {
            try
            {
                return makeCall.Invoke();
            }
            catch (AccountRightApiBaseException)
            {
                // The library's own exceptions and OData errors are rethrown with their stack
                // traces intact.
                throw;
            }
            catch (ODataException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Every other exception is wrapped, with the original kept as the cause.
                throw new AccountRightApiUnexpectedExceptionException(ex);
            }
        }
    }
}
