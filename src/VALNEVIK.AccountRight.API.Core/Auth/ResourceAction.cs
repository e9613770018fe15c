/*
 * Dictionary key pairing a resource with an action, equal when both compare equal without regard
 * to case. The hash lowercases the concatenation so equal keys hash alike, e.g. Files/GET and
 * files/get. An empty or null resource is rejected; action may be null.
 */
using System;

namespace VALNEVIK.AccountRight.API.Core.Auth
{
	public class ResourceAction
{
    public string Resource { get; private set; }

    public string Action { get; private set; }

    public override bool Equals(object obj)
    {
        var o = obj as ResourceAction;
        return o != null && string.Compare(o.Resource, this.Resource, true) == 0 && string.Compare(o.Action, Action, true) == 0;
    }

    public override int GetHashCode()
    {
        return (Resource + Action).ToLower().GetHashCode();
    }

    public ResourceAction(string resource, string action)
    {
        if (string.IsNullOrEmpty(resource))
        {
            throw new ArgumentNullException("resource");
        }

        Resource = resource;

        Action = action;
    }
}
}
