using System;

namespace VALNEVIK.AccountRight.API.Core
{
    /// <summary>
    /// Used to define that a method takes supports a document request, metadata formatter should return 
    /// HttpMethod.Get wihout any query parameters so that a document can be requested.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class HttpGetDocumentAttribute : Attribute
    {
    }
}
