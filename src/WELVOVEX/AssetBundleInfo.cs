/*
 * One asset bundle entry, as parsed from the assets JSON of AppVersionInfo.
 */
using System;

namespace WELVOVEX
{
	[Serializable]
	public class AssetBundleInfo
	{
		public string path;
		public string folderPath;
		public long size;
	}
}
