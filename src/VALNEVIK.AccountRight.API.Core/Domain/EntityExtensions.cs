using System;
using System.Collections.Generic;

namespace VALNEVIK.AccountRight.API.Core.Domain
{
    public static class EntityExtensions
    {
        /// <summary>
        /// Whether the entity has no identity yet, i.e. it has not been stored.
        /// </summary>
        public static bool IsNew(this IEntityUid entity)
        {
            return entity.UID == Guid.Empty;
        }

        /// <summary>
        /// Whether the entity has no identifier yet, i.e. it has not been stored.
        /// </summary>
        public static bool IsNew<T>(this IEntity<T> entity)
        {
            var id = entity.Id;
            if (id is string)
            {
                return string.IsNullOrEmpty(id as string);
            }

            return EqualityComparer<T>.Default.Equals(id, default(T));
        }
    }
}
