using System;

namespace Networking.Attributes
{
    /// <summary>
    /// Full address of a request; it takes priority over a Path attribute and ignores the Domain.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class UrlAttribute : Attribute
    {
        public string Url { get; }

        public UrlAttribute(string url)
        {
            Url = url;
        }
    }
}
