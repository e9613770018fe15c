/*
 * An entity identified by a Guid, with an optional last modification time.
 */
using System;

namespace VALNEVIK.AccountRight.API.Core.Domain
{
    public interface IEntityUid
    {
        Guid UID { get; }

        DateTime? LastModified { get; }
    }
}
