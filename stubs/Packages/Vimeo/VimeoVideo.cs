// Stand-in for the Vimeo SDK: a video of the account's list, with the fields the game reads.
namespace Vimeo
{
    public class VimeoVideo
    {
        public string id;
        public string uri;
        public string name;
        public string description;
    }
}
