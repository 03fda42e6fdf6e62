// Stand-in for the Vimeo SDK's account settings: sign-in and the account's video list, which it fetches from
// the address in videoListUrl (the game's stand-in server) instead of the Vimeo service.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace Vimeo
{
    public class VimeoSettings : MonoBehaviour
    {
        public bool vimeoSignIn;
        public string vimeoToken;

        /// <summary>Where the account's video list is served.</summary>
        public string videoListUrl;

        /// <summary>Raised on the main thread with the account's videos; empty when the list can't be had.</summary>
        public event Action<List<VimeoVideo>> OnVideoListLoad;

        public void SignIn(string token)
        {
            vimeoToken = token;
            vimeoSignIn = true;
        }

        public void GetVideosInAccount() => StartCoroutine(FetchVideos());

        IEnumerator FetchVideos()
        {
            var videos = new List<VimeoVideo>();
            using (var request = UnityWebRequest.Get(videoListUrl ?? ""))
            {
                yield return request.SendWebRequest();
                if (request.result == UnityWebRequest.Result.Success)
                {
                    try { videos = Parse(request.downloadHandler.text, videoListUrl); }
                    catch (Exception e) { Debug.LogWarning("Vimeo: can't read the video list: " + e.Message); }
                }
                else
                {
                    Debug.LogWarning("Vimeo: can't get the video list from " + videoListUrl + ": " + request.error);
                }
            }
            OnVideoListLoad?.Invoke(videos);
        }

        /// <summary>
        /// Reads a list as the Vimeo API gives it ({"data": [video, ...]}) or a bare array. A video has "uri"
        /// ("/videos/ID"), "name", "description", a picture in "pictures" ("base_link", or the last of "sizes") and
        /// "tags" ([{"name"}]); a picture link without a host is taken from where the list came from.
        /// </summary>
        public static List<VimeoVideo> Parse(string json, string listUrl = null)
        {
            var root = JToken.Parse(json);
            var items = root is JArray array ? array : root["data"] as JArray ?? new JArray();
            var videos = new List<VimeoVideo>();
            foreach (var item in items)
            {
                var uri = (string)item["uri"] ?? "";
                var pictures = item["pictures"];
                var sizes = pictures?["sizes"] as JArray;
                videos.Add(new VimeoVideo
                {
                    uri = uri,
                    id = int.TryParse((string)item["id"] ?? uri.Substring(uri.LastIndexOf('/') + 1), out var id) ? id : 0,
                    name = (string)item["name"],
                    description = (string)item["description"],
                    thumbnail = Absolute((string)pictures?["base_link"] ?? (string)sizes?.Last?["link"] ?? (string)item["thumbnail"] ?? "", listUrl),
                    tags = (item["tags"] as JArray ?? new JArray()).Select(tag => tag is JObject t ? (string)t["name"] : (string)tag).Where(tag => !string.IsNullOrEmpty(tag)).ToList(),
                });
            }
            return videos;
        }

        static string Absolute(string link, string listUrl)
        {
            return link.StartsWith("/") && Uri.TryCreate(listUrl, UriKind.Absolute, out var list) ? new Uri(list, link).ToString() : link;
        }
    }
}
