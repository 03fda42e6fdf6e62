namespace Networking
{
    /// <summary>
    /// A config whose values are set by hand, e.g. a request sent to another domain. Without an
    /// Authorization set it falls back to the logged-in user's token.
    /// </summary>
    public class ApiConfig : IRequestConfig
    {
        private string authorization;

        public string Domain { get; set; }

        public string Authorization
        {
            get { return authorization ?? ApiStreamingAssetsConfig.BearerToken(); }
            set { authorization = value; }
        }
    }
}
