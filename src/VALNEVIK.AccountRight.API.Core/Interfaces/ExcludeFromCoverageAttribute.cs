using System;

namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// Marks a member that is left out of code coverage, with the reason why.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method, Inherited = false)]
    public class ExcludeFromCoverageAttribute : Attribute
    {
        public ExcludeFromCoverageAttribute(string reason)
        {
        }
    }
}
