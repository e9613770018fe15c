using System;

namespace VALNEVIK.AccountRight.API.Core.Domain
{
    /// <summary>
    /// An entity that carries the address it is served at.
    /// </summary>
    public interface IUriEntity
    {
        Uri Uri { get; set; }
    }
}
