using System;
using System.Reflection;
using Networking.Attributes;

namespace Networking
{
    /// <summary>
    /// Reads the Path and Url attributes declared on a request's class (null when none is declared).
    /// </summary>
    public static class RequestAttributeExtensions
    {
        public static string GetPathAttribute(this IRequest request)
        {
            return request?.GetType().GetCustomAttribute<PathAttribute>(true)?.Path;
        }

        public static string GetUrlAttribute(this IRequest request)
        {
            return request?.GetType().GetCustomAttribute<UrlAttribute>(true)?.Url;
        }
    }
}
