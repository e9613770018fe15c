using System;

namespace VALNEVIK.AccountRight.API.Core.Utilities.Cache
{
    /// <summary>
    /// A cache of values by key, each kept until its expiry.
    /// </summary>
    public interface ICache<T>
    {
        /// <summary>
        /// The value cached under the key, or the default of T when there is none (or it expired).
        /// </summary>
        T Get(string key);

        void Set(string key, T value, TimeSpan expiry);

        void Remove(string key);
    }
}
