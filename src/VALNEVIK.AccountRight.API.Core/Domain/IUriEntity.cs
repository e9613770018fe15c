/*
 * An entity that carries a settable URI locating it.
 */
using System;

namespace VALNEVIK.AccountRight.API.Core.Domain
{
    public interface IUriEntity
    {
        Uri Uri { get; set; }
    }
}
