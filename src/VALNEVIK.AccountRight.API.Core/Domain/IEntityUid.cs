using System;

namespace VALNEVIK.AccountRight.API.Core.Domain
{
    /// <summary>
    /// An entity of a Version 2 resource, identified by its <see cref="UID"/>.
    /// </summary>
    public interface IEntityUid
    {
        Guid UID { get; }

        DateTime? LastModified { get; }
    }
}
