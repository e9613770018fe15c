/*
 * String-keyed cache of T values: Get, Set with an expiry TimeSpan, and Remove.
 */
using System;

namespace VALNEVIK.AccountRight.API.Core.Utilities.Cache
{
    public interface ICache<T>
    {
        T Get(string key);

        void Set(string key, T value, TimeSpan expiry);

        void Remove(string key);
    }
}
