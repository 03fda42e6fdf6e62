using System;

namespace Networking.Attributes
{
    /// <summary>
    /// Path of a request relative to its config's Domain, e.g. "api/profile".
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class PathAttribute : Attribute
    {
        public string Path { get; }

        public PathAttribute(string path)
        {
            Path = path;
        }
    }
}
