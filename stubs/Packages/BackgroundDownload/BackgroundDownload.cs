// Stand-in for Unity's background download package (downloads the OS keeps running while the app sleeps):
// nothing is ever started in the background here, so the list is empty.
using System;
using System.Collections.Generic;

namespace Unity.Networking
{
    public class BackgroundDownload : IDisposable
    {
        static readonly List<BackgroundDownload> downloads = new List<BackgroundDownload>();

        public static BackgroundDownload[] backgroundDownloads => downloads.ToArray();

        public void Dispose() => downloads.Remove(this);
    }
}
