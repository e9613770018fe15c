using System;

namespace VALNEVIK.AccountRight.API.Core.Utilities.Extensions
{
    /// <summary>
    /// Null-propagating helpers: the function or action runs only when the receiver is not null.
    /// </summary>
    public static class ObjectExtensions
    {
        public static TResult Maybe<T, TResult>(this T obj, Func<T, TResult> func) where T : class
        {
            return obj == null ? default(TResult) : func(obj);
        }

        public static TResult Maybe<T, TResult>(this T obj, Func<T, TResult> func, TResult defaultValue) where T : class
        {
            return obj == null ? defaultValue : func(obj);
        }

        public static void Do<T>(this T obj, Action<T> action) where T : class
        {
            if (obj != null)
            {
                action(obj);
            }
        }
    }
}
