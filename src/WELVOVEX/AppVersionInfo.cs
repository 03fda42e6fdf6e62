/*
 * Version and update details for the app, with its asset bundle entries kept as a JSON string in
 * assets.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace WELVOVEX
{
	[System.Serializable]
	public class AppVersionInfo
	{
		public string title;
		public string content;
		public string applicationVersion;
		public string assetVersion;
		public string assetHash;
		public string environment;
		public string platform;
		public string assets;
		public string startDate;
		public UpdateMode mode;

		IReadOnlyList<AssetBundleInfo> assetBundleInfos;
		public IReadOnlyList<AssetBundleInfo> AssetBundleInfos
		{
			get
			{
				// Parsed from assets on the first read and cached, so later changes to assets are
				// not reflected.
				return assetBundleInfos ?? (assetBundleInfos = JsonConvert.DeserializeObject<IReadOnlyList<AssetBundleInfo>>(assets));
			}
		}
	}
}
