namespace Networking
{
    /// <summary>
    /// A request as Api.CreateRequest and HttpClient build it: the address (Url, or the config's
    /// Domain followed by Path), the method, and the Authorization header when IsAuthorize.
    /// RequestBase implements it.
    /// </summary>
    public interface IRequest
    {
        string Method { get; set; }
        string Url { get; set; }
        string Path { get; set; }

        /// <summary>
        /// true when the request carries the Authorization header.
        /// </summary>
        bool IsAuthorize { get; }

        /// <summary>
        /// Takes the config's Domain as the base of Path.
        /// </summary>
        void InitializeRequest(IRequestConfig config);

        void AddHeader(string name, string value);
    }
}
