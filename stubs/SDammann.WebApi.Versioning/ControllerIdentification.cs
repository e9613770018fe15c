// Stand-in for SDammann.WebApi.Versioning, which can't be had here: the package registry here does not serve it.
using System;

namespace SDammann.WebApi.Versioning
{
    /// <summary>
    /// Names a controller by its name (without the "Controller" suffix, compared case-insensitively) and its
    /// API version (no version counts as 0).
    /// </summary>
    public class ControllerIdentification : IEquatable<ControllerIdentification>
    {
        public ControllerIdentification(string name, int? version)
        {
            Name = name;
            Version = version;
        }

        public string Name { get; private set; }

        public int? Version { get; private set; }

        public bool Equals(ControllerIdentification other)
        {
            return other != null
                   && string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase)
                   && Version.GetValueOrDefault() == other.Version.GetValueOrDefault();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ControllerIdentification);
        }

        public override int GetHashCode()
        {
            var nameHash = Name == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Name);
            return (nameHash * 397) ^ Version.GetValueOrDefault();
        }

        public override string ToString()
        {
            return string.Format("{0}.v{1}", Name, Version.GetValueOrDefault());
        }
    }
}
