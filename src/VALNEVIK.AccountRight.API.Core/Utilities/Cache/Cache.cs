/*
 * Keeps one MemoryCache per closed type T, reached only through GetInstance, so all callers for
 * the same T share its entries.
 */
using System;
using System.Runtime.Caching;

namespace VALNEVIK.AccountRight.API.Core.Utilities.Cache
{
    public class Cache<T> : ICache<T>
    {
        private static readonly Cache<T> Instance = new Cache<T>();

        private readonly MemoryCache _cache = new MemoryCache("Cache-" + typeof(T).Name);

        private Cache()
        {
        }

        public static Cache<T> GetInstance()
        {
            return Instance;
        }

        public T Get(string key)
        {
            var value = _cache.Get(key);
            // A missing, expired or non-T entry gives default(T), so a cached 0 or null cannot be
            // told apart from a miss.
            return value is T ? (T)value : default(T);
        }

        public void Set(string key, T value, TimeSpan expiry)
        {
            _cache.Set(key, value, DateTimeOffset.UtcNow.Add(expiry));
        }

        public void Remove(string key)
        {
            _cache.Remove(key);
        }
    }
}
