// Stand-in for the Vimeo SDK: a video of the account's list, with the fields the game reads.
using System.Collections.Generic;

namespace Vimeo
{
    public class VimeoVideo
    {
        /// <summary>The number at the end of the uri ("/videos/ID").</summary>
        public int id;
        public string uri;
        public string name;
        public string description;
        /// <summary>The link of the video's picture, as the list gives it ("" when none).</summary>
        public string thumbnail = "";
        /// <summary>The names of the video's tags (its categories).</summary>
        public List<string> tags = new List<string>();
    }
}
