/*
 * Marks constructors and methods to be left out of coverage.
 */
using System;

namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method, Inherited = false)]
    public class ExcludeFromCoverageAttribute : Attribute
    {
        /// <summary>
        /// The reason is accepted and not stored.
        /// </summary>
        public ExcludeFromCoverageAttribute(string reason)
        {
        }
    }
}
