namespace Networking
{
    /// <summary>
    /// Where a request is sent and how it is authorized. Api.Config holds the shared one; a request
    /// copies the Domain of its config when it is initialized.
    /// </summary>
    public interface IRequestConfig
    {
        /// <summary>
        /// Base address, ending with a slash: a request's Path is appended to it as it is.
        /// </summary>
        string Domain { get; }

        /// <summary>
        /// Value of the Authorization header for requests marked IsAuthorize, or null when no user
        /// is logged in.
        /// </summary>
        string Authorization { get; }
    }
}
