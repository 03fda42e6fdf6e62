using System;

namespace Networking
{
    /// <summary>
    /// Creates requests, and tells listeners the HTTP status of every answer.
    /// </summary>
    public static class HttpClient
    {
        /// <summary>
        /// Raised after each request with its status code (0 when no answer came).
        /// </summary>
        public static event Action<long> OnCompleted;

        internal static void RaiseCompleted(long statusCode)
        {
            OnCompleted?.Invoke(statusCode);
        }

        /// <summary>
        /// A request of type T addressed by its Url attribute, or else by its Path attribute on the
        /// config's Domain (Api.Config when none is given).
        /// </summary>
        public static T CreateRequest<T>(string method = "GET", IRequestConfig config = null) where T : IRequest, new()
        {
            var request = new T();
            request.Method = method;
            request.Url = request.GetUrlAttribute();
            if (string.IsNullOrEmpty(request.Url))
                request.Path = request.GetPathAttribute();
            request.InitializeRequest(config ?? Api.Config);
            return request;
        }

        /// <summary>
        /// A request to a full address whose answer is the body text.
        /// </summary>
        public static ContentRequest CreateRequest(string url, string method)
        {
            return new ContentRequest { Url = url, Method = method };
        }
    }
}
