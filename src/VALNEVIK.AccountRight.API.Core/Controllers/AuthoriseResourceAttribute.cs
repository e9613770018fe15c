/*
 * Attribute carrying one resource name, set through its constructor and exposed read-only.
 */
using System;

namespace VALNEVIK.AccountRight.API.Core.Controllers
{
	public class AuthoriseResourceAttribute : Attribute
    {
        public AuthoriseResourceAttribute(string resource)
        {
            this.Resource = resource;
        }

        public string Resource { get; private set; }
    }
}
