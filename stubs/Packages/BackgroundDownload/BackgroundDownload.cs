// Stand-in for Unity's Background Download package: downloads that the OS would carry on while the app sleeps.
// Nothing here starts one, so the list of unfinished downloads left from an earlier run is always empty.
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
