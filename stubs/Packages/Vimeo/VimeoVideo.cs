// Stand-in for the Vimeo SDK: a video of the account's list, with the fields the game reads.
namespace Vimeo
{
    public class VimeoVideo
    {
        public string id;
        public string uri;
        public string name;
        public string description;
        /// <summary>The link of the video's picture, as the list gives it ("" when none).</summary>
        public string thumbnail = "";
    }
}
